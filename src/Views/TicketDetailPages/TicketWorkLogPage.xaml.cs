/*
 * Code-behind for a ticket's work-log page: it lets the user add, edit and delete hour entries and
 * passes each action to a TicketWorklogPageViewModel set as the binding context. Text handlers
 * check the typed hours, turning a comma into a point and parsing the result as a decimal. They
 * record the outcome in the shared IsValid flag, which the add and edit buttons read before they
 * run a view-model command. Swipe items carry a WorkLogs record and are gated by its
 * CanEditWorkLog flag, and tab buttons push sibling detail pages that receive the same
 * TicketDetailModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.Services;
using LanroTra.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views.TicketDetailPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketWorkLogPage : ContentPage
    {
        private int ticketid;
        public List<WorkLogs> workLogList { get; set; }
        RestClient<BaseModel> baseWorkLogresult = new RestClient<BaseModel>();
        /// <summary>
        /// Starts false and is written by both the add entry and the edit popup entry handlers, so
        /// whichever entry parsed last decides what both buttons see.
        /// </summary>
        bool IsValid;
        /// <summary>
        /// Kept so that the tab buttons can build the sibling pages for the same ticket.
        /// </summary>
        TicketDetailModel TicketDetailModel;
        public TicketWorkLogPage(TicketDetailModel TicketDetail)
        {
            InitializeComponent();
            TicketDetailModel = TicketDetail;
            TitleLabel.Text = Localization.Localization.GetString("admin.ticketapp.ticketdetailtittle") + " | " + TicketDetail.UniqueNumber;
            ticketid = TicketDetail.Id;
            // The view model loads and holds the work logs for this ticket id; every handler below
            // reads it back by casting BindingContext.
            BindingContext = new TicketWorklogPageViewModel(ticketid);
            // The add area is shown only when the ticket grants work-log management rights.
            worklogbtn.IsVisible = TicketDetail.ManageWorkLog;

            // The add button is enabled only when both the hours and description entries hold
            // text; the same block reappears in the two text handlers so the button follows each
            // keystroke.
            if (!string.IsNullOrEmpty(worklogTimeInput.Text) && !string.IsNullOrEmpty(worklogDescInput.Text))
            {
                AddWorklogBTN.IsEnabled = true;
                AddWorklogBTN.TextColor = Color.White;
                AddWorklogBTN.FontAttributes = FontAttributes.None; ;
                AddWorklogBTN.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            }
            else
            {
                AddWorklogBTN.IsEnabled = false;
                AddWorklogBTN.TextColor = (Color)Application.Current.Resources["ThemeColor"];
                AddWorklogBTN.FontAttributes = FontAttributes.Bold;
                AddWorklogBTN.BackgroundColor = Color.White;
            }
            // Pull-to-refresh is routed through pullToRefresh_Refreshing, which toggles the
            // spinner around the view model's RefreshCommand.
            TicketWorklogListView.RefreshCommand = new Command(() =>
            {
                pullToRefresh_Refreshing();
            });

            var height = parentbgheight.Height;
            workLogTicketListView.HeightRequest = height;
            // Runs at construction, so the culture is in place before any date in this page is
            // parsed or formatted.
            SetTelerikCulture("en-US");
        }

        protected override void OnAppearing()
        {
        }

        public void DeselectItem(object sender, EventArgs e)
        {
            var listView = sender as ListView;
            // Clearing the selection keeps a tapped row from staying highlighted and lets the same
            // row be selected again.
            listView.SelectedItem = null;
        }

        private void addWorkLog_Button_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as TicketWorklogPageViewModel;
            // The view model is checked here, not the entries, together with IsValid, so an hour
            // value that failed validation in the text handler does not reach AddWorkLog.
            if (IsValid && vm.WorklogTimeInput != null && !string.IsNullOrEmpty(vm.Description))
            {
                vm.AddWorkLog.Execute(null);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.required"));
            }
        }

        private void editWorklogPopup_Button_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as TicketWorklogPageViewModel;
            // An empty hours field and hours that failed parsing give the same alert as an empty
            // description.
            if (string.IsNullOrEmpty(vm.EditWorklogTimeInput) || !IsValid)
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.worklog.allfieldsrequired"));
            }
            else if (string.IsNullOrEmpty(vm.EditDescription))
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.worklog.allfieldsrequired"));
            }
            else
            {
                vm.EditWorkLog.Execute(null);
            }
        }

        private void editWorklogPopupopen_Button_Clicked(object sender, EventArgs e)
        {
            // The swipe item's binding context is the row's WorkLogs record, which is how the
            // handler knows which entry was swiped.
            var swipe = sender as SwipeItemView;
            var workLog = swipe.BindingContext as WorkLogs;
            // Without edit rights the popup is not opened and only a permission alert is shown.
            if (workLog.CanEditWorkLog)
            {
            var vm = BindingContext as TicketWorklogPageViewModel;
            // The id tells EditWorkLog which entry to update once the popup is confirmed.
            vm.EditWorkLogId = workLog.Id;
            if (!string.IsNullOrEmpty(workLog.WorklogDate))
            {
                // DateTime.Parse reads the stored date with the current culture, whose date format
                // SetTelerikCulture has replaced with the nl-NL one.
                worklogDatePopupInput.Date = DateTime.Parse(workLog.WorklogDate);
                worklogDatePopupInput.NullableDate = DateTime.Parse(workLog.WorklogDate);
                vm.EditWorklogDateInput = workLog.DisplayDate;
            }
            vm.EditWorklogTimeInput = workLog.InputTime;
            vm.EditDescription = workLog.Description;
            // The popup opens only after its fields are filled, so it never shows data from the
            // previously edited entry.
            vm.EditWorkLogsPopUpVisible = true;
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.donthavepermission"));
            }
        }

        private void editWorklog_Unfocused(object sender, FocusEventArgs e)
        {
            var vm = BindingContext as TicketWorklogPageViewModel;
            // The picked date is kept in day/month/year form, so the 5th of March 2024 is stored
            // as "05/03/2024".
            vm.EditWorklogDateInput = worklogDatePopupInput.Date.ToString("dd/MM/yyyy");
        }

        private void editWorkLogPopupClose_Button_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as TicketWorklogPageViewModel;
            // Hiding the popup leaves the Edit fields as they were; the next open overwrites them.
            vm.EditWorkLogsPopUpVisible = false;
        }

        private async void removeWorkLog_Button_Clicked(object sender, EventArgs e)
        {
            var swipe = sender as SwipeItemView;
            var WorkLog = swipe.BindingContext as WorkLogs;
            if (WorkLog.CanEditWorkLog)
            {
                // The user must confirm before anything is removed, and a "no" answer leaves the
                // list unchanged.
                bool answer = await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.confirmation.worklogtitle"),
                    Localization.Localization.GetString("admin.ticketapp.delete.confirmationworklog"),
                     Localization.Localization.GetString("admin.ticketapp.delete.yes"),
                    Localization.Localization.GetString("admin.ticketapp.delete.no"));
                if (answer)
                {
                    var vm = BindingContext as TicketWorklogPageViewModel;
                    // The record itself is passed as the command parameter, so the view model
                    // knows which entry to remove.
                    vm.RemoveCommand.Execute(WorkLog);
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.donthavepermission"));
            }
        }

        public static void SetTelerikCulture(string cultureCode = "en-US")
        {
            // The thread culture, and with it its number format, comes from cultureCode; only the
            // date format is swapped below.
            var newCulture = new System.Globalization.CultureInfo(cultureCode);
            System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = newCulture;

            // Replace the default calendar with a modified calendar
            // that starts the week with Monday
            var calendarCulture = new System.Globalization.CultureInfo("nl-NL", false);
            // Both culture objects get the same nl-NL DateTimeFormat, so date parsing and
            // formatting on this thread follow it.
            System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat = calendarCulture.DateTimeFormat;
            System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat = calendarCulture.DateTimeFormat;
        }

        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Validates the hours entry on each keystroke. A decimal comma becomes a decimal point, so
        /// "1,5" becomes "1.5". Writing that text back to the entry raises this handler again, but
        /// with no comma left that pass parses the same text and changes nothing. Convert.ToDecimal
        /// uses the current culture, which SetTelerikCulture has set to nl-NL date formats only,
        /// with number formats left from en-US.
        /// </summary>
        private void WorklogTimeInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    // Parsing happens before the text is written back, so text that throws, such
                    // as "1.2.3", stays in the entry as typed.
                    string text = e.NewTextValue.Replace(",", ".");
                    Convert.ToDecimal(text);
                    worklogTimeInput.Text = text;
                    worklogbottomline.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
                    worklogvalidationlabel.IsVisible = false;
                    // Empty text skips this block and leaves IsValid and the warning as they were
                    // after the last non-empty value.
                    IsValid = true;
                }
            }
            catch (Exception ex)
            {
                // A FormatException or OverflowException from Convert.ToDecimal lands here,
                // turning the underline red and showing the warning.
                worklogbottomline.BackgroundColor = Color.Red;
                worklogvalidationlabel.IsVisible = true;
                IsValid = false;
            }

            // Rechecked after validation, so the add button still follows whether both fields hold
            // text, even when the hours fail to parse.
            if (!string.IsNullOrEmpty(worklogTimeInput.Text) && !string.IsNullOrEmpty(worklogDescInput.Text))
            {
                AddWorklogBTN.IsEnabled = true;
                AddWorklogBTN.TextColor = Color.White;
                AddWorklogBTN.FontAttributes = FontAttributes.None; ;
                AddWorklogBTN.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            }
            else
            {
                AddWorklogBTN.IsEnabled = false;
                AddWorklogBTN.TextColor = (Color)Application.Current.Resources["ThemeColor"];
                AddWorklogBTN.FontAttributes = FontAttributes.Bold;
                AddWorklogBTN.BackgroundColor = Color.White;
            }
        }

        /// <summary>
        /// Validation for the edit popup works like the add entry but only toggles the popup label;
        /// it never changes the add button.
        /// </summary>
        private void worklogTimePopupInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    string text = e.NewTextValue.Replace(",", ".");
                    Convert.ToDecimal(text);
                    worklogTimePopupInput.Text = text;
                    worklogpopupvalidationlabel.IsVisible = false;
                    IsValid = true;
                }
            }
            catch (Exception ex)
            {
                worklogpopupvalidationlabel.IsVisible = true;
                IsValid = false;
            }
        }

        private void Collapse_Button_Clicked(object sender, EventArgs e)
        {
            var vm = BindingContext as TicketWorklogPageViewModel;
            // The two flags are always set to opposite values, so only one of the add area and the
            // collapse button is shown at a time.
            if (vm.addworklogStackLayOut)
            {
                vm.addworklogStackLayOut = false;
                vm.collapseButtonStackLayOut = true;
            }
            else
            {
                vm.addworklogStackLayOut = true;
                vm.collapseButtonStackLayOut = false;
            }
        }

        /// <summary>
        /// Recomputes the add button's state from both entries, with the same rule as the
        /// constructor.
        /// </summary>
        void credential_TextChange(System.Object sender, System.EventArgs e)
        {
            if (!string.IsNullOrEmpty(worklogTimeInput.Text) && !string.IsNullOrEmpty(worklogDescInput.Text))
            {
                AddWorklogBTN.IsEnabled = true;
                AddWorklogBTN.TextColor = Color.White;
                AddWorklogBTN.FontAttributes = FontAttributes.None; ;
                AddWorklogBTN.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            }
            else
            {
                AddWorklogBTN.IsEnabled = false;
                AddWorklogBTN.TextColor = (Color)Application.Current.Resources["ThemeColor"];
                AddWorklogBTN.FontAttributes = FontAttributes.Bold;
                AddWorklogBTN.BackgroundColor = Color.White;
            }
        }

        async Task pullToRefresh_Refreshing()
        {
            var vm = BindingContext as TicketWorklogPageViewModel;
            // The refresh spinner is set around the command call, and the command is not awaited.
            TicketWorklogListView.IsRefreshing = true;
            vm.RefreshCommand.Execute(null);
            TicketWorklogListView.IsRefreshing = false;
        }

        private async void infotabbutton_Clicked(object sender, EventArgs e)
        {
            // Each tab pushes a new page without animation and passes the same ticket model, so
            // the new tab shows the same ticket.
            await Navigation.PushAsync(new TicketDetailPage(TicketDetailModel), false);
        }

        private async void worklogtabbutton_Clicked(object sender, EventArgs e)
        {
        }

        private async void commenttabbutton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TicketCommentPage(TicketDetailModel), false);
        }

        private async void dependencytabbutton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TicketDependPage(TicketDetailModel), false);
        }

        private async void backbutton_Clicked(object sender, EventArgs e)
        {
            // Pops every page down to the root, which also removes the tab pages pushed on top of
            // each other.
            await Navigation.PopToRootAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the platform's default back handling, so the hardware back
            // button also returns to the root page.
            Navigation.PopToRootAsync();
            return true;
        } 
    }
}
