/*
 * Lists scheme records fetched with a caller-supplied query, under three caller-supplied header
 * lines. Tapping a record whose status is "Completed" offers a choice between giving feedback and
 * viewing details. Tapping any other record shows its details directly.
 */
using System;
using Xamarin.Forms;

namespace IXVONIX
{
    public partial class ViewSchemesPage : ContentPage
    {
        ViewSchemesDatabase viewSchemesDatabase;
        public ViewSchemesPage(string Query, string lin1, string lin2, string lin3)
        {
            InitializeComponent();
            viewSchemesDatabase = new ViewSchemesDatabase();
            line1.Text = lin1;
            line2.Text = lin2;
            line3.Text = lin3;
            // The query string goes unchanged to GetSchemesTOLIST. The list is filled once, here,
            // and is not reloaded later.
            DetailedList.ItemsSource = viewSchemesDatabase.GetSchemesTOLIST(Query);
        }
        async void ListPress(object obj, ItemTappedEventArgs args)
        {
            ViewSchemesModel CurrentRecord = args.Item as ViewSchemesModel;
            // The match is exact and case-sensitive, so a status of "completed" takes the
            // details-only path.
            if (CurrentRecord.Status == "Completed")
            {
                // A null scheme name becomes an empty title. Choosing Cancel or dismissing the
                // sheet matches neither branch below, so nothing happens.
                string Operation = await DisplayActionSheet(CurrentRecord.SchemeName ?? "", "Cancel", null, "Give Feedback", "View Details");
                //ENTER INTO THE NEXT PAGE IF FEEDBACK IS SELECTED
                if (Operation == "Give Feedback")
                {
                    // The area code, scheme ID and sanction date tell FeedbackPage which record
                    // the feedback is for.
                    await Navigation.PushAsync(new FeedbackPage(CurrentRecord.AreaCode, CurrentRecord.SchemeID, CurrentRecord.SanctionDate));
                }
                else if (Operation == "View Details")
                {
                    await DisplayAlert("JanSamiksha", "Description : " + CurrentRecord.SchemeName + "\nFinancial Year : " + CurrentRecord.Year + "\nScheme Head : " + CurrentRecord.SchemeHead +
                             "\nSub Scheme : " + CurrentRecord.SubHead + "\nExecuting Agency : " + CurrentRecord.ExecutingAgency + "\nWork Type : " + CurrentRecord.WorkType + "\nSanction Date : " + CurrentRecord.SanctionDate + "\nSanctioned Amount : ₹ " + CurrentRecord.AmountSanctioned + "\nStatus : " + CurrentRecord.Status, "OK");
                }
            }
            else
            {
                await DisplayAlert("JanSamiksha", "Description : " + CurrentRecord.SchemeName + "\nFinancial Year : " + CurrentRecord.Year + "\nScheme Head : " + CurrentRecord.SchemeHead +
                           "\nSub Scheme : " + CurrentRecord.SubHead + "\nExecuting Agency : " + CurrentRecord.ExecutingAgency + "\nWork Type : " + CurrentRecord.WorkType + "\nSanction Date : " + CurrentRecord.SanctionDate + "\nSanctioned Amount : ₹ " + CurrentRecord.AmountSanctioned + "\nStatus : " + CurrentRecord.Status, "OK");
            }
        }
    }
}
