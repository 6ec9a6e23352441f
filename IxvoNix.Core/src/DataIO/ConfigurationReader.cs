/*
 * Loads a ConfigurationObject from a JSON file and calls ReassignParentStatus on it before
 * returning it. Type names stored in the file pick the concrete classes through
 * ProgramTypesBinder, and shared references are rebuilt. A deserialization error is reported and
 * the method returns null. An exception from opening the file is not caught and escapes to the
 * caller.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace IxvoNix.Core.DataIO
{
    public class ConfigurationReader
    {
        public static ConfigurationObject ReadConfigurationFile(string path)
        {
            using (StreamReader file = new StreamReader(File.OpenRead(path)))
            {
                // ReadAhead lets $type and $id metadata appear anywhere in an object. Replace
                // makes each deserialized collection replace the one a constructor built instead
                // of being appended to it.
                JsonSerializerSettings settings = new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.All,
                    SerializationBinder = new FileHandlers.ProgramTypesBinder(),
                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                    PreserveReferencesHandling = PreserveReferencesHandling.All,
                    Formatting = Formatting.Indented,
                    ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                    ObjectCreationHandling = ObjectCreationHandling.Replace,
                    MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead
                };

                string jsonString = file.ReadToEnd();
                object _imported = null;

                try
                {
                    _imported = JsonConvert.DeserializeObject(jsonString, typeof(ConfigurationObject), settings);
                }
                catch (Exception)
                {
                    Reporter.Status(null, Reporter.STATUS.ERROR, "Nie udało się odczytać konfiguracji z pliku");
                    return null;
                }

                ((ConfigurationObject)_imported).ReassignParentStatus();
                return (ConfigurationObject)_imported;
            }
        }
    }
}
