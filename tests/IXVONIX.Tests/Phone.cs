using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVONIX.Droid;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;
using Xunit;

// One UI thread and the app's static state serve every test, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVONIX.Tests
{
    /// <summary>
    /// The device the tests drive: the stand-in platform with IXVONIX.Droid's implementations, the app's
    /// services at stubs/WebServices (IXVONIX_WEBSERVICES_URL, where it stores posts:
    /// IXVONIX_WEBSERVICES_STORE; README's defaults otherwise), and the user's taps.
    /// </summary>
    internal static class Phone
    {
        public static readonly string Services = Environment.GetEnvironmentVariable("IXVONIX_WEBSERVICES_URL") ?? "http://127.0.0.1:5080/";
        public static readonly string Store = Environment.GetEnvironmentVariable("IXVONIX_WEBSERVICES_STORE") ?? "/tmp/ixvonix-feedback";
        public static readonly ConcurrentQueue<Uri> Opened = new ConcurrentQueue<Uri>();
        public static readonly HostPlatform Platform;

        static Phone()
        {
            Environment.SetEnvironmentVariable("IXVONIX_WEBSERVICES_URL", Services);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "ixvonix-phone-tests"));
            Platform = HostPlatform.Init();
            DependencyService.Register<Closingofapp, AndroidMethods>();
            DependencyService.Register<ISQLite, SQLite_Android>();
            AppInfo.PackageName = "com.northvale.jansamiksha";
            AppInfo.VersionString = "2.0";
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            Launcher.OpenedBy = Opened.Enqueue;
        }

        public static Task<MainPage> Create()
        {
            return Platform.Run(() =>
            {
                var app = new App();
                Platform.LoadApplication(app);
                return (MainPage)app.MainPage;
            });
        }

        /// <summary>Creates the app and waits until its start is over: the home page, the areas stored.</summary>
        public static async Task<MainPage> Start()
        {
            MainPage main = await Create();
            await Until(() => Shown(main) is JansamikshaHome && Areas().Count >= 3);
            return main;
        }

        public static List<IXVONIXModel> Areas()
        {
            return new IXVONIXDatabase().custom("select * from IXVONIXModel").ToList();
        }

        public static Page Shown(MainPage main)
        {
            return ((NavigationPage)main.Detail).CurrentPage;
        }

        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 200; i++)
            {
                if (await Platform.Run(condition)) return;
                await Task.Delay(50);
            }
            throw new TimeoutException("The app did not get there");
        }

        public static async Task<Dialog> Answer(string button)
        {
            Dialog dialog = await Platform.NextDialog();
            dialog.Answer(button);
            return dialog;
        }

        /// <summary>A tap on the element (found by its text or x:Name): its nearest tappable ancestor's recognizer fires, or the button's Clicked.</summary>
        public static void Tap(Element root, string textOrName)
        {
            Element element = root.FindByName<Element>(textOrName) ?? All(root).First(e => (e as Label)?.Text == textOrName || (e as Button)?.Text == textOrName);
            if (element is Button button)
            {
                button.SendClicked();
                return;
            }
            while (((View)element).GestureRecognizers.Count == 0) element = element.Parent;
            ((TapGestureRecognizer)((View)element).GestureRecognizers[0]).SendTapped((View)element);
        }

        private static IEnumerable<Element> All(Element root)
        {
            return new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(All));
        }

        /// <summary>The scheme search: the menu's View &amp; Rate, the four pickers, View Schemes.</summary>
        public static async Task<ViewSchemesPage> Search(MainPage main, string district, string ruralUrban, string block, string ward)
        {
            await Platform.Run(() => Tap(main.Master, "View & Rate Works"));
            var page = (SchemePage)await Platform.Run(() => Shown(main));
            foreach (var (picker, choice) in new[] { ("E1", district), ("E2", ruralUrban), ("E3", block), ("E4", ward) })
                await Platform.Run(() => { var p = page.FindByName<Picker>(picker); p.SelectedIndex = p.Items.IndexOf(choice); });
            await Until(() => page.FindByName<Button>("schemebtn").IsVisible);
            await Platform.Run(() => Tap(page, "schemebtn"));
            await Until(() => Shown(main) is ViewSchemesPage);
            return (ViewSchemesPage)await Platform.Run(() => Shown(main));
        }

        public static List<ViewSchemesModel> Listed(ViewSchemesPage page)
        {
            return ((IEnumerable<ViewSchemesModel>)page.FindByName<ListView>("DetailedList").ItemsSource).ToList();
        }

        public static void TapRow(ViewSchemesPage page, string schemeId)
        {
            page.FindByName<ListView>("DetailedList").NotifyRowTapped(Listed(page).FindIndex(s => s.SchemeID == schemeId), null);
        }

        /// <summary>The feedback form of S-2022-0107, opened from the scheme search's Give Feedback.</summary>
        public static async Task<FeedbackPage> Feedback(MainPage main)
        {
            ViewSchemesPage list = await Search(main, "Eastvale", "Rural", "Birchpur", "Kheri");
            await Platform.Run(() => TapRow(list, "S-2022-0107"));
            await Answer("Give Feedback");
            await Until(() => Shown(main) is FeedbackPage);
            return (FeedbackPage)await Platform.Run(() => Shown(main));
        }

        /// <summary>Three stars from Asha, submitted on a fresh feedback form.</summary>
        public static async Task SubmitThreeStars(MainPage main)
        {
            FeedbackPage page = await Feedback(main);
            await Platform.Run(() => { Tap(page, "ratethree"); page.FindByName<Entry>("Name").Text = "Asha"; Tap(page, "Submit"); });
        }

        /// <summary>The post the service stored under the reference number its answer gives.</summary>
        public static JObject Posted(Dialog answer)
        {
            Assert.StartsWith("Thank you for your feedback. Reference number: ", answer.Message);
            return JObject.Parse(File.ReadAllText(Path.Combine(Store, "feedback-" + answer.Message.Split(' ').Last() + ".json")));
        }
    }
}
