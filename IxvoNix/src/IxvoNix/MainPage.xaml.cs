/*
 * Acts as the app's menu-and-detail shell: menu handlers replace the Detail page and close the
 * menu, while construction starts an app-version check and decides whether the local area list
 * must be downloaded. update asks a version service for the newest release, compares it with the
 * installed version through CompareVersions, and prompts the user to open the update link.
 * ListData replaces the local IXVONIXModel rows with a master list fetched from a web service,
 * then shows the home page. The constructor and the sync button both call ListData, which shares
 * the ixvoNixDatabase field with the constructor's row count check.
 */
using Newtonsoft.Json.Linq;
using System;

using Xamarin.Essentials;

using Xamarin.Forms;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;

namespace IXVONIX
{
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Local database handle; created in the constructor and created again each time ListData
        /// runs.
        /// </summary>
        IXVONIXDatabase ixvoNixDatabase;
        public MainPage()
        {
            InitializeComponent();
            // update is async void, so the constructor continues without waiting; its alerts go to
            // whatever Application.Current.MainPage is when they appear.
            update();
            viewandrate.Text = "View & Rate Works";
            ixvoNixDatabase = new IXVONIXDatabase();
            
            // Fewer than three stored rows is taken to mean the list was never loaded; an empty
            // table, for example, triggers the download.
            if (ixvoNixDatabase.custom("select * from IXVONIXModel").Count() < 3)
            {
                // Queued on the UI thread, so the placeholder page is shown and the download
                // starts after the constructor has returned.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Detail = new NavigationPage(new MyPage());
                    await ListData();
                });
            }
            else
            { Detail = new NavigationPage(new JansamikshaHome()); }	
           
        }
        /// <summary>
        /// Each menu handler follows the same pattern: a fresh NavigationPage becomes Detail, and
        /// IsPresented = false hides the menu.
        /// </summary>
        private void Background(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new JansamikshaHome());
            IsPresented = false;
        }
        private void Search_Feedback(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new SchemePage());
            IsPresented = false;
        }
        private void Scheme_Heads(object sender, EventArgs e)
        {
            // HomePage receives a page title, a heading and body text, here the numbered list of
            // scheme heads.
            Detail = new NavigationPage(new HomePage("Schemes", "Scheme Heads", "1. VMJS - Vikas Mein Jan Sahyog\n\n2. MPLADS - MP Local Area Development Schemes\n\n3. BASP - Backward Area Sub Plan\n\n4. VKVNY - Vidhayak Kshetra Vikas Nidhi Yojna\n\n5. SDP - Sectoral Development Plan\n\n6. Relief Works\n\n7. RSVY - Rashtriya Sam Vikas Yojna"));
            IsPresented = false;
        }
        private void Guidlines(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new HomePage("Guidline", "Guidelines", "Separate guidelines has been issued by the planning department for each head. The guidelines can be seen at the official site of State Planning Department."));
            IsPresented = false;
        }
        private void Life_Cycle(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new LyfeCyclePage());
            IsPresented = false;
        }
        private void About_Us(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new Aboutuspage());
            IsPresented = false;
        }
        /// <summary>
        /// Any exception, whether from parsing, the network or a missing JSON key, is swallowed by
        /// the empty catch, so a failed check shows nothing. The check runs only when the device
        /// reports internet access.
        /// </summary>
        public static async void update()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The version string must parse as a double. If it does not, the catch below
                    // ends the check without telling the user. The versions are compared part by
                    // part, so a server "1.10" is newer than an installed "1.9", and the user is
                    // prompted.
                    double installedVersionNumber = double.Parse(VersionTracking.CurrentVersion);
                    double VersionNumber = installedVersionNumber;
                    HttpClient httpClient = new HttpClient();
                    // Platform code sent to the service: "I" on iOS, "A" on every other platform.
                    var platform = "A";
                    if (Device.RuntimePlatform == "iOS")
                    {
                        platform = "I";
                    }
                    // the url for web service
                    string URL = "https://appupdates.example/versions/VersionService.svc/GetAppVersion?" +
                        "&Platform=" + platform + "&packageid=" + AppInfo.PackageName;
                    // The URL passes through ServiceAddress.Of before the request is made.
                    HttpResponseMessage response = await httpClient.GetAsync(ServiceAddress.Of(URL));
                    string respondedstring = await response.Content.ReadAsStringAsync();
                    JObject parsed = JObject.Parse(respondedstring);
                    // Acts only when the service status is "200" and the word "Mandatory" appears
                    // anywhere in the raw response body.
                    if (parsed["message"]["status"].ToString() == "200" && respondedstring.Contains("Mandatory"))
                    {
                        VersionNumber = double.Parse(parsed["appVersionDetails"][0]["VersionNumber"].ToString());
                        // Only the first entry of appVersionDetails is examined; a negative result
                        // means the server version is newer, while equal or older versions do
                        // nothing.
                        if (CompareVersions(VersionTracking.CurrentVersion, parsed["appVersionDetails"][0]["VersionNumber"].ToString()) < 0)
                        {
                            // When the update is mandatory, the alert has a single button and the
                            // link opens after it is dismissed; otherwise the link opens only if
                            // the user answers Yes.
                            if (parsed["appVersionDetails"][0]["Mandatory"].ToString() == "Y")
                            {
                                await Application.Current.MainPage.DisplayAlert("New Version", "There is a new version (v" + parsed["appVersionDetails"][0]["VersionNumber"].ToString() + ") of this app available.\n" +
                                        "WhatsNew: " + parsed["appVersionDetails"][0]["WhatsNew"].ToString(), "Update");
                                await Launcher.OpenAsync(parsed["appVersionDetails"][0]["Url"].ToString());
                            }
                            else
                            {
                                bool next = await Application.Current.MainPage.DisplayAlert("New Version", "There is a new version (v" + parsed["appVersionDetails"][0]["VersionNumber"].ToString() + ") of this app available.\n" +
                                        "WhatsNew: " + parsed["appVersionDetails"][0]["WhatsNew"].ToString() + "\nWould you like to update now?", "Yes", "No");
                                if (next)
                                {
                                    await Launcher.OpenAsync(parsed["appVersionDetails"][0]["Url"].ToString());
                                }
                            }
                        }
                    }
                    
                    
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the sign of the first differing dot-separated part, treating missing parts as 0.
        /// For example, "1.2" and "1.2.0" compare equal, and "1.3" vs "1.2.9" returns 1. A
        /// non-numeric part makes int.Parse throw.
        /// </summary>
        private static int CompareVersions(string a, string b)
        {
            string[] x = a.Split('.');
            string[] y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p = i < x.Length ? int.Parse(x[i]) : 0;
                int q = i < y.Length ? int.Parse(y[i]) : 0;
                if (p != q) return p.CompareTo(q);
            }
            return 0;
        }

        /// <summary>
        /// Downloads the master list and rewrites the local table; any failure is shown to the
        /// user, and the home page is always shown at the end.
        /// </summary>
        private async Task ListData()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {

                    ixvoNixDatabase = new IXVONIXDatabase();
                    HttpClient httpClient = new HttpClient();
                    HttpResponseMessage responsed = await httpClient.GetAsync(ServiceAddress.Of("https://worksdata.example/ixvonix/IxvonixWebService.svc/GetIxvonixMasterList"));
                    string respondedstring = await responsed.Content.ReadAsStringAsync();
                    JArray parsed = JArray.Parse(respondedstring);
                    // Existing rows are deleted only after the response has parsed as a JSON
                    // array, so a malformed response leaves them in place. A missing key inside
                    // the loop, however, leaves the table partly filled.
                    ixvoNixDatabase.DeleteIXVONIXMenu();
                    // A single model instance is refilled and passed to AddIXVONIXData on every
                    // iteration.
                    IXVONIXModel ixvoNixModel = new IXVONIXModel();
                    foreach (var item in parsed)
                    {
                        ixvoNixModel.AreaCode = item["AreaCode"].ToString();
                        ixvoNixModel.BlockUrbanCode = item["BlockUrbanCode"].ToString();
                        ixvoNixModel.BlockUrbanName = item["BlockUrbanName"].ToString();
                        ixvoNixModel.ConstituencyCode = item["ConstituencyCode"].ToString();
                        ixvoNixModel.ConstituencyName = item["ConstituencyName"].ToString();
                        ixvoNixModel.DistrictCode = item["DistrictCode"].ToString();
                        ixvoNixModel.DistrictName = item["DistrictName"].ToString();
                        ixvoNixModel.PanchayatUrbanWardCode = item["PanchayatUrbanWardCode"].ToString();
                        ixvoNixModel.PanchayatUrbanWardName = item["PanchayatUrbanWardName"].ToString();
                        ixvoNixModel.RuralUrban = item["RuralUrban"].ToString();
                        // "R" maps to "Rural"; any other value, including an empty string, maps to
                        // "Urban".
                        if(ixvoNixModel.RuralUrban.ToString() == "R")
                        {
                            ixvoNixModel.RorU = "Rural";
                        }
                        else
                        {
                            ixvoNixModel.RorU = "Urban";
                        }
                        ixvoNixDatabase.AddIXVONIXData(ixvoNixModel);

                    }

                }
                catch (Exception ex)
                {
                    // Shows the exception message, then falls through so the home page is still
                    // displayed.
                    await  DisplayAlert("JanSamiksha:", ex.Message, "OK");

                }
            }
            else
            {
                await DisplayAlert("JanSamiksha:", "It seems that you are offline. Please check your internet connection.", "OK");
            }
            // Reached on success, failure and offline alike.
            Detail = new NavigationPage(new JansamikshaHome());
        }

        /// <summary>
        /// Manual resync: shows MyPage while ListData reloads the list, and ListData then switches
        /// Detail to the home page.
        /// </summary>
        private async void Btn_Sync_Clicked(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new MyPage());
            await ListData();
        }
    }

}
