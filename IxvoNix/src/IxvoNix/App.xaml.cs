/*
 * Reads the device position through Xamarin.Essentials and stores latitude, longitude and accuracy
 * as invariant-culture strings in shared static fields that other code can read. The constructor
 * shows the home page inside a navigation stack. GetLocation first takes the cached last-known
 * fix, then requests a fresh one, and the fresh one overwrites the cached one when present. When
 * location is unsupported, disabled or denied, it alerts the user, sets the fields to "0.00" and
 * returns 500.
 */
using System;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IXVONIX
{
    public partial class App : Application
    {
        public static String AppTitle = "Jansamiksha";
        /// <summary>
        /// Null until GetLocation stores a value; Accuracy can stay null when the fix carries no
        /// accuracy.
        /// </summary>
        public static string Latitude;
        public static string Longitude;
        public static string Accuracy;

        public App()
        {
            InitializeComponent();

            // Wrapping the home page in a NavigationPage gives pages pushed from it a navigation
            // bar and back button.
            MainPage = new MainPage { Detail = new NavigationPage(new JansamikshaHome()) };
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// Returns 200 after both reads complete, even if neither yields a fix, and also on
        /// unexpected errors; returns 500 for the three handled location failures.
        /// </summary>
        public static async System.Threading.Tasks.Task<int> GetLocation()
        {
            try
            {
                // Asks for the coarsest accuracy level; this request is used only by the fresh
                // read below.
                var request = new GeolocationRequest(GeolocationAccuracy.Lowest);
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    // The invariant culture keeps a dot as the decimal separator, so 12.5 is never
                    // written as "12,5" on a comma-decimal device.
                    Latitude = location.Latitude.ToString(CultureInfo.InvariantCulture);
                    Longitude = location.Longitude.ToString(CultureInfo.InvariantCulture);
                    Accuracy = location.Accuracy?.ToString(CultureInfo.InvariantCulture);
                    DateTime.ParseExact(location.Timestamp.DateTime.ToString("dd-MM-yyyy HH:mm:ss"), "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                }


                // If both reads return null, the fields keep whatever values they held before this
                // call.
                var location1 = await Geolocation.GetLocationAsync(request);

                if (location1 != null)
                {
                    Latitude = location1.Latitude.ToString(CultureInfo.InvariantCulture);
                    Longitude = location1.Longitude.ToString(CultureInfo.InvariantCulture);
                    Accuracy = location1.Accuracy?.ToString(CultureInfo.InvariantCulture);
                    DateTime.ParseExact(location1.Timestamp.DateTime.ToString("dd-MM-yyyy HH:mm:ss"), "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                }

                return 200;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.AppTitle, fnsEx.Message + "\nApp cannnot be used on this device", "OK");
                System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                Latitude = "0.00";
                Longitude = "0.00";
                Accuracy = "0.00";
                return 500;
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
                if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.AppTitle, fneEx.Message + "\nApp cannnot be used without location service", "No Thanks", "Settings"))
                {
                    // DisplayAlert returns true for the first button, "No Thanks", so only that
                    // choice reaches here; "Settings" returns false and opens this app's settings
                    // page.
                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                }
                else
                {
                    AppInfo.ShowSettingsUI();
                }
                Latitude = "0.00";
                Longitude = "0.00";
                Accuracy = "0.00";
                return 500;
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
                if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(App.AppTitle, pEx.Message + "\nApp cannnot be used without location service", "No Thanks", "Settings"))
                {
                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                }
                else
                {
                    AppInfo.ShowSettingsUI();
                }
                Latitude = "0.00";
                Longitude = "0.00";
                Accuracy = "0.00";
                return 500;
            }
            catch (Exception ex)
            {
                // Any other failure still returns 200, with all three fields set to "0.00".
                Latitude = "0.00";
                Longitude = "0.00";
                Accuracy = "0.00";
                return 200;

            }
        }
    }
}
