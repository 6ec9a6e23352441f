/*
 * Shows a caller-supplied image, heading and body text, and shows a link label only when the
 * heading is "Guidelines". The back button asks for confirmation before closing the app through a
 * platform service. hitservice downloads a master list as a JSON array and writes each element to
 * a local database.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace IXVONIX
{
    public partial class HomePage : ContentPage
    {
        IXVONIXDatabase ixvoNixDatabase;

        public HomePage(ImageSource imageSource, string Top, string editortext)
        {
            InitializeComponent();

            body.Text = editortext;
            TopImage.Source = imageSource;
            TopLabel.Text = Top;

            // The comparison is exact and case-sensitive, so any other heading hides the link.
            if (TopLabel.Text == "Guidelines") { hyperlinklab.IsVisible = true; }
            else { hyperlinklab.IsVisible = false; }
        }

        private void HyperLink(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://planning.example/ixvonix"));
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels the default back navigation at once, while the confirmation
            // runs asynchronously on the main thread, so the app closes only after the user picks
            // "Yes".
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("Alert!", "Do you really want to exit?", "Yes", "No");
                if (answer)
                {
                    DependencyService.Get<Closingofapp>().CloseApp();
                }
            });

            return true;
        }

        private async void hitservice()
        {
            try
            {
                ixvoNixDatabase = new IXVONIXDatabase();
                HttpClient httpClient = new HttpClient();

                var httpResponse1 = await httpClient.GetAsync("https://planning.example/ixvonix/IxvonixWebService.svc/GetIxvonixMasterList");
                string responseBody1 = await httpResponse1.Content.ReadAsStringAsync();

                JArray jo = JArray.Parse(responseBody1);
                // One model instance is reused for every element, and each pass overwrites all
                // nine fields before AddIXVONIXData is called.
                IXVONIXModel ixvoNixModel = new IXVONIXModel();

                foreach (var val in jo)
                {
                    // A missing key makes the indexer return null, so ToString throws and the
                    // catch below reports it.
                    ixvoNixModel.BlockUrbanCode = val["BlockUrbanCode"].ToString();
                    ixvoNixModel.BlockUrbanName = val["BlockUrbanName"].ToString();
                    ixvoNixModel.ConstituencyCode = val["ConstituencyCode"].ToString();
                    ixvoNixModel.ConstituencyName = val["ConstituencyName"].ToString();
                    ixvoNixModel.DistrictCode = val["DistrictCode"].ToString();
                    ixvoNixModel.DistrictName = val["DistrictName"].ToString();
                    ixvoNixModel.PanchayatUrbanWardCode = val["PanchayatUrbanWardCode"].ToString();
                    ixvoNixModel.PanchayatUrbanWardName = val["PanchayatUrbanWardName"].ToString();
                    ixvoNixModel.RuralUrban = val["RuralUrban"].ToString();

                    ixvoNixDatabase.AddIXVONIXData(ixvoNixModel);
                }
            }
            catch (Exception ex)
            {
                // A failure in the request, the parse or any insert ends the whole loop and shows
                // only the exception message.
                await DisplayAlert("JanSamiksha:", ex.Message, "OK");
            }
        }
    }
}
