/*
 * Lets a user resolve one ticket. The constructor starts loading the ticket's existing work logs
 * into a list without waiting for them. The resolve button then sends the solution, an optional
 * new work-log entry and the comments as query parameters of one GET request. The request is sent
 * only when a solution is present and either hours are typed or at least one work log has loaded.
 * The hours handler keeps IsValid current, and both text handlers recolour the button to show
 * whether the inputs look complete.
 */
using System;
using LanroTra.Views;
using LanroTra.Services;
using LanroTra.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System.Collections.ObjectModel;
using LanroTra.Localization;
using LanroTra.Helpers;
using LanroTra.CustomStyles;
using FFImageLoading;
using Xamarin.Forms.PancakeView;
using TicketWorkLogRestClientModel = LanroTra.Services.RestClient<LanroTra.Models.TicketWorkLogModel>;

namespace LanroTra.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ResolveTicketPage : ContentPage
    {
        #region PAGE LOCAL VARIABLES
        int ticketId;
        /// <summary>
        /// Starts true so an untouched hours field does not block resolving; only the hours
        /// TextChanged handler changes it.
        /// </summary>
        private bool IsValid = true;
        #endregion

        #region PAGE PROPERTY
        /// <summary>
        /// Public backing field: writing it directly skips the change notification raised by the
        /// property setter.
        /// </summary>
        public ObservableCollection<WorkLogs> mTicketWorklogListCollection;
        public ObservableCollection<WorkLogs> TicketWorkListCollection
        {
            get { return mTicketWorklogListCollection; }
            set
            {
                mTicketWorklogListCollection = value;
                OnPropertyChanged(nameof(TicketWorkListCollection));
            }
        }
        #endregion

        #region CONSTTRUCTOR
        /// <summary>
        /// customOrderMapped shows or hides both the extra-comment title and its editor.
        /// </summary>
        public ResolveTicketPage(int id, bool customOrderMapped)
        {
            ticketId = id;
            InitializeComponent();
            this.extracommentaretitle.IsVisible = customOrderMapped;
            this.extracommentarea.IsVisible = customOrderMapped;
            // Not awaited, so the constructor returns before the logs arrive; until then
            // TicketWorkListCollection is null and every "?.Count > 0" check is false.
            getAllTicketWorkLogs(ticketId).ConfigureAwait(true);
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Tapping the label flips the checkbox, so the label acts as part of the checkbox's tap
        /// area.
        /// </summary>
        void Makepubliccheckbox_label_tap(System.Object sender, System.EventArgs e)
        {
            resolvemakePublicCheckbox.Checked = !resolvemakePublicCheckbox.Checked;
        }

        /// <summary>
        /// Checks run in a fixed order (valid hours, then solution, then hours or loaded logs), and
        /// each failed check shows its own localized alert.
        /// </summary>
        async void resolveticket_Button_Clicked(System.Object sender, System.EventArgs e)
        {
            if (IsValid)
            {
                if (!string.IsNullOrEmpty(resolveSolutionEditor.Text))
                {
                    var solution = resolveSolutionEditor.Text;
                    var extracomment = extraCommentEditor.Text;
                    var description = resolveDescInput.Text;
                    // Day-month-year with two-digit day and month; this is the form sent as
                    // workLogDate.
                    var workdate = resolveDateInput.Date.ToString("dd-MM-yyyy");
                    var workhours = resolveTimeInput.Text;
                    var publiccomment = resolvemakePublicCheckbox.Checked;
                    // Hours may stay empty when logs exist; for example, no hours and two loaded
                    // logs still resolve the ticket, sending an empty workLogHour.
                    if (!string.IsNullOrEmpty(workhours) || TicketWorkListCollection?.Count > 0)
                    {
                        // Null texts become empty strings before escaping; the date and the
                        // boolean go in unescaped, and the boolean is written as "True" or
                        // "False".
                        string TicketResolvedUrl = Application.Current.Properties["host"].ToString() + "iVision_api/Ticket/TicketResolved/?ticketId=" + ticketId + "&solution=" + Uri.EscapeDataString(solution) + "&workLogDate=" + workdate + "&workLogHour=" + Uri.EscapeDataString(workhours ?? string.Empty) + "&workLogDesc=" + Uri.EscapeDataString(description ?? string.Empty) + "&publicComment=" + publiccomment + "&extraComment=" + Uri.EscapeDataString(extracomment ?? string.Empty);
                        var request = new RestClient<BaseModel>();
                        ResultWrapper<BaseModel> result = await request.Get(TicketResolvedUrl);
                        var resolveAnswer = result.Data;

                        if (resolveAnswer != null)
                        {
                            DependencyService.Get<IMessage>().LongAlert(resolveAnswer.Message);
                            // Replaces the whole main page, so this page and its navigation stack
                            // are discarded after a successful resolve.
                            Xamarin.Forms.Application.Current.MainPage = new MainPage { Detail = new NavigationPage(new HomePage()) };
                        }
                        else
                        {
                            // A null Data is shown as a server error, and the user stays on the
                            // page with their input intact.
                            DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
                        }
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.worklog.required"));
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.solution.required.field"));
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.worklog.somefieldsareinvalid"));
            }
        }

        /// <summary>
        /// The response wraps a model whose own Data property holds the list of work logs.
        /// </summary>
        private async Task getAllTicketWorkLogs(int id)
        {
            var request = new TicketWorkLogRestClientModel();

            string TicketWorkLogListUrl = Application.Current.Properties["host"].ToString() + "iVision_api/Ticket/WorkLogGridList/?id=" + id;
            ResultWrapper<TicketWorkLogModel> result = await request.Get(TicketWorkLogListUrl);
            var workLogAnswer = result.Data;

            if (workLogAnswer != null)
            {
                // Setting the property raises PropertyChanged; ItemsSource is still assigned
                // directly so the list view shows the loaded logs.
                TicketWorkListCollection = new ObservableCollection<WorkLogs>(workLogAnswer.Data);
                resolveWorkLogListView.ItemsSource = TicketWorkListCollection;
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
            }
        }

        /// <summary>
        /// Validates the hours by attempting a decimal conversion: a thrown exception marks the
        /// field invalid and shows the validation label.
        /// </summary>
        private void ResolveTimeInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // An emptied field is valid again: the hours are optional when work logs exist.
                if (!string.IsNullOrEmpty(e.NewTextValue))
                {
                    // A decimal comma becomes a decimal point, so "1,5" is sent as "1.5". Writing
                    // the text back raises this handler again, which then finds no comma to
                    // replace.
                    var text = e.NewTextValue.Replace(",", ".");
                    // The converted value is discarded; only whether the conversion throws
                    // matters.
                    Convert.ToDecimal(text);
                    resolveTimeInput.Text = text;
                    resolveworklogvalidationlabel.IsVisible = false;
                    IsValid = true;
                }
                else
                {
                    resolveworklogvalidationlabel.IsVisible = false;
                    IsValid = true;
                }
            }
            catch
            {
                resolveworklogvalidationlabel.IsVisible = true;
                IsValid = false;
            }
            var timeText = this.resolveTimeInput.Text;
            var solutionText = this.resolveSolutionEditor.Text;
            // && binds tighter than ||, so the button looks ready when the solution and hours are
            // both filled, or whenever logs exist even with no solution. This only changes colour;
            // the click handler still checks every rule.
            if (!string.IsNullOrEmpty(solutionText) && !string.IsNullOrEmpty(timeText) || TicketWorkListCollection?.Count > 0)
            {
                resolveticketButton.BackgroundColor = (Color)App.Current.Resources["ThemeColor"];
                resolveticketButton.TextColor = Color.White;
            }
            else
            {
                resolveticketButton.BackgroundColor = Color.White;
                resolveticketButton.TextColor = (Color)App.Current.Resources["ThemeColor"];
            }
        }

        /// <summary>
        /// Uses the same colour rule as the hours handler, so typing in either field updates the
        /// button.
        /// </summary>
        private void resolveSolutionEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            var timeText = this.resolveTimeInput.Text;
            var solutionText = this.resolveSolutionEditor.Text;
            if (!string.IsNullOrEmpty(solutionText) && !string.IsNullOrEmpty(timeText) || TicketWorkListCollection?.Count > 0)
            {
                resolveticketButton.BackgroundColor = (Color)App.Current.Resources["ThemeColor"];
                resolveticketButton.TextColor = Color.White;
            }
            else
            {
                resolveticketButton.BackgroundColor = Color.White;
                resolveticketButton.TextColor = (Color)App.Current.Resources["ThemeColor"];
            }
        }

        #endregion
    }
}
