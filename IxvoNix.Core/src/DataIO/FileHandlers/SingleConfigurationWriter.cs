/*
 * Exports one ConfigurationObject to a file in the format SingleConfigurationReader expects: a
 * header line "SingleConfig | version | hash |" followed by the JSON of SingleConfig.Get(confObj).
 * The hash is computed over the JSON alone before the header is prepended, and the version is
 * taken from the entry assembly.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace IxvoNix.Core.DataIO.FileHandlers
{
    public class SingleConfigurationWriter
    {
        public static void Create(ConfigurationObject confObj, string path)
        {
            // A null object throws; the other failures below are reported through Reporter
            // instead.
            if (confObj == null)
            {
                throw new ArgumentNullException("confObj");
            }

            // A null Basis means no configuration has been downloaded, so there is nothing to
            // export.
            if (confObj.Basis == null)
            {
                Reporter.Status(null, Reporter.STATUS.ERROR, "Nie można wyeksportować konfiguracji bez wcześniejszego jej pobrania");
                return;
            }

            string jsonString = null;
            try
            {
                var config = SingleConfig.Get(confObj);
                jsonString = JsonConvert.SerializeObject(config, JsonSettings.Get());

                // This throw lands in the catch below and is reported like any other serialization
                // failure.
                if (jsonString == null) throw new ArgumentNullException("Configuration serialized to null");
            }
            catch (Exception ex)
            {
                Reporter.Status(ex, Reporter.STATUS.ERROR, "Nie udało się wyeksportować konfiguracji");
                Reporter.Log(ex, Reporter.TYPE.ERROR, "Error while trying to serialize object: \n" + ex.Message);
                return;
            }

            var hash = Hashing.Get(jsonString);
            var assembly = System.Reflection.Assembly.GetEntryAssembly();
            var version = assembly.GetName().Version;
            jsonString = $"{typeof(SingleConfig).Name} | {version} | {hash} |\n" + jsonString;

            byte[] bytes = Encoding.UTF8.GetBytes(jsonString);

            try
            {
                var info = new FileInfo(path);

                // FileMode.Create replaces the contents of an existing file.
                using (BinaryWriter bw = new BinaryWriter(info.Open(FileMode.Create)))
                {
                    bw.Write(bytes);
                    bw.Close();
                }

                Reporter.Log(null, Reporter.TYPE.INFO, "ConfigurationWriter: New JSON file created at: " + path);
                Reporter.Status(null, Reporter.STATUS.NORMAL, "Konfiguracja wyeksportowana do: " + info.FullName);
            }
            catch (FileNotFoundException exception)
            {
                // FileNotFoundException derives from IOException, so its catch must come before
                // the IOException one; the reverse order does not compile.
                Reporter.Status(exception, Reporter.STATUS.ERROR, "Scieżka pliku nieprawidłowa. Nie udało się zapisać konfiguracji do pliku");
                Reporter.Log(exception, Reporter.TYPE.ERROR, exception.Message);
            }
            catch (IOException exception)
            {
                Reporter.Status(exception, Reporter.STATUS.ERROR, "Nie udało się zapisać konfiguracji do pliku");
                Reporter.Log(exception, Reporter.TYPE.ERROR, exception.Message);
            }
            catch (Exception exception)
            {
                Reporter.Status(exception, Reporter.STATUS.ERROR, "Nie udało się zapisać konfiguracji do pliku");
                Reporter.Log(exception, Reporter.TYPE.ERROR, exception.Message);
            }
        }
    }
}
