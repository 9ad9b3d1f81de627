/*
 * Postpones a ticket and logs work on it from one form, sending the postponement date and time, a
 * comment, a public flag, a worklog date, hours and a description as query parameters of a single
 * GET request. The hours entry's change handler keeps IsValid current, and the submit handler
 * reads it together with the comment before building the request. On success the server's message
 * is shown and the app's main page is replaced so the user lands on the home page. A separate
 * handler colours the submit button by whether a comment has been typed.
 */
using LanroTra.CustomStyles;
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.Services;
using System;
using System.Collections.Generic;
using System.Text;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostponedTicketPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and only read when the request query is built.
        /// </summary>
        int ticketId;
        public List<SelectListItem> mobj { get; set; }
        /// <summary>
        /// Starts true so an untouched hours entry passes; only postponed_TextChanged sets it
        /// false, when the text is not a number.
        /// </summary>
        bool IsValid = true;

        public PostponedTicketPage(int id)
        {
            ticketId = id;
            InitializeComponent();
        }

        async void postponedticket_Button_Clicked(object sender, EventArgs e)
        {

            // A missing or empty comment, like hours that failed validation, is rejected here. The
            // button colour in postponedcomment_TextChanged treats both null and empty as missing.
            if (IsValid && !string.IsNullOrEmpty(postponedCommentEditor.Text))
            {
                var PostponedDate = postponedDate.Date.ToString("dd-MM-yyyy");
                // The parts are joined without zero padding, so 9 hours, 5 minutes and 0 seconds
                // become "9:5:0".
                var PostponedTime = postponedTime.Time.Hours + ":" + postponedTime.Time.Minutes + ":" + postponedTime.Time.Seconds;
                var comment = Uri.EscapeDataString(postponedCommentEditor.Text);
                var makepublic = postponedmakePublicCheckbox.Checked;
                var CreationDate = postponedWorklogDateInput.Date.ToString("dd-MM-yyyy");
                var InputTime = postponedTimeInput.Text;
                // A null description is sent as an empty value rather than making the escape call
                // fail.
                var description = Uri.EscapeDataString(worklogDescInput.Text ?? string.Empty);
                // The postponed date and time travel together in one parameter separated by a
                // space, in the form dd-MM-yyyy H:m:s.
                var postUri = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/PostponedWorklogComment/?ticketId=" + ticketId.ToString() + "&date=" + CreationDate + "&inputTime=" + InputTime + "&postponedDateTime=" + PostponedDate + " " + PostponedTime + "&comment=" + comment + "&makePublic=" + makepublic + "&workLogDesc=" + description;
                var restClient = new RestClient<BaseModel>();
                var response = await restClient.Get(postUri);
                var data = response.Data;
                // A missing response body counts as failure, the same as an explicit unsuccessful
                // result.
                if (data != null && data.Success == true)
                {
                    DependencyService.Get<IMessage>().LongAlert(data.Message);
                    // Assigning a new MainPage replaces the whole navigation stack, so this page
                    // cannot be returned to with back.
                    Application.Current.MainPage = new MainPage()
                    {
                        Detail = (new NavigationPage(new HomePage())),
                    };
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.worklog.somefieldsareinvalid"));
            }
        }

        void Makepubliccheckbox_label_tap(object sender, EventArgs e)
        {
            // Lets a tap on the label beside the checkbox toggle it as well.
            postponedmakePublicCheckbox.Checked = !postponedmakePublicCheckbox.Checked;
        }

        void postponedcomment_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(postponedCommentEditor.Text))
            {
                postponedticketbtn.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
                postponedticketbtn.TextColor = Color.White;
            }
            else
            {
                postponedticketbtn.BackgroundColor = Color.White;
                postponedticketbtn.TextColor = (Color)Application.Current.Resources["ThemeColor"];
            }
        }

        void postponed_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    // A decimal comma becomes a decimal point, so "1,5" is sent as "1.5". Writing the
                    // result back into the same entry raises this handler again with that text.
                    var text = e.NewTextValue.Replace(",", ".");
                    // The converted value is discarded; the call only throws on text that is not a
                    // number, which sends control to the catch block.
                    Convert.ToDecimal(text);
                    postponedTimeInput.Text = text;
                    postponedworklogvalidationlabel.IsVisible = false;
                    IsValid = true;
                }
                else
                {
                    // An empty entry is treated as valid, so the form can be submitted without
                    // hours.
                    postponedworklogvalidationlabel.IsVisible = false;
                    IsValid = true;
                }
            }
            catch
            {
                // The error label stays shown and submission is blocked until a later edit
                // converts cleanly.
                postponedworklogvalidationlabel.IsVisible = true;
                IsValid = false;
            }
        }
    }
}
