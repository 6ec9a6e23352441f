// Example: the phone host — what the Android host (MainActivity) does for the phone app, off-device, and no more.
using System;
using System.Linq;
using System.Threading.Tasks;
using IXVONIX.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.StandIn;

namespace IXVONIX.PhoneHost
{
    /// <summary>
    /// Usage: IXVONIX_WEBSERVICES_URL=http://127.0.0.1:5080/ dotnet run --project examples/PhoneHost
    /// (unset, the app calls its services where the code says). Sets up the stand-in platform
    /// (Forms.Init's part), registers IXVONIX.Droid's implementations, installs the package's id and version,
    /// creates IXVONIX.App and prints each page it opens and each dialog it shows (answered with the
    /// dialog's cancel button), until the start, with its master-list sync, is over. The app's
    /// database is IXVONIX.db3 in the device's data folder: $XDG_DATA_HOME, else ~/.local/share.
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main()
        {
            HostPlatform platform = HostPlatform.Init();
            DependencyService.Register<Closingofapp, AndroidMethods>();
            DependencyService.Register<ISQLite, SQLite_Android>();
            AppInfo.PackageName = "com.northvale.jansamiksha";
            AppInfo.VersionString = "1.0";
            Launcher.OpenedBy = uri => Console.WriteLine("opens " + uri);
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    try
                    {
                        Dialog dialog = await platform.NextDialog();
                        Console.WriteLine("dialog: " + dialog.Title + ": " + dialog.Message + " [" + string.Join(" | ", dialog.Buttons) + "] -> " + dialog.Buttons[^1]);
                        dialog.Answer(dialog.Buttons[^1]);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            });

            var main = await platform.Run(() =>
            {
                var app = new App();
                platform.LoadApplication(app);
                var page = (MasterDetailPage)app.MainPage;
                Console.WriteLine("opened: " + page.GetType().Name + ", showing " + Shown(page));
                page.PropertyChanged += (s, e) => { if (e.PropertyName == "Detail") Console.WriteLine("showing " + Shown(page)); };
                return page;
            });
            // The start's posted work (the sync when fewer than 3 areas are stored) begins before this.
            await platform.Run(() => { });
            for (int i = 0; i < 300 && await platform.Run(() => Shown(main)) != nameof(JansamikshaHome); i++)
                await Task.Delay(100);
            int areas = await platform.Run(() => new IXVONIXDatabase().custom("select * from IXVONIXModel").Count());
            Console.WriteLine("started: " + main.GetType().Name + " showing " + Shown(main) + "; " + areas + " areas stored");
            return 0;
        }

        private static string Shown(MasterDetailPage main)
        {
            return (main.Detail as NavigationPage)?.CurrentPage.GetType().Name;
        }
    }
}
