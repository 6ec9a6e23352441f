/*
 * Checks the GitHub releases API for a newer build and hands off to an external updater.
 * CheckUpdate sends the request, and CompareVersions runs on a background thread only if that
 * request completes without fault or cancellation. CompareVersions stores the release tag and
 * body, and raises UpdateAvailable when the tag's numbers are newer than the running assembly
 * version. StartUpdateCommand runs StartUpdateRoutine, which launches the updater and closes the
 * application. CurrentVersion is static and set by the constructor, so an instance must exist
 * before any comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;
using IxvoNix.ViewModels.Base;
using IxvoNix.ViewModels.Command.Base;
using static IxvoNix.Core.Reporter;

namespace IxvoNix
{
    public class UpdateChecker : ViewModelBase
    {
        public static Version CurrentVersion { get; private set; } = null;
        private static HttpClient client;

        private string changelog;
        private string availableVersion = null;

        /// <summary>
        /// Both events start with empty handlers, so raising them with no subscribers does not
        /// fail.
        /// </summary>
        public event EventHandler UpdateAvailable = (object sender, EventArgs e) => { };
        public event EventHandler ChangelogAvailable = (object sender, EventArgs e) => { };

        public RelayCommand StartUpdateCommand { get; private set; }

        public string Changelog {
            get => changelog;
            private set {
                SetProperty(ref changelog, value);
                // CompareVersions stores the changelog before it compares versions, so this can
                // fire even when no update follows.
                if (IxvoNix.Properties.Settings.Default.ShowChangelogOnStartup == true && Changelog != null)
                {
                    ChangelogAvailable?.Invoke(this, null);
                }
            }
        }

        public string AvailableVersion { get => availableVersion; private set => availableVersion = value; }

        public UpdateChecker()
        {
            StartUpdateCommand = new RelayCommand(this.StartUpdateRoutine, null);
            CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version;
        }

        public void CheckUpdate()
        {
            Log(this, TYPE.INFO, "Checking for updates");
            // The try covers only building the client and starting the request. A network failure
            // or the 10-second timeout faults the returned task, which skips the continuation
            // rather than reaching this catch.
            try
            {
                var newHandler = new System.Net.Http.HttpClientHandler() { AutomaticDecompression = DecompressionMethods.GZip };
                client = new HttpClient(newHandler);
                //Set timeout to 10 seconds
                client.Timeout = TimeSpan.FromMilliseconds(10000);
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Add("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
                client.DefaultRequestHeaders.Add("Accept-Encoding", "gzip, deflate, br");
                client.DefaultRequestHeaders.Add("Accept-Language", "pl,en-US;q=0.7,en;q=0.3");
                client.DefaultRequestHeaders.Add("Connection", "keep-alive");
                client.DefaultRequestHeaders.Add("Host", "api.github.com");
                client.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64; rv:71.0) Gecko/20100101 Firefox/71.0");
                // ServicePointManager is process-wide, so this enables TLS 1.2 for every later
                // connection in the application.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                client.GetAsync("https://api.github.com/repos/example-owner/IxvoNix-Releases/releases/latest").ContinueWith((d) => { CompareVersions(d.Result); }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            catch (Exception e)
            {
                Log(this, TYPE.WARNING, "Update check failed" + e.Message);
                return;
            }

        }

        public void CompareVersions(HttpResponseMessage data)
        {
            if (data != null)
            {
                var d = JObject.Parse(data.Content.ReadAsStringAsync().Result);
                try
                {
                    AvailableVersion = d.GetValue("tag_name").ToString();
                    Changelog = d.GetValue("body").ToString();
                    // Each run of digits becomes one match, and the first three are read as major,
                    // minor and build, so "v1.4.2" gives 1, 4 and 2.
                    MatchCollection matches = Regex.Matches(AvailableVersion, @"\d+");
                    Log(this, TYPE.INFO, "Release data aquired. Repository version: " + AvailableVersion + " Current: v" + CurrentVersion.ToString());

                    int major = int.Parse(matches[0].Value);
                    int minor = int.Parse(matches[1].Value);
                    int build = int.Parse(matches[2].Value);
                    // Checked from major down, and a larger major falls through to the event. With
                    // current 1.4.1, tag v1.4.2 raises UpdateAvailable, v1.3.9 returns at the
                    // minor check, and v1.4.1 returns because an equal build is not newer.
                    if (major < CurrentVersion.Major)
                    {
                        return;
                    }
                    else if (major == CurrentVersion.Major && minor < CurrentVersion.Minor)
                    {
                        return;
                    }
                    else if (major == CurrentVersion.Major && minor == CurrentVersion.Minor && build <= CurrentVersion.Build)
                    {
                        return;
                    }
                    UpdateAvailable?.Invoke(this, null);
                }
                catch (NullReferenceException)
                {
                    Log(this, TYPE.WARNING, "Connected to API, but failed to fetch data");
                    return;
                }
                catch (KeyNotFoundException)
                {
                    Log(this, TYPE.WARNING, "API data invalid");
                    return;
                }
                catch (FormatException)
                {
                    Log(this, TYPE.WARNING, "API data invalid");
                    return;

                }
                catch (Exception) { }
            }
        }

        public void StartUpdateRoutine()
        {
            try
            {
                Process.Start("AutoUpdater.exe", CurrentVersion.ToString() + " IxvoNix");
                // Shutdown runs on the UI thread through the dispatcher. It is reached only if the
                // launch did not throw, so a failed launch leaves the application running and
                // reports through Status.
                Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(); });
            }
            catch (FileNotFoundException e)
            {
                Status(this, STATUS.ERROR, e.Message);
            }
            catch (Win32Exception e)
            {
                Status(this, STATUS.ERROR, e.Message);
            }
        }

    }
}
