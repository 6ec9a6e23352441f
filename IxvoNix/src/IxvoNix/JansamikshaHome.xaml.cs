/*
 * Builds a page in code: a blue header bar, a description, five star images and a bottom footer.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace IXVONIX
{
    public class JansamikshaHome : ContentPage
    {

        public JansamikshaHome()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The content scrolls, while the footer's EndAndExpand keeps it pinned below the scroll
        /// area.
        /// </summary>
        private void InitializeComponent()
        {
            this.On<iOS>().SetUseSafeArea(true); this.Title = "JanSamiksha"; Xamarin.Forms.StackLayout stackLayout1 = new Xamarin.Forms.StackLayout(); stackLayout1.Orientation = Xamarin.Forms.StackOrientation.Vertical; stackLayout1.Spacing = 0; Xamarin.Forms.StackLayout stackLayout2 = new Xamarin.Forms.StackLayout(); stackLayout2.Orientation = Xamarin.Forms.StackOrientation.Vertical; stackLayout2.Spacing = 0; Xamarin.Forms.ScrollView scrollView1 = new Xamarin.Forms.ScrollView(); Xamarin.Forms.StackLayout stackLayout5 = new Xamarin.Forms.StackLayout(); Xamarin.Forms.StackLayout stackLayout3 = new Xamarin.Forms.StackLayout();
 stackLayout3.Orientation = Xamarin.Forms.StackOrientation.Horizontal; stackLayout3.BackgroundColor = new Color(0.05098039284348488, 0.2980392277240753, 0.5333333611488342, 1); Xamarin.Forms.Image image10 = new Xamarin.Forms.Image(); image10.Source = Xamarin.Forms.ImageSource.FromFile("Launcher"); image10.HeightRequest = 30; image10.Margin = new Xamarin.Forms.Thickness(5); stackLayout3.Children.Add(image10); Xamarin.Forms.Label label1 = new Xamarin.Forms.Label(); label1.Text = "JanSamiksha"; label1.TextColor = Xamarin.Forms.Color.White; label1.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand; label1.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center; label1.FontAttributes = Xamarin.Forms.FontAttributes.Bold; stackLayout3.Children.Add(label1);  stackLayout5.Children.Add(stackLayout3); Xamarin.Forms.Label label2 = new Xamarin.Forms.Label(); label2.Text = "View and Rate Develpoment Works Carried Out In Northvale State Under Various Development Scheme Heads."; label2.TextColor = Xamarin.Forms.Color.Black; label2.Margin = new Xamarin.Forms.Thickness(3); label2.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center; stackLayout5.Children.Add(label2);  Xamarin.Forms.Grid grid1 = new Xamarin.Forms.Grid();
 Xamarin.Forms.Image image09 = new Xamarin.Forms.Image(); image09.Source = Xamarin.Forms.ImageSource.FromFile("Starselected"); image09.MinimumHeightRequest = 20; image09.HeightRequest = 60; image09.SetValue(Grid.RowProperty, 0); image09.SetValue(Grid.ColumnProperty, 0); grid1.Children.Add(image09); Xamarin.Forms.Image image08 = new Xamarin.Forms.Image(); image08.Source = Xamarin.Forms.ImageSource.FromFile("Starselected"); image08.MinimumHeightRequest = 20; image08.HeightRequest = 60; image08.SetValue(Grid.RowProperty, 0); image08.SetValue(Grid.ColumnProperty, 1); grid1.Children.Add(image08); Xamarin.Forms.Image image07 = new Xamarin.Forms.Image(); image07.Source = Xamarin.Forms.ImageSource.FromFile("Starselected"); image07.MinimumHeightRequest = 20; image07.HeightRequest = 60; image07.SetValue(Grid.RowProperty, 0); image07.SetValue(Grid.ColumnProperty, 2); grid1.Children.Add(image07); Xamarin.Forms.Image image06 = new Xamarin.Forms.Image(); image06.Source = Xamarin.Forms.ImageSource.FromFile("Starselected"); image06.MinimumHeightRequest = 20; image06.HeightRequest = 60; image06.SetValue(Grid.RowProperty, 0); image06.SetValue(Grid.ColumnProperty, 3); grid1.Children.Add(image06); Xamarin.Forms.Image image05 = new Xamarin.Forms.Image(); image05.Source = Xamarin.Forms.ImageSource.FromFile("Starselected"); image05.MinimumHeightRequest = 20; image05.HeightRequest = 60; image05.SetValue(Grid.RowProperty, 0); image05.SetValue(Grid.ColumnProperty, 4); grid1.Children.Add(image05);  stackLayout5.Children.Add(grid1); Xamarin.Forms.Label label0 = new Xamarin.Forms.Label(); label0.Text = "Works Bureau - Northvale State"; label0.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center; label0.TextColor = Xamarin.Forms.Color.Black; label0.Margin = new Xamarin.Forms.Thickness(3); label0.FontAttributes = Xamarin.Forms.FontAttributes.Bold; stackLayout5.Children.Add(label0);  scrollView1.Content = stackLayout5; stackLayout2.Children.Add(scrollView1);  stackLayout1.Children.Add(stackLayout2); Xamarin.Forms.StackLayout stackLayout4 = new Xamarin.Forms.StackLayout(); stackLayout4.VerticalOptions = Xamarin.Forms.LayoutOptions.EndAndExpand; Xamarin.Forms.Label label = new Xamarin.Forms.Label(); label.Text = "Fabrikam App Lab. Contoso Digital Services, Northvale State"; label.LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap; label.TextColor = Xamarin.Forms.Color.White; label.BackgroundColor = new Color(0.05098039284348488, 0.2980392277240753, 0.5333333611488342, 1); label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center; stackLayout4.Children.Add(label);  stackLayout1.Children.Add(stackLayout4); this.Content = stackLayout1;
        }

    }
}
