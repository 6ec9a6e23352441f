/*
 * Supplies the Json.NET settings for saving and loading configuration. Every object is written
 * with its type name and a reference id, so shared and circular references come back as the same
 * object graph. On load, ProgramTypesBinder limits which named types may be created.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public static class JsonSettings
    {
        public static JsonSerializerSettings Get()
        {
            // A new settings object is built on each call. ReadAhead lets $type and $id be found
            // even when they are not the first properties. Replace makes collections created in
            // constructors be overwritten rather than appended to.
            return new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = new ProgramTypesBinder(),
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                PreserveReferencesHandling = PreserveReferencesHandling.All,
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            };
        }
    }

    /// <summary>
    /// A file names the classes it is made of; only the program's own classes, plain values and the
    /// collections that hold them are created from it.
    /// </summary>
    public class ProgramTypesBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The base binder resolves the name first; the check then runs on the resolved type.
            Type type = base.BindToType(assemblyName, typeName);
            return IsAllowed(type) ? type : throw new JsonSerializationException($"A configuration file may not create {type.FullName}.");
        }

        private static bool IsAllowed(Type type)
        {
            // Arrays, pointers and by-ref types are judged by their element type, e.g. Property[]
            // by Property.
            if (type.HasElementType)
                return IsAllowed(type.GetElementType());
            // A closed generic passes only if its definition and every argument pass. For example,
            // Nullable<int> passes through the Nullable<> entry below plus int being primitive.
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
                return IsAllowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);

            // Allowed: assemblies named IxvoNix…, Common.Library and one other named assembly,
            // primitives, enums, a few listed value types, and anything in the two generic
            // collection namespaces.
            string assembly = type.Assembly.GetName().Name;
            return assembly.StartsWith("IxvoNix") || assembly == "Common.Library" || assembly == "TALMEREN.Tftp"
                || type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Nullable<>)
                || type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections.ObjectModel";
        }
    }
}
