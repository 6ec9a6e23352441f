/*
 * Imports a module configuration saved by SingleConfigurationWriter into an existing
 * ConfigurationObject. Read loads the file, splits off a header line of the form "type | version |
 * hash", checks the type name and verifies the hash over the remaining JSON. It then deserializes
 * that JSON into a SingleConfig and compares module type, name, parent type and data count with a
 * SingleConfig built from the target. Only when all of these match and the data differs does it
 * call Insert. Each failed check reports through Reporter.Status and returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public class SingleConfigurationReader
    {
        public static void Read(ConfigurationObject confObj, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Nieprawidłowa ścieżka do pliku");
                Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Choosen path is null of empty", null);
                return;
            }

            if (File.Exists(path) == false)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Wybrany plik nie istnieje");
                Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Choosen path does not exist: " + path, null);
                return;
            }

            BinaryReader reader = null;

            byte[] readBytes = null;

            Reporter.Log(null, Reporter.TYPE.INFO, "FileReader: Path:" + path, null);

            try
            {
                // Reads the whole file at once; the finally block disposes the reader, which also
                // closes the file stream.
                reader = new BinaryReader(File.OpenRead(path));
                int length = (int) reader.BaseStream.Length;
                readBytes = reader.ReadBytes(length);
            }
            catch (Exception ex)
            {
                // Only these exception types get a log entry, but any exception leaves readBytes
                // null and leads to the status message below.
                if (ex is ArgumentException || ex is ArgumentNullException)
                {
                    Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Could not open stream reader. " + ex.Message, null);
                }
                else if (ex is IOException)
                {
                    Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Read to end IOException. " + ex.Message, null);
                }
                else if (ex is OutOfMemoryException)
                {
                    Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Insufficient memory. " + ex.Message, null);
                }

                readBytes = null;
            }
            finally
            {
                if (reader != null) reader.Dispose();
            }

            if (readBytes == null)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Nie udało się zaimportować konfiguracji z pliku");
                return;
            }

            Reporter.Log(null, Reporter.TYPE.INFO, "FileReader: File read successfully " + path, null);

            var jsonString = Encoding.UTF8.GetString(readBytes);

            // Splitting on '\n' and rejoining the rest with '\n' restores exactly the text after
            // the first newline, which is the JSON the writer hashed.
            var lines = jsonString.Split('\n');
            var firstLine = lines[0];
            jsonString = String.Join("\n", lines.Skip(1));

            // The three header fields are matched at the start of the line; if nothing matches,
            // each group value is an empty string and the type check below rejects the file.
            var regex = new System.Text.RegularExpressions.Regex(@"^(?<DataType>\w*) \| (?<Version>(\d|\.)*) \| (?<HashCode>(\w|\d)*)");
            var match = regex.Match(firstLine);

            if (typeof(SingleConfig).Name != match.Groups["DataType"].Value)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Plik nie zawiera konfiguracji modułu");
                Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Invalid saved object type: " + match.Groups["DataType"].Value, null);
                return;
            }
            // An older saved version is only logged; a newer or equal version passes silently, and
            // neither case blocks the import.
            var currentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            var savedVersion = System.Version.Parse(match.Groups["Version"].Value);
            if (savedVersion < currentVersion)
            {
                Reporter.Log(null, Reporter.TYPE.INFO, $"File config version: {savedVersion} Current version: {currentVersion}", null);
            }
            var hashKey = match.Groups["HashCode"].Value;

            // Verify receives the JSON body and the hash taken from the header, matching the
            // writer, which computed the hash over the body alone.
            var validHash = Hashing.Verify(jsonString, hashKey);

            if (validHash == false)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Plik uszkodzony");
                Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Invalid hash values.", null);
                return;
            }

            Reporter.Log(null, Reporter.TYPE.INFO, "FileReader: File read successfully " + path, null);

            SingleConfig fileConfig;
            try
            {
                fileConfig = (SingleConfig) JsonConvert.DeserializeObject(jsonString, typeof(SingleConfig), JsonSettings.Get());
            }
            catch (Exception ex)
            {
                Reporter.Log(null, Reporter.TYPE.ERROR, "FileReader: Deserialization error. " + ex.Message, null);
                Reporter.Status(null, Reporter.STATUS.ERROR, "Podany plik nie jest poprawnym plikiem konfiguracji");
                return;
            }

            if (fileConfig != null)
            {
                // Builds the same summary from the target object so that the file can be checked
                // against it field by field.
                var objConfig = SingleConfig.Get(confObj);

                if (fileConfig.ModuleType != objConfig.ModuleType)
                {
                    Reporter.Status(null, Reporter.STATUS.ERROR, "Nieprawidłowy typ urządzenia importowanej konfiguracji");
                    return;
                }

                if (fileConfig.ModuleName != objConfig.ModuleName)
                {
                    Reporter.Status(null, Reporter.STATUS.ERROR, "Nieprawidłowy typ urządzenia importowanej konfiguracji");
                    return;
                }

                if (fileConfig.ParentType != objConfig.ParentType)
                {
                    Reporter.Status(null, Reporter.STATUS.ERROR, "Nieprawidłowy typ urządzenia importowanej konfiguracji");
                    return;
                }

                // Mismatched counts are rejected before the contents are compared element by
                // element.
                if (fileConfig.ConfigurationData.Count != objConfig.ConfigurationData.Count)
                {
                    Reporter.Status(null, Reporter.STATUS.ERROR, "Błąd podczas importowania konfiguracji");
                    return;
                }

                // SequenceEqual compares elements with their default equality; equal data returns
                // without a status message.
                if (fileConfig.ConfigurationData.SequenceEqual(objConfig.ConfigurationData))
                {
                    // identical files do not need change
                    return;
                }

                // Reached only after every check above passes.
                fileConfig.Insert(confObj);
                Reporter.Status(null, Reporter.STATUS.NORMAL, "Konfiguracja zaimportowana pomyślnie");
            }
            else
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Nie udało się zaimportować konfiguracji z pliku");
            }
        }
    }
}
