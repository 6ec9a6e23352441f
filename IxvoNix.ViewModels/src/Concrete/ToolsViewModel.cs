/*
 * Launches three external tools kept in a Tools folder under the working directory, and downloads
 * two of them on request when they are missing. Each command looks up the executable by exact file
 * name with FindExeFileInFolder and starts it with TryRunProgram. When the IP scanner is missing,
 * only an error status is shown. For the remote desktop and configuration tools, the user is asked
 * whether to download. The remote desktop client comes from a fixed URL, while the configuration
 * tool's executable and license URLs are read from GitHub API JSON responses. Downloads go to a
 * temporary file and are then moved into place, with progress and errors reported through
 * Reporter.
 */
using Common.Library;
using Newtonsoft.Json.Linq;
using IxvoNix.Core;
using IxvoNix.Core.Data;
using IxvoNix.ViewModels.Command;
using IxvoNix.ViewModels.Command.Base;
using IxvoNix.ViewModels.Concrete.Service;
using IxvoNix.Core.Updater;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace IxvoNix.ViewModels.Concrete
{
    public class ToolsViewModel : ViewModels.Base.ViewModelBase
    {
        /// <summary>
        /// A relative path, resolved against the process working directory. It is created on demand
        /// before downloads.
        /// </summary>
        private const string TOOLS_FOLDER_NAME = "Tools";

        // Wiznet config tool information
        internal const string WIZNET_REPOSITORY_ADDRESS = "https://api.github.com/repos/Wiznet/WIZnet-S2E-Tool-GUI/releases/latest";
        private const string WIZNET_LICENSE_ADDRESS = "https://api.github.com/repos/Wiznet/WIZnet-S2E-Tool/license";
        /// <summary>
        /// Applied only to the API requests in GetRepositoryInformationPacket. File downloads use
        /// an HttpClient with its default timeout.
        /// </summary>
        private const int TIMEOUT_SECONDS = 10;
        private const string EXECUTABLE_FILE_NAME = "WiznetConfigTool.exe";
        private const string WIZNET_LICENSE_FILE_NAME = "WizNet_Licencja.txt";

        // AnyDesk
        private const string ANYDESK_FILE_NAME = "anydesk.exe";
        private const string ANYDESK_FILE_DOWNLOAD = "https://get.anydesk.com/ANYDESK_CLIENT_ID/TALMERENDesk_Client.exe";

        // TALMEREN IP SCANNER
        private const string IPSCANNER_FILE_NAME = "TalmerenIPScanner.exe";

        #region CommandsProperties
        /// <summary>
        /// Command opening Wiznet S2E Tool configuration program.
        /// </summary>
        public AsyncRelayCommand OpenWiznetConfigurationToolCommand { get; }
        /// <summary>
        /// Command opening remote desktop control tool.
        /// </summary>
        public AsyncRelayCommand OpenRemoteDesktopToolCommand { get; }
        /// <summary>
        /// Command opening ip scanner.
        /// </summary>
        public AsyncRelayCommand OpenIpScannerToolCommand { get; }
        #endregion

        public ToolsViewModel()
        {
            OpenWiznetConfigurationToolCommand = new AsyncRelayCommand(OpenWiznetConfigurationTool);
            OpenRemoteDesktopToolCommand = new AsyncRelayCommand(OpenRemoteDesktopTool);
            OpenIpScannerToolCommand = new AsyncRelayCommand(OpenIpScannerTool);
        }

        /// <summary>
        /// The synchronous body is wrapped in a completed task to fit AsyncRelayCommand. No
        /// download is offered for this tool.
        /// </summary>
        private Task OpenIpScannerTool()
        {
            string execPath = FindExeFileInFolder(TOOLS_FOLDER_NAME, IPSCANNER_FILE_NAME);
            if (!string.IsNullOrEmpty(execPath))
            {
                TryRunProgram(execPath);
            }
            else
            {
                Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.ExecutableFileNotFound);
            }
            return Task.CompletedTask;
        }

        private async Task OpenRemoteDesktopTool()
        {
            string execPath = FindExeFileInFolder(TOOLS_FOLDER_NAME, ANYDESK_FILE_NAME);
            if (!string.IsNullOrEmpty(execPath))
            {
                TryRunProgram(execPath);
            }
            else
            {
                // A modal prompt shown from the command. Only Yes starts a download; any other
                // answer does nothing.
                var result = MessageBox.Show(UserMessages.AnydeskNotFoundDownloadQuestion, UserMessages.AnydeskToolName,
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // The folder must exist because the downloaded file is moved into it.
                        // CreateDirectory does nothing when the folder already exists.
                        Directory.CreateDirectory(TOOLS_FOLDER_NAME);
                        execPath = await DownloadRemoteDesktopTool();
                        // An empty path means the download or the follow-up lookup failed.
                        // Throwing sends this case into the same log and status handling as any
                        // other error.
                        if (string.IsNullOrEmpty(execPath))
                            throw new Exception("Failed to get valid executable file");
                        TryRunProgram(Path.Combine(TOOLS_FOLDER_NAME, ANYDESK_FILE_NAME));
                    }
                    catch (Exception ex)
                    {
                        Reporter.LogError("In ToolsViewModel in OpenRemoteDesktopTool", ex);
                        Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.AnydeskToolDownloadFailed);
                    }
                }
            }
        }

        private async Task<string> DownloadRemoteDesktopTool()
        {
            Reporter.Status(APPLICATION_STATUS.NORMAL, UserMessages.FilesDownload);
            if (await TryDownloadFileFromServer(new Uri(ANYDESK_FILE_DOWNLOAD),
                                                   Path.Combine(TOOLS_FOLDER_NAME, ANYDESK_FILE_NAME)))
            {
                // Looks the file up again instead of returning the target path, so an empty result
                // also covers a move that left no file behind.
                return FindExeFileInFolder(TOOLS_FOLDER_NAME, ANYDESK_FILE_NAME);
            }
            else
            {
                return string.Empty;
            }
        }

        public async Task OpenWiznetConfigurationTool()
        {
            string execPath = FindExeFileInFolder(TOOLS_FOLDER_NAME, EXECUTABLE_FILE_NAME);
            if (!string.IsNullOrEmpty(execPath))
            {
                TryRunProgram(execPath);
            }
            else
            {
                var result = MessageBox.Show(UserMessages.WiznetNotFoundDownloadQuestion, UserMessages.WiznetToolName,
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        DirectoryInfo wiznetDirectory = Directory.CreateDirectory(TOOLS_FOLDER_NAME);
                        execPath = await DownloadWiznetConfigurationToolTo(wiznetDirectory);
                        if (string.IsNullOrEmpty(execPath))
                            throw new Exception("Failed to get valid executable file");
                        TryRunProgram(execPath);
                    }
                    catch (Exception ex)
                    {
                        Reporter.LogError("In ToolsViewModel in OpenWiznetConfigurationTool", ex);
                        Reporter.Status(APPLICATION_STATUS.ERROR, UserMessages.WiznetToolDownloadFailed);
                    }
                }
            }
        }

        private async Task<string> DownloadWiznetConfigurationToolTo(DirectoryInfo wiznetDirectory)
        {
            using (HttpClient client = new HttpClient())
            {
                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.WiznetToolDownloadInProgress);
                JObject releaseInfobApiResponse = await GetRepositoryInformationPacket(new Uri(WIZNET_REPOSITORY_ADDRESS));
                // Both API calls finish before any file is downloaded. If either throws, nothing
                // is downloaded and the caller reports the failure.
                JObject licenseInfoApiResponse = await GetRepositoryInformationPacket(new Uri(WIZNET_LICENSE_ADDRESS));
                // Either URL may be null when no matching asset or download_url exists.
                // TryDownloadFileFromServer then fails on target.AbsoluteUri inside its try and
                // returns false.
                Uri executableFileDownloadUrl = FindExecutableAssetUrl(releaseInfobApiResponse);
                Uri licenseFileDownloadUrl = FindLicenseFileAssetUrl(licenseInfoApiResponse);
                // Download results are not checked here. Success is judged only by whether the
                // executable exists afterwards, so a failed license download does not stop the
                // tool from starting.
                await TryDownloadFileFromServer(executableFileDownloadUrl, Path.Combine(wiznetDirectory.FullName, EXECUTABLE_FILE_NAME));
                await TryDownloadFileFromServer(licenseFileDownloadUrl, Path.Combine(wiznetDirectory.FullName, WIZNET_LICENSE_FILE_NAME));
                return FindExeFileInFolder(wiznetDirectory.FullName, EXECUTABLE_FILE_NAME);
            }
        }

        internal static async Task<JObject> GetRepositoryInformationPacket(Uri repoUrl)
        {
            var httpClientHandler = new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip
            };
            using (var client = new HttpClient(httpClientHandler))
            {
                client.Timeout = TimeSpan.FromSeconds(TIMEOUT_SECONDS);
                InsertHeaders(client.DefaultRequestHeaders);
                // Adds TLS 1.2 to the process-wide set of allowed protocols, which affects every
                // later connection, not just this client.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                var response = await TryGetDataFromServer(client, repoUrl);
                // Only an HttpRequestException turns into null here. A timeout surfaces as a
                // cancellation exception and propagates to the caller.
                if (response == null) throw new ArgumentException("Could not get valid data from API");
                client.Dispose();
                return JObject.Parse(await response.Content.ReadAsStringAsync());
            }
        }

        private static void InsertHeaders(HttpRequestHeaders headersCollection)
        {
            // Cleared first so that only this browser-like header set is sent. Host always comes
            // from the release address constant passed through GitHubApiAddress.Of, for both API
            // requests.
            headersCollection.Clear();
            headersCollection.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
            headersCollection.Add("Accept-Encoding", "gzip, deflate, br");
            headersCollection.Add("Accept-Language", "pl,en-US;q=0.7,en;q=0.3");
            headersCollection.Add("Connection", "keep-alive");
            headersCollection.Add("Host", new Uri(GitHubApiAddress.Of(WIZNET_REPOSITORY_ADDRESS)).Authority);
            headersCollection.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:71.0) Gecko/20100101 Firefox/71.0");
        }

        internal static Uri FindExecutableAssetUrl(JObject json_content)
        {
            // Throws if the response has no assets key, because GetValue then returns null.
            var items = json_content.GetValue("assets").ToObject(typeof(JArray));
            var arr = items as JArray;

            foreach (var obj in arr)
            {
                foreach (var asset in obj)
                {
                    // Each asset is a JSON object; iterating it yields its properties, and First
                    // is each property's value as text. The first value containing github.com
                    // followed later by '.exe' wins, searching assets in order and properties in
                    // document order.
                    string url = asset.First.ToString();
                    if (Regex.IsMatch(url, "^.*github.com.*\\.exe"))
                    {
                        return new Uri(url);
                    }
                }
            }
            // A null result makes the later download fail, leaving the executable lookup empty.
            return null;
        }

        private static Uri FindLicenseFileAssetUrl(JObject licenseInfoApiResponse)
        {
            try
            {
                // A missing download_url or an invalid URL yields null through the catch instead
                // of an exception.
                var url = licenseInfoApiResponse.GetValue("download_url").Value<string>();
                return new Uri(url);
            }
            catch
            {
                return null;
            }

        }


        private static async Task<HttpResponseMessage> TryGetDataFromServer(HttpClient client, Uri repoUrl)
        {
            try
            {
                // The request address is passed through GitHubApiAddress.Of before sending.
                return await client.GetAsync(GitHubApiAddress.Of(repoUrl.ToString()));
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        private static string FindExeFileInFolder(string folderPath, string fileName)
        {
            // A missing folder yields an empty string, the same as a missing file. The name
            // comparison is exact and case-sensitive, and the returned path keeps the form of
            // folderPath, relative or absolute.
            if (Directory.Exists(folderPath))
            {
                string[] files = Directory.GetFiles(folderPath);
                foreach (string file in files)
                {
                    if (Path.GetFileName(file) == fileName)
                    {
                        return file;
                    }
                }
            }
            return string.Empty;
        }


        private static async Task<bool> TryDownloadFileFromServer(Uri target, string resultFilePath)
        {
            try
            {
                // The file is written to a fresh temporary file and moved to resultFilePath only
                // after the download completes, so the target name never points at a partly
                // written file.
                string temporaryFilePath = Path.GetTempFileName();
                using (HttpClient client = new HttpClient())
                {
                    // File.Move throws when the destination already exists, so any previous copy
                    // is deleted first.
                    if (File.Exists(resultFilePath))
                        File.Delete(resultFilePath);

                    using (var fileStream = new FileStream(temporaryFilePath, FileMode.Create))
                    {
                        await client.DownloadAsync(target.AbsoluteUri, fileStream, new DownloadProgress(), CancellationToken.None);
                    }
                    File.Move(temporaryFilePath, resultFilePath);
                    return true;
                }
            }
            catch
            {
                // Any exception, including one caused by a null target, becomes false.
                return false;
            }

        }

        private bool TryRunProgram(string programName)
        {
            try
            {
                Reporter.Status(APPLICATION_STATUS.BUSY, UserMessages.ToolStartingInProgress);
                Process tool = Process.Start(programName);
                // Process.Start can return null when no new process is started; that case, or a
                // process that has already exited, gives false. The callers here ignore the
                // result.
                return tool?.HasExited == false;
            }
            catch (Exception ex)
            {
                Reporter.LogError("In ToolsViewModel in TryRunProgram, could not run " + programName, ex);
                Reporter.StatusError(UserMessages.ToolApplicationRunFailed);
                return false;
            }

        }

        /// <summary>
        /// Turns a fractional progress value into a percentage status: 0.42 is shown as '42 %'.
        /// </summary>
        class DownloadProgress : IProgress<float>
        {
            public void Report(float value)
            {
                Reporter.Status(APPLICATION_STATUS.NORMAL, $"{UserMessages.FilesDownload} - {value * 100:0} %");
            }
        }
    }
}
