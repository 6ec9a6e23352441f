using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

namespace IXVONIX.Tests
{
    /// <summary>The phone app's jobs, each through its pages as the user taps them.</summary>
    public class PhoneJobTests
    {
        [Fact]
        public async Task Start_opens_MainPage_stores_the_master_list_and_offers_the_services_newer_version()
        {
            // Empties the table Phone.Areas reads, so the six rows asserted below come from this
            // start rather than from an earlier test; the offline test relies on the same call
            // leaving it empty.
            await Phone.Platform.Run(() => new IXVONIXDatabase().DeleteIXVONIXMenu());
            // A version below the v2.0 the services report makes the app offer the update; it is
            // set back to 2.0 in finally because every later test shares AppInfo.
            AppInfo.VersionString = "1.0";
            try
            {
                MainPage main = await Phone.Start();
                // Answer waits for the next dialog the app shows and taps Yes on it; that answer
                // is what hands the store link to the launcher, which Phone.Opened collects.
                Dialog offer = await Phone.Answer("Yes");
                Assert.Contains("new version (v2.0)", offer.Message);
                // Until checks the condition on the UI thread up to 200 times, 50 ms apart, so the
                // link must appear within about ten seconds or a TimeoutException ends the test.
                await Phone.Until(() => Phone.Opened.Contains(new Uri("https://apps.example/en-IN/jansamiksha")));
                var areas = await Phone.Platform.Run(Phone.Areas);
                Assert.Equal(6, areas.Count);
                Assert.Equal("Urban", areas.Single(a => a.AreaCode == "015101").RorU);
                Assert.Equal("Rural", areas.Single(a => a.AreaCode == "010102").RorU);
            }
            finally
            {
                AppInfo.VersionString = "2.0";
            }
        }

        [Fact]
        public async Task Start_offline_says_so_and_opens_the_home_page_without_areas()
        {
            await Phone.Platform.Run(() => new IXVONIXDatabase().DeleteIXVONIXMenu());
            // Offline, the app stores no areas, so this test uses Create instead of Start; Start
            // waits for at least three stored areas and would time out here.
            Connectivity.NetworkAccess = NetworkAccess.None;
            try
            {
                MainPage main = await Phone.Create();
                Dialog alert = await Phone.Answer("OK");
                Assert.Contains("you are offline", alert.Message);
                await Phone.Until(() => Phone.Shown(main) is JansamikshaHome);
                Assert.Empty(await Phone.Platform.Run(Phone.Areas));
            }
            finally
            {
                Connectivity.NetworkAccess = NetworkAccess.Internet;
            }
        }

        [Fact]
        public async Task Scheme_search_lists_the_areas_schemes_and_shows_details()
        {
            MainPage main = await Phone.Start();
            // Search picks each of the four pickers by the index of its item text and waits for
            // schemebtn to become visible. A choice missing from a picker's items gives index -1,
            // leaves it unselected, and ends in a timeout.
            ViewSchemesPage list = await Phone.Search(main, "Eastvale", "Rural", "Birchpur", "Kheri");

            var listed = await Phone.Platform.Run(() => Phone.Listed(list));
            // Sorting the IDs makes the check independent of the order the service lists the
            // schemes in.
            Assert.Equal(new[] { "S-2022-0107", "S-2023-0311" }, listed.Select(s => s.SchemeID).OrderBy(id => id));
            Assert.Contains(listed, s => s.SchemeName == "Kheri Road & Drain");

            await Phone.Platform.Run(() => Phone.TapRow(list, "S-2023-0311"));
            // Tapping a row shows its details in a dialog; the message is matched across two of
            // its lines joined by "\n".
            Dialog details = await Phone.Answer("OK");
            Assert.Contains("Description : Kheri School Boundary Wall\nFinancial Year : 2023-24", details.Message);
        }

        [Fact]
        public async Task Feedback_checks_the_form_then_posts_rating_text_photo_and_location()
        {
            MainPage main = await Phone.Start();
            FeedbackPage page = await Phone.Feedback(main);

            // Rating two with no name shows that the name is checked before the photo rule for
            // ratings below three.
            await Phone.Platform.Run(() => Phone.Tap(page, "ratetwo"));
            await Phone.Platform.Run(() => Phone.Tap(page, "Submit"));
            Assert.Equal("Kindly Enter Name", (await Phone.Answer("OK")).Message);
            await Phone.Platform.Run(() =>
            {
                page.FindByName<Entry>("Name").Text = "Asha";
                // The braces are compared verbatim in the stored post below, so any change to the
                // feedback text on its way is caught.
                page.FindByName<Editor>("enrtyforfeedback").Text = "Drain {east side} finished";
                Phone.Tap(page, "Submit");
            });
            Assert.Equal("Photo Is Required For Rating Below 3.", (await Phone.Answer("OK")).Message);

            string photo = Path.Combine(Path.GetTempPath(), "ixvonix-feedback-photo.jpg");
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 0xFF, 0xD9 });
            // The picked photo comes from this file and the position from Fix; both are read back
            // from the post, the photo as base64.
            CrossMedia.Current = new MediaImplementation(photo);
            Geolocation.Fix = new Location(26.91, 75.78) { Accuracy = 12 };
            await Phone.Platform.Run(() => Phone.Tap(page, "pickPhoto"));
            // Picking the photo completes later, so Submit waits until the image has a source;
            // tapping it earlier would meet the photo rule again.
            await Phone.Until(() => page.FindByName<Image>("image").Source != null);
            await Phone.Platform.Run(() => Phone.Tap(page, "Submit"));

            // Posted takes the reference number as the last word of the thank-you message and
            // loads feedback-<number>.json from Store.
            JObject post = Phone.Posted(await Phone.Answer("OK"));
            await Phone.Until(() => Phone.Shown(main) is ViewSchemesPage);
            // AreaCode 010102 is the Rural area stored at start, and rating 2 comes from the
            // ratetwo tap.
            Assert.Equal(("S-2022-0107", "010102", "12-04-2022", 2, "Asha"), ((string)post["schemeID"], (string)post["AreaCode"], (string)post["SanctionDate"], (int)post["feedBackRating"], (string)post["user"]));
            Assert.Equal("Drain {east side} finished", (string)post["feedBackText"]);
            Assert.Equal((26.91, 75.78, 12.0, "y"), ((double)post["latitude"], (double)post["longitude"], (double)post["locAccuracy"], (string)post["UserLocation"]));
            Assert.Equal(File.ReadAllBytes(photo), Convert.FromBase64String((string)post["photo"]));
        }

        [Fact]
        public async Task Feedback_with_location_off_posts_zero_coordinates_and_accuracy()
        {
            // With no fix, the app asks about location settings. The test answers that question
            // with Settings and then expects zeros in the post.
            Geolocation.Fix = null;
            await Phone.SubmitThreeStars(await Phone.Start());
            await Phone.Answer("Settings");
            JObject post = Phone.Posted(await Phone.Answer("OK"));
            Assert.Equal((0.0, 0.0, 0.0), ((double)post["latitude"], (double)post["longitude"], (double)post["locAccuracy"]));
        }

        [Fact]
        public async Task Feedback_on_a_comma_decimal_phone_posts_coordinates_with_a_dot()
        {
            // The de-DE culture writes decimals with a comma; the post must still yield the same
            // doubles. Setting the culture back to null in finally returns later threads to the
            // system culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                Geolocation.Fix = new Location(12.9716, 77.5946) { Accuracy = 7.5 };
                await Phone.SubmitThreeStars(await Phone.Start());
                JObject post = Phone.Posted(await Phone.Answer("OK"));
                Assert.Equal((12.9716, 77.5946, 7.5), ((double)post["latitude"], (double)post["longitude"], (double)post["locAccuracy"]));
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public async Task Sync_replaces_the_stored_areas()
        {
            MainPage main = await Phone.Start();
            // Activating the Sync toolbar item through IMenuItemController is the same path as a
            // user tap. A count of six afterwards means the stored areas were replaced, since
            // appended rows would raise it.
            await Phone.Platform.Run(() => ((IMenuItemController)main.FindByName<ToolbarItem>("Btn_Sync")).Activate());
            await Phone.Until(() => Phone.Shown(main) is JansamikshaHome);
            Assert.Equal(6, (await Phone.Platform.Run(Phone.Areas)).Count);
        }

        [Fact]
        public async Task Guidelines_link_opens_the_planning_site()
        {
            MainPage main = await Phone.Start();
            await Phone.Platform.Run(() => Phone.Tap(main.Master, "Guidelines"));
            // hyperlinklab is an x:Name; Tap climbs from it to the nearest ancestor with a gesture
            // recognizer and fires that recognizer's first entry.
            await Phone.Platform.Run(() => Phone.Tap(Phone.Shown(main), "hyperlinklab"));
            Assert.Contains(new Uri("https://planning.example/ixvonix"), Phone.Opened);
        }

        [Fact]
        public async Task About_us_website_link_opens_the_portal()
        {
            MainPage main = await Phone.Start();
            await Phone.Platform.Run(() => Phone.Tap(main.Master, "About Us"));
            await Phone.Platform.Run(() => Phone.Tap(Phone.Shown(main), "OurWebsite"));
            Assert.Contains(new Uri("https://portal.example/app/"), Phone.Opened);
        }

        [Fact]
        public void Close_app_answered_yes_reaches_AndroidMethods_which_kills_the_process()
        {
            // Runs this test assembly again as its own process, through DOTNET_HOST_PATH when set,
            // or dotnet found on PATH otherwise, because the kill must end a process other than
            // the test runner.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(typeof(Phone).Assembly.Location);
            start.ArgumentList.Add("close");
            using (Process child = Process.Start(start))
            {
                // ReadToEnd returns only once the child closes its output, which here means it has
                // ended.
                string shown = child.StandardOutput.ReadToEnd();
                // The 60 s wait exceeds the child's 30 s sleep; a child that was never killed
                // would finish that sleep and exit with 0, not the code asserted below.
                Assert.True(child.WaitForExit(60000));
                Assert.Contains("Do you really want to exit?", shown);
                Assert.Equal(128 + 9, child.ExitCode); // SIGKILL, as Process.KillProcess sends
            }
        }
    }

    /// <summary>
    /// Entry point of the child process; any arguments other than the single word close return 2
    /// without starting the app.
    /// </summary>
    internal static class Program
    {
        /// <summary>"close": the close test's child. The back button on the Scheme Heads page, answered Yes.</summary>
        private static int Main(string[] args)
        {
            if (args.Length != 1 || args[0] != "close") return 2;
            // Blocking on the tasks is enough here, since no test runner shares this process.
            MainPage main = Phone.Start().GetAwaiter().GetResult();
            Phone.Platform.Run(() => Phone.Tap(main.Master, "Scheme Heads")).Wait();
            Phone.Platform.Run(() => Phone.Shown(main).SendBackButtonPressed()).Wait();
            Dialog question = Phone.Platform.NextDialog().GetAwaiter().GetResult();
            Console.WriteLine(question.Message);
            question.Answer("Yes");
            // Keeps the child alive long enough for the kill to arrive; if it never does, Main
            // returns 0 and the parent's assertion fails.
            System.Threading.Thread.Sleep(30000);
            return 0;
        }
    }
}
