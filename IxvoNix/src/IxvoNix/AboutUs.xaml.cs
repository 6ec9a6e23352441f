/*
 * Opens fixed web and phone targets through the platform launcher from button handlers, and turns
 * the back button into an exit prompt that closes the app through a dependency service.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IXVONIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Aboutuspage : ContentPage
    {
        public Aboutuspage()
        {
            InitializeComponent();
        }

        void OurWebSiteAsync(object sender, EventArgs e)
        {
            Launcher.OpenAsync("https://portal.example/app/");
        }

        void CallUs(object sender, EventArgs e)
        {
            Launcher.OpenAsync("tel:01234567890");
        }
        void OurWebSiteN(object sender, EventArgs e)
        {
            Launcher.OpenAsync("https://apps.example/en-IN/");
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert("Alert!", "Do you really want to exit?", "Yes", "No");
                if (result)
                {
                    DependencyService.Get<Closingofapp>().CloseApp();
                }
            });
            // Returning true consumes the back press at once; the prompt runs afterwards, and only
            // Yes closes the app.
            return true;
        }
    }
}
