/*
 * Collects a citizen's feedback on a scheme and posts it as JSON to a web service. The constructor
 * stores the area, scheme and sanction date, then wires the camera and gallery buttons, which
 * store a base64 photo and set a flag. Five star handlers set the rating. The submit handler
 * checks rating, name and photo, gets the device location, builds the JSON by string
 * concatenation, and posts it when online. Fields hold values already wrapped in double quotes so
 * they can be spliced into the JSON text as string literals.
 */
using Xamarin.Forms.Xaml;
using System;
using Xamarin.Forms;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System.Net.Http;
using Xamarin.Essentials;


namespace IXVONIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : ContentPage
    {
        /// <summary>
        /// Star count from 1 to 5 set by the star handlers; 0 means not yet rated and blocks
        /// submission.
        /// </summary>
        private int rateing;
        public byte[] byteData;
        string AreaCode;
        string Scheme_ID;
        string SanctionDate;
        /// <summary>
        /// Holds "n" until either photo button returns a file, then "y"; it is sent under the
        /// UserLocation key.
        /// </summary>
        string fromcamera;
        /// <summary>
        /// Base64 image text in quotes; it starts as an empty quoted literal.
        /// </summary>
        string photobase64;
        

        public FeedbackPage(string areaco, string schmeid,string sanctiondate)
        {
            InitializeComponent();


            // Writes the value Y under the preferences key INeedCamera.
            Preferences.Set("INeedCamera", "Y");

            AreaCode = "\"" + areaco + "\"";
            Scheme_ID = "\"" + schmeid + "\"";
            SanctionDate = "\"" + sanctiondate + "\"";
            rateing = 0;



            // This empty literal is two characters long, so the submit check's length-below-20
            // test treats it as no photo.
            photobase64 = "\"" + "" + "\"";
            string sc = "n";
            fromcamera = "\"" + sc + "\"";
            takePhoto.Clicked += async (sender, args) =>
            {
                try
                {
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert("No Camera", ":( No camera available.", "OK");
                        return;
                    }

                    // Captured images are scaled to at most 1024 pixels on the longest side at
                    // quality 50, and are not saved to the album.
                    var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Test",
                        SaveToAlbum = false,
                        CompressionQuality = 50,
                        CustomPhotoSize = 50,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 1024,
                        DefaultCamera = CameraDevice.Rear
                    });

                    // Null when the user cancels; any earlier photo and flag stay as they were.
                    if (file == null)
                        return;


                    string fc = "y";
                    fromcamera = "\"" + fc + "\"";


                    // The base64 text comes from re-reading the saved file from disk, not from the
                    // media stream.
                    string sd = Convert.ToBase64String(ConvertImageToByteArray(file.Path));
                    photobase64 = "\"" + sd + "\"";
                    // The factory opens the stream and then disposes the media file before
                    // returning the stream.
                    image.Source = ImageSource.FromStream(() => {
                    var stream = file.GetStream();
                    file.Dispose();
                    return stream;
                    });

                }
                catch (Exception ex)
                {
                    await DisplayAlert("JanSamiksha", ex.Message, "OK");
                }
            };

            // Gallery picking follows the camera path but uses the Medium size preset and has no
            // exception handler.
            pickPhoto.Clicked += async (sender, args) =>
            {

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                    return;
                }
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium
                });

                if (file == null)
                    return;

                    // A picked photo sets the same "y" flag as a camera photo.
                    string sc = "y";
                    fromcamera = "\"" + sc + "\"";


                string sd = Convert.ToBase64String(ConvertImageToByteArray(file.Path));
                photobase64 = "\"" + sd + "\"";
                image.Source = ImageSource.FromStream(() =>
                {
                    var stream = file.GetStream();
                    file.Dispose();
                    return stream;
                });

            };
        }


        /// <summary>
        /// Each star handler lights the stars up to its own and sets rateing to that number, so the
        /// last star tapped wins.
        /// </summary>
        private void One(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starunselected";
            ratethree.Source = "Starunselected";
            ratefour.Source = "Starunselected";
            ratefive.Source = "Starunselected";
            rateing = 1;
        }
        private void Two(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starunselected";
            ratefour.Source = "Starunselected";
            ratefive.Source = "Starunselected";
            rateing = 2;
        }
        private void Three(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starselected";
            ratefour.Source = "Starunselected";
            ratefive.Source = "Starunselected";
            rateing = 3;
        }
        private void Four(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starselected";
            ratefour.Source = "Starselected";
            ratefive.Source = "Starunselected";
            rateing = 4;
        }
        private void Five(object sender, EventArgs e)
        {
            rateone.Source = "Starselected";
            ratetwo.Source = "Starselected";
            ratethree.Source = "Starselected";
            ratefour.Source = "Starselected";
            ratefive.Source = "Starselected";
            rateing = 5;
        }



        private async void locations()
        {
        }

        /// <summary>
        /// Opens the file read-only, sizes the array to the stream length, and fills it one byte
        /// per loop pass; the reader and file are closed on leaving the using block.
        /// </summary>
        public static byte[] ConvertImageToByteArray(string imagePath)
        {
            byte[] photoByteArray = null;

            using (var reader = new System.IO.BinaryReader(System.IO.File.Open
                (imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read)))
            {
                photoByteArray = new byte[reader.BaseStream.Length];

                for (var i = 0; i < reader.BaseStream.Length; i++)
                {
                    photoByteArray[i] = reader.ReadByte();
                }
            }

            return photoByteArray;
        }

        /// <summary>
        /// Submit handler. Its checks run in order, so only the first failing one shows an alert:
        /// missing rating, then empty name, then missing photo for ratings 1 and 2.
        /// </summary>
        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            if (rateing == 0)
            {

                await DisplayAlert("JanSamiksha", "Kindly Rate Scheme Using The Stars", "OK");

            }
            else if (Name.Text == null || Name.Text.Count() < 1)
            {
                await DisplayAlert("JanSamiksha", "Kindly Enter Name", "OK");
            }
            else if ((rateing == 1 || rateing == 2) & photobase64.Count() < 20)
            {

                // For example, a rating of 2 with photobase64 still at its two-character initial
                // value lands here.
                await DisplayAlert("JanSamiksha", "Photo Is Required For Rating Below 3.", "OK");
            }
            else
            {

                // Hides the form and shows the spinner while the location and the post are
                // awaited; both are restored at the end.
                body.IsVisible = false;
                activity.IsVisible = true;



                // Fills App.Latitude, App.Longitude and App.Accuracy, which are inserted below
                // without quotes and so must print as JSON numbers.
                await App.GetLocation();

                string name = JsonConvert.ToString(Name.Text).Replace("{", "\\u007B").Replace("}", "\\u007D");
                string ft = JsonConvert.ToString(enrtyforfeedback.Text).Replace("{", "\\u007B").Replace("}", "\\u007D");




                // Each key is built as its own small object, and the braces are removed later.
                string Ac = "{\"AreaCode\":" + AreaCode + "}";
                string Sd = "{\"SanctionDate\":" + SanctionDate + "}";
                string Fc = "{\"UserLocation\":" + fromcamera + "}";

                string fr = "{\"feedBackRating\":" + rateing.ToString() + "}";
                string ftx = "{\"feedBackText\":" + ft + "}";

                string lat = "{\"latitude\":" + App.Latitude + "}";
                string la = "{\"locAccuracy\":" + App.Accuracy + "}";
                string lon = "{\"longitude\":" + App.Longitude + "}";
                string Si = "{\"schemeID\":" + Scheme_ID + "}";
                string u = "{\"user\":" + name + "}";
                string pho = "{\"photo\":" + photobase64 + "}";

                string h1 = Ac + ", " + Sd + ", " + Fc + ", " + fr + ", " + ftx + ", " + lat + ", " + la + ", " + lon + ", " + Si + ", " + u + ", " + pho;

                // For example, {"AreaCode":"A1"}, {"SanctionDate":"D"} becomes "AreaCode":"A1",
                // "SanctionDate":"D" once every brace is removed.
                string h = h1.Replace("{", "").Replace("}", "");

                // Wrapping the result once gives the single object that is posted.
                string h2 = "{" + h + "}";



                // The post is attempted only with internet access; otherwise an alert shows and
                // the page stays open.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {

                    try
                    {
                        var client = new HttpClient
                        {
                            BaseAddress = new Uri(ServiceAddress.Of("https://feedback-service.example/ixvonix/IxvonixWebService.svc/SaveFeedbackPost?"))

                        };
                        var content = new StringContent(h2, System.Text.Encoding.UTF8, "application/json");

                        // The response body is shown to the user verbatim.
                        var result = await (await client.PostAsync(client.BaseAddress, content)).Content.ReadAsStringAsync();
                        await DisplayAlert("JanSamiksha", result, "OK");
                    }
                    catch (Exception x)
                    {
                        await DisplayAlert("JanSamiksha", x.Message, "OK");
                    }

                    // The page is popped after either a response or an exception.
                    await Navigation.PopAsync();

                }
                else
                {
                await DisplayAlert("JanSamiksha:", "It seems that you are offline. Please check your internet connection.", "OK");
                }



                // Restores the form and hides the spinner on every path, including after the pop.
                activity.IsVisible = false;
                body.IsVisible = true;
            }
        }

    }
}
