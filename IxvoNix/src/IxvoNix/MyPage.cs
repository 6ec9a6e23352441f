/*
 * Builds in code a page holding only a running spinner and a bold "Please Wait ..." label, centred
 * vertically; it keeps no state and does no work itself.
 */
using Xamarin.Forms;

namespace IXVONIX
{
    /// <summary>The loading page MainPage shows while the master list is downloaded.</summary>
    public class MyPage : ContentPage
    {
        public MyPage()
        {
            // Uses App's shared static title.
            Title = App.AppTitle;
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    new ActivityIndicator { IsRunning = true, Color = Color.FromHex("#0D4C88") },
                    new Label { Text = "Please Wait ...", FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center }
                }
            };
        }
    }
}
