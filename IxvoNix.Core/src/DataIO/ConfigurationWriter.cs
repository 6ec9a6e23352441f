/*
 * Serializes a configuration object to indented JSON, with type names embedded, and writes it over
 * the file at the given path. Each outcome is reported through Reporter status. CreateNewJSONFile
 * first creates the file if it is missing. WriteToJSON expects the file to exist already, because
 * FileMode.Truncate cannot open a missing file. A null configuration throws ArgumentNullException
 * before any file access. I/O failures are caught and reported, not rethrown.
 */
using System;
using System.IO; 
using Newtonsoft.Json; 
 
namespace IxvoNix.Core.DataIO 
{ 
    public class ConfigurationWriter 
    { 
        public static void CreateNewJSONFile(ConfigurationObject device_conf, string path)
        {
            if (device_conf == null)
            {
                throw new ArgumentNullException("device_conf");
            } 
            try
            {
                FileInfo file = new FileInfo(path);
                FileStream stream;
                // FileMode.Truncate below requires an existing file, so a missing one is created
                // and its stream closed first, releasing the handle before it is reopened.
                if (!file.Exists)
                {
                    stream = file.Create();
                    stream.Close();
                }

                using(StreamWriter sr = new StreamWriter(file.Open(FileMode.Truncate)))
                { 
                    // TypeNameHandling.All writes $type metadata for every object so concrete
                    // types can be restored on reading. PreserveReferencesHandling.All together
                    // with ReferenceLoopHandling.Serialize writes $id/$ref entries, so shared or
                    // cyclic references in the graph become references instead of repeated copies.
                    string json = JsonConvert.SerializeObject(device_conf, new JsonSerializerSettings()
                    {
                        TypeNameHandling = TypeNameHandling.All,
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        PreserveReferencesHandling = PreserveReferencesHandling.All,
                        Formatting = Formatting.Indented,
                        ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                        ObjectCreationHandling = ObjectCreationHandling.Replace,
                        MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead
                    });
                    sr.Write(json);
                    sr.Close();
                    Reporter.Status(null, Reporter.STATUS.NORMAL, "Konfiguracja zapisana w: " + file.FullName);
                }
            }
            catch (IOException ex)
            {
                // Only IOException is handled here. Serialization errors or
                // UnauthorizedAccessException, which is not an IOException, reach the caller.
                Reporter.Status(null, Reporter.STATUS.ERROR, ex.Message); 
            }
        }
        
        public static void WriteToJSON(ConfigurationObject device_conf, string path)
        {
            if(device_conf == null)
            {
                throw new ArgumentNullException("device_conf");
            }
            try
            {
                FileInfo file = new FileInfo(path);

                // Truncate throws FileNotFoundException when the file is missing. That case is
                // reported by the first handler below; the file is not created.
                using (StreamWriter sr = new StreamWriter(file.Open(FileMode.Truncate)))
                {
                    // Unlike CreateNewJSONFile, references are preserved for objects only, not
                    // arrays, and the constructor and metadata-reading options stay at their
                    // defaults.
                    string json = JsonConvert.SerializeObject(device_conf, new JsonSerializerSettings()
                    {
                        TypeNameHandling = TypeNameHandling.All,
                        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                        Formatting = Formatting.Indented,
                        ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                        ObjectCreationHandling = ObjectCreationHandling.Replace
                    });
                    sr.Write(json);
                    sr.Close();
                }    
                Reporter.Status(null, Reporter.STATUS.NORMAL, "Konfiguracja zapisana w: " + file.FullName);
            }
            catch (FileNotFoundException anfe)
            {
                Reporter.Status(anfe, Reporter.STATUS.ERROR, anfe.Message);
            }
            catch(IOException ioe)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, ioe.Message);
            }
        } 
    } 
} 
