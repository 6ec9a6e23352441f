using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace IxvoNix.Core.Updater
{
    public class UpdateChecker
    {
        /// <summary>
        /// Applies to the whole GitHub request; when it expires, HttpClient throws
        /// TaskCanceledException, which TryGetDataFromServer does not catch.
        /// </summary>
        private const int TIMEOUT_SECONDS = 10;
        private const string APPLICATION_NAME = "IxvoNix";
        private const string UPADATER_EXECUTABLE = "AutoUpdater.exe";
        /// <summary>
        /// Passed to the updater as its third argument when the update is remote.
        /// </summary>
        private const string REMOTE_REPO_URL = "https://api.github.com/repositories/REPOSITORY_ID/releases/latest";
        /// <summary>
        /// Relative path, so it resolves against the process working directory. First line is the
        /// update executable path, optional second line is the time of the last local update.
        /// </summary>
        private const string LOCAL_UPDATE_INFO_FILE = "LocalUpdate.settings";
        private const string DATE_TIME_FORMAT = "yyyy-MM-dd-HH-mm-ss";
        private const string SPACE_CHAR_REPLACEMENT = "%20";

        private bool isLocalUpdate = false;
        private string localUpdatePath = null;

        /// <summary>
        /// Sprawdza istnienie aktualizacji
        /// </summary>
        /// <returns>Wydanie nowszej wersji programu</returns>
        public async Task<bool> CheckUpdate()
        {
            // A remote failure surfaces as an exception from here rather than as false.
            if (await CheckRemoteRepository())
            {
                // A remote update found here always wins over any local update found earlier.
                isLocalUpdate = false;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Sprawdza czy w repozytorium zdalnym znajduje się aktualniejsza wersja aplikacji
        /// </summary>
        /// <returns>True jeśli tak, false w przeciwnym wypadku</returns>
        public async Task<bool> CheckRemoteRepository()
        {
            HttpClientHandler httpHandler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip
            };

            //instancja obiektu klienta, przypisanie timeoutu
            HttpClient httpClient = new HttpClient(httpHandler)
            {
                Timeout = TimeSpan.FromSeconds(TIMEOUT_SECONDS)
            };

            //wstawienie domyślnych nagłówków
            InsertHeaders(httpClient.DefaultRequestHeaders);

            // OR-ing keeps protocols already enabled and adds TLS 1.2 for the whole process.
            ServicePointManager.SecurityProtocol |=
                SecurityProtocolType.Tls12;

            //nawiązywanie połączenia z serwerem
            var response = await TryGetDataFromServer(httpClient) ?? throw new ArgumentException("Could not get valid data from API");

            // Skipped when the request or the null check throws, so the client is disposed only on
            // the success path.
            httpClient.Dispose();

            //porównanie aktualnej wersji z pobraną
            return await CompareVersions(response);
        }

        /// <summary>
        /// Sprawdza czy w lokalnym repozytorium znajduje się aktualniejsza wersja aplikacji
        /// </summary>
        /// <returns>True jeśli tak, false w przeciwnym wypadku</returns>
        public bool CheckLocalRepository()
        {
            try
            {
                if (!File.Exists(LOCAL_UPDATE_INFO_FILE))
                {
                    return false;
                }

                // An empty file makes First() throw, which the catch below turns into false.
                string[] updateLines = File.ReadAllLines(LOCAL_UPDATE_INFO_FILE);
                var updateExecutablePath = updateLines.First();
                var isUpdateAvailable = false;

                if (updateLines.Length > 1)
                {
                    // Parsed with the current culture, so it must match the format exactly, for
                    // example 2024-03-05-14-30-00.
                    var lastUpdateTime = DateTime.ParseExact(updateLines[1], DATE_TIME_FORMAT, System.Globalization.CultureInfo.CurrentCulture);
                    // The round trip through the text format drops sub-second precision, so both
                    // sides are compared at whole-second resolution.
                    var fileCreationTime = DateTime.ParseExact(File.GetCreationTime(updateExecutablePath).ToString(DATE_TIME_FORMAT), DATE_TIME_FORMAT, System.Globalization.CultureInfo.CurrentCulture);

                    isUpdateAvailable = File.Exists(updateExecutablePath) && fileCreationTime > lastUpdateTime;
                }
                else
                {
                    isUpdateAvailable = File.Exists(updateExecutablePath);
                }

                if (isUpdateAvailable)
                {
                    // Records the current time, so the same executable is reported only once until
                    // its creation time is newer.
                    File.WriteAllText(LOCAL_UPDATE_INFO_FILE, updateExecutablePath + Environment.NewLine + DateTime.Now.ToString(DATE_TIME_FORMAT));
                    // Spaces are encoded so the path stays a single argument on the updater
                    // command line.
                    localUpdatePath = updateExecutablePath.Replace(" ", SPACE_CHAR_REPLACEMENT);
                    isLocalUpdate = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any read, parse or write error counts as no update available.
                return false;
            }
        }

        /// <summary>
        /// Sprawdza czy można przeprowadzić aktualizację
        /// </summary>
        /// <returns>Gotowość aplikacji do wykonania aktualizacji</returns>
        public bool CanUpdate()
        {
            return File.Exists(UPADATER_EXECUTABLE);
        }

        /// <summary>
        /// Uruchamia aktualizator i zamyka aplikację. Aktualizator otrzymuje ścieżkę lokalnej aktualizacji albo: <br />
        /// Wersja obecnie zainstalowana <br />
        /// Nazwa aplikacji <br />
        /// Adres do repozytorium zdalnego
        /// </summary>
        public void Update()
        {
            try
            {
                // Remote form is "version name url" separated by spaces; local form is just the
                // encoded path.
                string argsString = isLocalUpdate == false ? $"{GetCurrentVersion().ToString()} {APPLICATION_NAME} {REMOTE_REPO_URL}" : $"{(localUpdatePath ?? "")}";

                // Relative name, resolved against the working directory, as in CanUpdate.
                Process.Start(UPADATER_EXECUTABLE, argsString);

                // Shutdown must run on the UI thread, so it is marshalled through the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.Shutdown(0);
                });
            }
            catch (FileNotFoundException) { }
            catch (System.ComponentModel.Win32Exception) { }
        }

        // Wstawia domyślne nagłówki do nagłówków zapytania http
        private void InsertHeaders(HttpRequestHeaders headersCollection)
        {
            // Clearing first lets repeated calls on the same client avoid duplicate header values.
            headersCollection.Clear();

            headersCollection.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
            headersCollection.Add("Accept-Encoding", "gzip");
            headersCollection.Add("Accept-Language", "pl,en-US;q=0.7,en;q=0.3");
            headersCollection.Add("Connection", "keep-alive");
            // The Host value must match the host of the address asked.
            headersCollection.Add("Host", new Uri(GitHubApiAddress.Of(REMOTE_REPO_URL)).Authority);
            headersCollection.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:71.0) Gecko/20100101 Firefox/71.0");

            return;
        }

        // Łączy się z serwerem i pobiera dane
        private async Task<HttpResponseMessage> TryGetDataFromServer(HttpClient client)
        {
            try
            {
                // A non-OK status is not an exception here; CompareVersions checks it.
                return await client.GetAsync(GitHubApiAddress.Of(REMOTE_REPO_URL));
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        // Parsuje pobrane dane i porównuje zwróconą wersję z wersją lokalną
        private async Task<bool> CompareVersions(HttpResponseMessage apiData)
        {
            //odczytanie danych z odpowiedzi
            string json = await apiData.Content.ReadAsStringAsync();

            // Jeśli APIu nie udało się zwrócić danych, wyrzucamy wyjątek
            if (apiData.StatusCode != HttpStatusCode.OK)
            {
                throw new InvalidOperationException(string.Format("Error response from API, code {0}", (int)apiData.StatusCode));
            }

            //parsowanie docelowej wersji i porównanie z aktualną wersją aplikacji
            Version availableVersion = ParseRemoteVersion(json);

            // Jeśli nie udało się odczytać docelowej wersji, wyrzucamy wyjątek
            if (availableVersion == null)
            {
                throw new ArgumentException("Failed to parse available version");
            }

            return (GetCurrentVersion() < availableVersion);
        }

        // Odczytuje wersję aktualizacji z pola tag_name oraz zwraca ją
        private Version ParseRemoteVersion(string apiString)
        {
            Version ver;

            try
            {
                var content = JObject.Parse(apiString);

                // A tag with a leading letter, as in "v1.2.3", fails Version.Parse and gives null.
                ver = Version.Parse(content.GetValue("tag_name").ToString());
            }
            catch
            {
                return null;
            }


            return ver;
        }


        // Zwraca aktualną wersję aplikacji
        private Version GetCurrentVersion()
        {
            // A strict less-than, so equal versions mean no update.
            return Assembly.GetEntryAssembly().GetName().Version;
        }
    }

}
