/*
 * Marks a ticket as waiting for the customer, using the comment and public flag the user enters on
 * this page. The ticket id is passed to the constructor, and the button handler sends it to the
 * server in a GET query. On success the server's message is shown and the app returns to the home
 * page; on failure a toast is shown and the page stays open. The text-change handler and the tap
 * gesture only update the button colours and the checkbox state.
 */
using System;
using LanroTra.CustomStyles;
using LanroTra.Localization;
using LanroTra.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Forms.Controls;

namespace LanroTra.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitForCustomerTicketPage : ContentPage {
        /// <summary>
        /// Set once by the constructor and read only when building the request URL.
        /// </summary>
        private int ticketId;

        public WaitForCustomerTicketPage(int id) {
            ticketId = id;
            InitializeComponent();
        }

        private async void waitforcustomerticket_Button_Clicked(object sender, EventArgs e) {
            // A missing or empty comment is rejected here, as the button colour below treats empty
            // and null alike.
            if (!string.IsNullOrEmpty(waitforcustomerCommentEditor.Text)) {
                string comment = this.waitforcustomerCommentEditor.Text;
                bool publiccomment = waitforcustomermakePublicCheckbox.Checked;
                // Needs a "host" entry in the application properties. EscapeDataString keeps
                // characters such as & or spaces in the comment from breaking the query. The bool
                // prints as "True" or "False".
                string url = Application.Current.Properties["host"].ToString() + "iVision_api/Ticket/TicketWaitingForCustomer/?ticketId="
                    + ticketId.ToString() + "&comment=" + Uri.EscapeDataString(comment) + "&publicComment=" + publiccomment.ToString();
                var restClient = new Services.RestClient<BaseModel>();
                var Result = await restClient.Get(url);
                var Data = Result.Data;
                // A failed call leaves Result.Data null; it gets the server error toast below.
                if (Data != null && Data.Success) {
                    DependencyService.Get<IMessage>().LongAlert(Data.Message);
                    // This replaces the whole main page rather than popping this one, so the user
                    // starts over on HomePage.
                    Application.Current.MainPage = new MainPage { Detail = new NavigationPage(new HomePage()) };

                }
                else {
                    DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));

                }

            }
            else {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.worklog.somefieldsareinvalid"));

            }
        }

        /// <summary>
        /// Inverts the button's colours so it only looks active once the editor holds text;
        /// ThemeColor must be a Color resource.
        /// </summary>
        private async void credential_TextChange(object sender, EventArgs e) {
            if (string.IsNullOrEmpty(waitforcustomerCommentEditor.Text)) {
                waitforcustomerticketbtn.BackgroundColor = Color.White;
                waitforcustomerticketbtn.TextColor = (Color)Application.Current.Resources["ThemeColor"];
            }
            else {
                waitforcustomerticketbtn.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
                waitforcustomerticketbtn.TextColor = Color.White;
            }
        }
        /// <summary>
        /// Lets a tap on the surrounding view toggle the checkbox that the submit handler reads.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e) {
            waitforcustomermakePublicCheckbox.Checked = !waitforcustomermakePublicCheckbox.Checked;
        }
    }
}
