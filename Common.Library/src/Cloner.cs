using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Common.Library
{
    /// <summary>
    /// Deep copies of object graphs by copying every field, so models can be snapshotted and
    /// changed without touching the original. Objects reached twice are copied once, which keeps
    /// shared references and cycles (parent and child links) as they were.
    /// Three kinds of member are not copied: event handlers and other delegates are left empty in
    /// the copy, so the original's subscribers are not called by it; objects that own a resource
    /// or belong to a thread (anything IDisposable, such as connections, streams, token sources
    /// and semaphores, and synchronization contexts) are shared with the original; reflection
    /// objects such as Type are shared as well.
    /// </summary>
    public static class Cloner
    {
        private const BindingFlags INSTANCE_FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<Type, FieldInfo[]> _fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, bool> _plainTypes = new ConcurrentDictionary<Type, bool>();

        public static T DeepClone<T>(this T source)
        {
            return (T)Copy(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object Copy(object source, Dictionary<object, object> copies)
        {
            if (source == null)
            {
                return null;
            }

            Type type = source.GetType();

            if (IsPlain(type) || IsShared(source))
            {
                return source;
            }

            if (source is Delegate)
            {
                return null;
            }

            if (!type.IsValueType && copies.TryGetValue(source, out object existing))
            {
                return existing;
            }

            if (source is Array array)
            {
                return CopyArray(array, copies);
            }

            // A struct gets a fresh box so the original's box is never written to; a class gets a
            // new, unconstructed instance that is registered before its fields are copied, so
            // cycles come back to it.
            object copy = type.IsValueType ? RuntimeHelpers.GetObjectValue(source) : RuntimeHelpers.GetUninitializedObject(type);

            if (!type.IsValueType)
            {
                copies[source] = copy;
            }

            foreach (FieldInfo field in GetFields(type))
            {
                object value = field.GetValue(source);
                field.SetValue(copy, IsPlain(field.FieldType) ? value : Copy(value, copies));
            }

            return copy;
        }

        private static Array CopyArray(Array source, Dictionary<object, object> copies)
        {
            Type elementType = source.GetType().GetElementType();

            if (IsPlain(elementType))
            {
                var plainCopy = (Array)source.Clone();
                copies[source] = plainCopy;
                return plainCopy;
            }

            int[] lengths = Enumerable.Range(0, source.Rank).Select(source.GetLength).ToArray();
            int[] lowerBounds = Enumerable.Range(0, source.Rank).Select(source.GetLowerBound).ToArray();
            Array copy = Array.CreateInstance(elementType, lengths, lowerBounds);
            copies[source] = copy;

            int[] index = (int[])lowerBounds.Clone();

            for (int i = 0; i < source.Length; i++)
            {
                copy.SetValue(Copy(source.GetValue(index), copies), index);

                // Advances the multi-dimensional index, last dimension fastest.
                for (int dimension = source.Rank - 1; dimension >= 0; dimension--)
                {
                    if (++index[dimension] < lowerBounds[dimension] + lengths[dimension])
                    {
                        break;
                    }

                    index[dimension] = lowerBounds[dimension];
                }
            }

            return copy;
        }

        /// <summary>
        /// Strings, primitives, enums and structs whose fields are all such values are immutable
        /// or copied by assignment, so the same value serves the copy.
        /// </summary>
        private static bool IsPlain(Type type)
        {
            return _plainTypes.GetOrAdd(type, t =>
                t == typeof(string)
                || t.IsPrimitive
                || t.IsEnum
                || t.IsPointer
                || (t.IsValueType && !t.IsByRefLike && GetFields(t).All(f => f.FieldType != t && IsPlain(f.FieldType))));
        }

        private static bool IsShared(object source)
        {
            return source is IDisposable
                || source is SynchronizationContext
                || source is MemberInfo
                || source is Assembly
                || source is Module;
        }

        private static FieldInfo[] GetFields(Type type)
        {
            return _fields.GetOrAdd(type, t =>
            {
                var fields = new List<FieldInfo>();

                for (Type current = t; current != null; current = current.BaseType)
                {
                    fields.AddRange(current.GetFields(INSTANCE_FIELDS));
                }

                return fields.ToArray();
            });
        }
    }
}
