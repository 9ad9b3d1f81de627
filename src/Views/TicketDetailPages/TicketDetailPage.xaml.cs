/*
 * Shows one ticket's details and lets the user act on it. The constructor fills the labels from
 * the model it is given, puts localized placeholder text in place of empty values, binds a view
 * model built from the ticket id, and wires pull-to-refresh. A refresh reloads attachments through
 * that view model, fetches the ticket again over REST and rewrites the same labels. The status
 * buttons and tab icons push other pages, and the status actions are refused for primary
 * assignees. A tapped label opens an action sheet whose choices depend on the label's ClassId:
 * call, email, open a website or a map, or copy.
 */
namespace LanroTra.Views.TicketDetailPages {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using LanroTra.CustomStyles;
    using LanroTra.Helpers;
    using LanroTra.Localization;
    using LanroTra.Models;
    using LanroTra.Services;
    using LanroTra.ViewModels;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("C:\\Users\\Administrator\\Documents\\XamarinApp\\Melnotor Ticketing App\\MelnotorTicketA" +
        "pp\\LanroTra\\Views\\TicketDetailPages\\TicketDetailPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TicketDetailPage : Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Id used in every status navigation and in the refresh request; a refresh overwrites it
        /// with the id the server returns.
        /// </summary>
        private int ticketId;
        
        private int tapcount;
        
        /// <summary>
        /// Holds the model passed to the constructor. The refresh does not replace it, so the
        /// primary-assignee checks, CustomOrderMapped and the tab pages keep using the values from
        /// the first load.
        /// </summary>
        private LanroTra.Models.TicketDetailModel TicketDetailModel;
        
        private System.Collections.Generic.List<LanroTra.Models.Attachments> attachedFiles;
        
        private System.Collections.Generic.List<LanroTra.Models.Attachments> Attachments;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label TitleLabel;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Image infotabbutton;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.PancakeView.PancakeView worklogbtn;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Image worklogtabbutton;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Refractored.XamForms.PullToRefresh.PullToRefreshLayout TicketListDetailView;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.ScrollView TicketDetail;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label Company;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label Address;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label CompanyPhoneNumber;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label Contact;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label PhoneNumber;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label CellPhoneNumber;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label AssigneeName;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.ListView PrimaryAssigneesListView;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label Subject;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout stLayoutDescriptionInternal;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout stLayoutDescriptionExternal;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Grid TicketDetailStartDate;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label StartDate;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Grid TicketDetailEndDate;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Label EndDate;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Button addAttachmentTicketBUTTON;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Button resolveTicketBUTTON;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Button postponedBUTTON;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.Button waitingForCustomerBUTTON;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Xamarin.Forms.StackLayout iosdrawereffect;
        
        private string tappeditemname = "";

        /// <summary>
        /// InitializeComponent must run first because it creates every named element touched below.
        /// The ticketDetail argument and its PrimaryAssignees list must be non-null, since both are
        /// dereferenced here.
        /// </summary>
        public TicketDetailPage(LanroTra.Models.TicketDetailModel ticketDetail) {
            InitializeComponent();
            // The refresh casts BindingContext back to this type, so a binding context of any
            // other type would leave the refresh with a null view model.
            BindingContext = new TicketDetailpageViewModel(ticketDetail.Id);
            TitleLabel.Text = Localization.GetString("admin.ticketapp.ticketdetailtittle") + " | " + ticketDetail.UniqueNumber;
            TicketDetailModel = ticketDetail;
            attachedFiles = new List<LanroTra.Models.Attachments>();
            Attachments = new List<LanroTra.Models.Attachments>();
            // The work-log tab is shown only when the ticket allows work-log management.
            worklogbtn.IsVisible = ticketDetail.ManageWorkLog;
            // Exactly one of the two status buttons is visible. Scheduled tickets show postpone
            // plus both date rows; unscheduled tickets show waiting-for-customer and hide the
            // dates.
            if (ticketDetail.Scheduled) {
                postponedBUTTON.IsVisible = true;
                waitingForCustomerBUTTON.IsVisible = false;
                TicketDetailStartDate.IsVisible = true;
                TicketDetailEndDate.IsVisible = true;
            } else {
                postponedBUTTON.IsVisible = false;
                waitingForCustomerBUTTON.IsVisible = true;
                TicketDetailStartDate.IsVisible = false;
                TicketDetailEndDate.IsVisible = false;
            }
            // The grey look only signals the restriction; the click handlers check the same flag
            // and refuse the action.
            if (TicketDetailModel.PrimaryAssignee) {
                resolveTicketBUTTON.BackgroundColor = Color.LightGray;
                resolveTicketBUTTON.TextColor = Color.Black;
                postponedBUTTON.BackgroundColor = Color.LightGray;
                postponedBUTTON.TextColor = Color.Black;
                waitingForCustomerBUTTON.BackgroundColor = Color.LightGray;
                waitingForCustomerBUTTON.TextColor = Color.Black;
            }
            ticketId = ticketDetail.Id;
            // Each label falls back to a localized caption when its value is null or empty. For
            // example, an empty ContactPhone shows the text for the contactphone key instead of a
            // blank line.
            Company.Text = string.IsNullOrEmpty(ticketDetail.SearchCompanyName) ? Localization.GetString("admin.ticketapp.company") : ticketDetail.SearchCompanyName;
            Address.Text = string.IsNullOrEmpty(ticketDetail.AddressName) ? Localization.GetString("admin.ticketapp.address") : ticketDetail.AddressName;
            CompanyPhoneNumber.Text = string.IsNullOrEmpty(ticketDetail.CompanyPhoneNumber) ? Localization.GetString("admin.ticketapp.companyphone") : ticketDetail.CompanyPhoneNumber;
            Contact.Text = string.IsNullOrEmpty(ticketDetail.ContactName) ? Localization.GetString("admin.ticketapp.contact") : ticketDetail.ContactName;
            PhoneNumber.Text = string.IsNullOrEmpty(ticketDetail.ContactPhone) ? Localization.GetString("admin.ticketapp.contactphone") : ticketDetail.ContactPhone;
            CellPhoneNumber.Text = string.IsNullOrEmpty(ticketDetail.ContactCellPhone) ? Localization.GetString("admin.ticketapp.contactcellphone") : ticketDetail.ContactCellPhone;
            AssigneeName.Text = string.IsNullOrEmpty(ticketDetail.AssigneeName) ? Localization.GetString("admin.ticketapp.reportername") : ticketDetail.AssigneeName;
            Subject.Text = string.IsNullOrEmpty(ticketDetail.Subject) ? Localization.GetString("admin.ticketapp.subject") : ticketDetail.Subject;
            // With no primary assignees, the list shows a single item holding a localized "empty"
            // message rather than nothing.
            if (TicketDetailModel.PrimaryAssignees.Count > 0) {
                PrimaryAssigneesListView.ItemsSource = TicketDetailModel.PrimaryAssignees;
            } else {
                PrimaryAssigneesListView.ItemsSource = new List<SelectListItem>() {
                    new SelectListItem() { Text = Localization.GetString("admin.ticketapp.primaryassigneesempty") }
                };
            }

            // FindByName returns the same layout as the generated field. Clearing it first keeps
            // exactly one description label inside the layout.
            StackLayout internalLayout = this.FindByName<StackLayout>("stLayoutDescriptionInternal");
            internalLayout.Children.Clear();
            CustomHtmlLabel internalLabel = new CustomHtmlLabel() { MinimumHeightRequest = 40, Margin = new Thickness(0, 10, 0, 12) };
            // Unlike the fields above, a whitespace-only description also counts as missing.
            // Stored HTML entities are decoded before display, so "&amp;" becomes "&".
            string internalText = !string.IsNullOrWhiteSpace(ticketDetail.DescriptionInternal) ? WebUtility.HtmlDecode(ticketDetail.DescriptionInternal) : Localization.GetString("admin.ticketapp.description.internal");
            internalLabel.Text = internalText;
            internalLayout.Children.Add(internalLabel);

            StackLayout externalLayout = this.FindByName<StackLayout>("stLayoutDescriptionExternal");
            externalLayout.Children.Clear();
            CustomHtmlLabel externalLabel = new CustomHtmlLabel() { MinimumHeightRequest = 40, Margin = new Thickness(0, 10, 0, 12) };
            string externalText = !string.IsNullOrWhiteSpace(ticketDetail.DescriptionExternal) ? WebUtility.HtmlDecode(ticketDetail.DescriptionExternal) : Localization.GetString("admin.ticketapp.description.external");
            externalLabel.Text = externalText;
            externalLayout.Children.Add(externalLabel);

            // Date and time are joined with two spaces. A null part turns into an empty string
            // under C# concatenation, so a missing time leaves the date followed by the spaces.
            StartDate.Text = ticketDetail.StartDate + "  " + ticketDetail.StartTime;
            EndDate.Text = ticketDetail.EndDate + "  " + ticketDetail.EndTime;
            // The lambda starts the refresh without awaiting it. The method itself sets
            // IsRefreshing back to false on both its exits.
            TicketListDetailView.RefreshCommand = new Command(() => ExecuteRefreshCommand());
        }

        /// <summary>
        /// Reloads attachments through the bound view model first, then fetches the ticket. The
        /// request URL is the "host" application property followed directly by the API path and the
        /// id. That property must exist, or the indexer throws, and it must end where the path can
        /// be appended as is.
        /// </summary>
        private async Task ExecuteRefreshCommand() {
            TicketDetailpageViewModel viewModel = BindingContext as TicketDetailpageViewModel;
            await viewModel.GetAllAttachments(ticketId, false);
            RestClient<TicketDetailModel> restClient = new RestClient<TicketDetailModel>();
            ResultWrapper<TicketDetailModel> result = await restClient.Get(Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/EditTicket/?Id=" + ticketId.ToString());
            TicketDetailModel ticket = result.Data;
            // When no ticket comes back, the result's Description is shown as a short toast, the
            // spinner stops and every field keeps its previous text.
            if (ticket == null) {
                DependencyService.Get<IMessage>().ShortAlert(result.Description);
                TicketListDetailView.IsRefreshing = false;
                return;
            }
            if (ticket.Scheduled) {
                postponedBUTTON.IsVisible = true;
                waitingForCustomerBUTTON.IsVisible = false;
                TicketDetailStartDate.IsVisible = true;
                TicketDetailEndDate.IsVisible = true;
            } else {
                postponedBUTTON.IsVisible = false;
                waitingForCustomerBUTTON.IsVisible = true;
                TicketDetailStartDate.IsVisible = false;
                TicketDetailEndDate.IsVisible = false;
            }
            // Unlike the constructor, these assignments show values exactly as returned, so an
            // empty field becomes blank instead of a placeholder. The assignee list, work-log
            // visibility and button colours are not touched here.
            ticketId = ticket.Id;
            Company.Text = ticket.SearchCompanyName;
            Address.Text = ticket.AddressName;
            CompanyPhoneNumber.Text = ticket.CompanyPhoneNumber;
            Contact.Text = ticket.ContactName;
            PhoneNumber.Text = ticket.ContactPhone;
            CellPhoneNumber.Text = ticket.ContactCellPhone;
            AssigneeName.Text = ticket.AssigneeName;
            Subject.Text = ticket.Subject;

            // One recognizer serves both description labels; Clipboard_Tapped receives whichever
            // label was tapped as its sender. These labels get no ClassId, so taps on them reach
            // the copy-only branch.
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += Clipboard_Tapped;

            StackLayout internalLayout = this.FindByName<StackLayout>("stLayoutDescriptionInternal");
            internalLayout.Children.Clear();
            CustomHtmlLabel internalLabel = new CustomHtmlLabel() { MinimumHeightRequest = 40, Margin = new Thickness(0, 10, 0, 12) };
            string internalText = !string.IsNullOrWhiteSpace(ticket.DescriptionInternal) ? WebUtility.HtmlDecode(ticket.DescriptionInternal) : Localization.GetString("admin.ticketapp.description.internal");
            internalLabel.Text = internalText;
            internalLabel.GestureRecognizers.Add(tapGesture);
            internalLayout.Children.Add(internalLabel);

            StackLayout externalLayout = this.FindByName<StackLayout>("stLayoutDescriptionExternal");
            externalLayout.Children.Clear();
            CustomHtmlLabel externalLabel = new CustomHtmlLabel() { MinimumHeightRequest = 40, Margin = new Thickness(0, 10, 0, 12) };
            string externalText = !string.IsNullOrWhiteSpace(ticket.DescriptionExternal) ? WebUtility.HtmlDecode(ticket.DescriptionExternal) : Localization.GetString("admin.ticketapp.description.external");
            externalLabel.Text = externalText;
            externalLabel.GestureRecognizers.Add(tapGesture);
            externalLayout.Children.Add(externalLabel);

            StartDate.Text = ticket.StartDate + "  " + ticket.StartTime;
            EndDate.Text = ticket.EndDate + "  " + ticket.EndTime;
            // Ends the pull-to-refresh spinner once every field above has been updated (a failed
            // fetch ends it above).
            TicketListDetailView.IsRefreshing = false;
        }

        /// <summary>
        /// Primary assignees get a "not allowed" toast. Everyone else goes to the resolve page,
        /// which receives the id and the CustomOrderMapped flag from the constructor's model.
        /// </summary>
        private async void resolveTicket_Button_Clicked(object sender, EventArgs e) {
            if (TicketDetailModel.PrimaryAssignee) {
                DependencyService.Get<IMessage>().ShortAlert(Localization.GetString("admin.ticketapp.not.allowed"));
            } else {
                await Navigation.PushAsync(new ResolveTicketPage(ticketId, TicketDetailModel.CustomOrderMapped));
            }
        }

        /// <summary>
        /// Same gate as resolve; the postpone page receives only the ticket id.
        /// </summary>
        private async void postponedTicket_Button_Clicked(object sender, EventArgs e) {
            if (TicketDetailModel.PrimaryAssignee) {
                DependencyService.Get<IMessage>().ShortAlert(Localization.GetString("admin.ticketapp.not.allowed"));
            } else {
                await Navigation.PushAsync(new PostponedTicketPage(ticketId));
            }
        }

        /// <summary>
        /// Same gate as resolve; the waiting-for-customer page receives only the ticket id.
        /// </summary>
        private async void WaitingForCustomer_Button_Clicked(object sender, EventArgs e) {
            if (TicketDetailModel.PrimaryAssignee) {
                DependencyService.Get<IMessage>().ShortAlert(Localization.GetString("admin.ticketapp.not.allowed"));
            } else {
                await Navigation.PushAsync(new WaitForCustomerTicketPage(ticketId));
            }
        }

        /// <summary>
        /// The sender must be a Label, or the cast throws. Empty text does nothing.
        /// DisplayActionSheet returns the text of the chosen button, so each branch compares it
        /// with the same localized strings. Cancel, or dismissing the sheet, matches none of them
        /// and nothing happens.
        /// </summary>
        private async void Clipboard_Tapped(object sender, EventArgs e) {
            Label label = (Label)sender;
            IClipboardService _Clipboard = DependencyService.Get<IClipboardService>();
            IMessage _toast = DependencyService.Get<IMessage>();
            if (!string.IsNullOrEmpty(label.Text)) {
                if (label.ClassId == "phone") {
                    string action = await DisplayActionSheet(label.Text, Localization.GetString("admin.ticketapp.cancel"), null, Localization.GetString("admin.ticketapp.call"), Localization.GetString("admin.ticketapp.copy"));
                    if (action == Localization.GetString("admin.ticketapp.call")) {
                        // The label text becomes the number in a tel: URI, which hands it to the
                        // device's dialer.
                        Device.OpenUri(new Uri("tel:" + label.Text));
                    } else if (action == Localization.GetString("admin.ticketapp.copy")) {
                        _Clipboard.CopyToClipboard(label.Text);
                        _toast.ShortAlert(Localization.GetString("admin.ticketapp.textcopytoclipboard"));
                    }
                } else if (label.ClassId == "email") {
                    string action = await DisplayActionSheet(label.Text, Localization.GetString("admin.ticketapp.cancel"), null, Localization.GetString("admin.ticketapp.email"), Localization.GetString("admin.ticketapp.copy"));
                    if (action == Localization.GetString("admin.ticketapp.email")) {
                        // Several addresses separated by semicolons become separate recipients, so
                        // two addresses joined by ';' give a two-entry To list.
                        List<string> recipients = label.Text.Split(';').ToList();
                        EmailMessage message = new EmailMessage() { To = recipients };
                        await Email.ComposeAsync(message);
                    } else if (action == Localization.GetString("admin.ticketapp.copy")) {
                        _Clipboard.CopyToClipboard(label.Text);
                        _toast.ShortAlert(Localization.GetString("admin.ticketapp.textcopytoclipboard"));
                    }
                } else if (label.ClassId == "website") {
                    string action = await DisplayActionSheet(label.Text, Localization.GetString("admin.ticketapp.cancel"), null, Localization.GetString("admin.ticketapp.website"), Localization.GetString("admin.ticketapp.copy"));
                    if (action == Localization.GetString("admin.ticketapp.website")) {
                        if (label.Text.Contains("http")) {
                            Device.OpenUri(new Uri(label.Text));
                        } else {
                            Device.OpenUri(new Uri("http://" + label.Text));
                        }
                    } else if (action == Localization.GetString("admin.ticketapp.copy")) {
                        _Clipboard.CopyToClipboard(label.Text);
                        _toast.ShortAlert(Localization.GetString("admin.ticketapp.textcopytoclipboard"));
                    }
                } else if (label.ClassId == "address") {
                    // Android offers one choice (a geo URI) and iOS offers two (Apple Maps or a
                    // geo URI); on any other platform the tap does nothing. These sheets open on
                    // the application's main page rather than on this page.
                    if (Device.RuntimePlatform == "Android") {
                        string action = await Application.Current.MainPage.DisplayActionSheet(Localization.GetString("admin.ticketapp.deliveryaddress"), Localization.GetString("admin.ticketapp.cancel"), null, Localization.GetString("admin.ticketapp.opengooglemap"));
                        if (action == Localization.GetString("admin.ticketapp.opengooglemap")) {
                            // Escaping keeps the whole address one query value; a text with
                            // spaces, for instance, gets %20 in their place.
                            await Launcher.OpenAsync("geo:0,0?q=" + Uri.EscapeDataString(label.Text));
                        }
                    } else if (Device.RuntimePlatform == "iOS") {
                        string action = await Application.Current.MainPage.DisplayActionSheet(Localization.GetString("admin.ticketapp.deliveryaddress"), Localization.GetString("admin.ticketapp.cancel"), null, Localization.GetString("admin.ticketapp.openmap"), Localization.GetString("admin.ticketapp.opengooglemap"));
                        if (action == Localization.GetString("admin.ticketapp.openmap")) {
                            await Launcher.OpenAsync("http://maps.apple.com/?q=" + Uri.EscapeDataString(label.Text));
                        } else if (action == Localization.GetString("admin.ticketapp.opengooglemap")) {
                            await Launcher.OpenAsync("geo:0,0?q=" + Uri.EscapeDataString(label.Text));
                        }
                    }
                } else {
                    // The fallback for any other ClassId, including none, offers only copying.
                    // Only this branch checks the clipboard service for null, and the toast shows
                    // even when that check skips the copy.
                    string action = await DisplayActionSheet(label.Text, Localization.GetString("admin.ticketapp.cancel"), null, Localization.GetString("admin.ticketapp.copy"));
                    if (action == Localization.GetString("admin.ticketapp.copy")) {
                        IClipboardService clipboardService = DependencyService.Get<IClipboardService>();
                        if (clipboardService != null) {
                            clipboardService.CopyToClipboard(label.Text);
                        }
                        _toast.ShortAlert(Localization.GetString("admin.ticketapp.textcopytoclipboard"));
                    }
                }
            }
        }

        private void infotabbutton_Clicked(object sender, EventArgs e) {
        }

        /// <summary>
        /// Opens without animation and passes the constructor's model, not data from a later
        /// refresh; the comment and dependency tabs below work the same way.
        /// </summary>
        private async void worklogtabbutton_Clicked(object sender, EventArgs e) {
            await Navigation.PushAsync(new TicketWorkLogPage(TicketDetailModel), false);
        }

        private async void commenttabbutton_Clicked(object sender, EventArgs e) {
            await Navigation.PushAsync(new TicketCommentPage(TicketDetailModel), false);
        }

        private async void dependencytabbutton_Clicked(object sender, EventArgs e) {
            await Navigation.PushAsync(new TicketDependPage(TicketDetailModel), false);
        }

        /// <summary>
        /// Pops back to the first page of the navigation stack, skipping any pages in between.
        /// </summary>
        private async void backbutton_Clicked(object sender, EventArgs e) {
            await Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the default single-page pop
        /// does not also run; navigation goes to the root instead.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            Navigation.PopToRootAsync();
            return true;
        }
    }
}
