/*
 * Builds a fixed page in code: a blue header row with an icon and a bold white title, above one
 * label that lists the three stages as numbered paragraphs. Nothing is bound or fetched, so
 * changing the stages means editing that label's text.
 */
using Xamarin.Forms;

namespace IXVONIX
{
    /// <summary>The menu's "Life Cycle of a Scheme": the stages a work passes through, as the schemes' statuses show them.</summary>
    public class LyfeCyclePage : ContentPage
    {
        public LyfeCyclePage()
        {
            // Uses the shared static title from App, so the navigation bar reads the same as on
            // the app's other pages.
            Title = App.AppTitle;
            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        // Horizontal, so the icon sits left of the title, which centres its text
                        // vertically beside it.
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = Color.FromHex("#0D4C88"),
                        Children =
                        {
                            new Image { Source = "Lyfecycle", HeightRequest = 30, Margin = 5 },
                            new Label { Text = "Life Cycle of a Scheme", TextColor = Color.White, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center }
                        }
                    },
                    new Label
                    {
                        Text = "1. Sanctioned - the work is approved under a scheme head, with its amount and executing agency.\n\n" +
                               "2. In Progress - the executing agency carries out the work.\n\n" +
                               "3. Completed - the work is finished and citizens can rate it and give feedback with a photo.",
                        TextColor = Color.Black,
                        Margin = 3
                    }
                }
            };
        }
    }
}
