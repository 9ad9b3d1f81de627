/*
 * Shows the comments tab of a ticket's detail screen and hands comment add, edit and remove,
 * watcher add and remove, and refresh to a TicketCommentpageViewModel built from the ticket id,
 * which becomes the page's BindingContext. Most handlers cast BindingContext back to that view
 * model, check input or ask for confirmation, then execute a command whose parameter is the swiped
 * row's item or the chosen watcher. The watcher search box debounces typing through the shared
 * throttleCts field and calls a REST autocomplete endpoint under
 * Application.Current.Properties["host"]. It shows the results in a list that moves the watcher
 * section. Tab buttons push sibling detail pages for the same TicketDetailModel, and both back
 * paths pop to the navigation root.
 */
using LanroTra.CustomStyles;
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.Services;
using LanroTra.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views.TicketDetailPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketCommentPage : ContentPage
    {
        /// <summary>
        /// Copied from TicketDetail.Id in the constructor and used only to build the view model.
        /// </summary>
        int ticketId;
        public System.Collections.ObjectModel.ObservableCollection<TicketComment> ticketCommentList { get; set; }
        /// <summary>
        /// Latest watcher autocomplete results; replaced on each successful search and used as
        /// ctwatcherListView's ItemsSource.
        /// </summary>
        public List<LanroTra.Models.Obj> watcherEmployees { get; set; }
        /// <summary>
        /// Holds the source whose token the pending debounce delay waits on; each qualifying
        /// keystroke swaps in a new source and cancels the old one, so only the delay started by
        /// the latest keystroke can run to completion.
        /// </summary>
        private CancellationTokenSource throttleCts = new CancellationTokenSource();
        public string Html { get; set; }
        Xamarin.Forms.WebView _displayWebViewComment;
        /// <summary>
        /// Kept so the tab buttons can open sibling pages for the same ticket.
        /// </summary>
        TicketDetailModel TicketDetailModel;
        public TicketCommentPage(TicketDetailModel TicketDetail)
        {
            // InitializeComponent must run first, because every following line touches named
            // elements created from the XAML.
            InitializeComponent();
            TicketDetailModel = TicketDetail;
            TitleLabel.Text = Localization.Localization.GetString("admin.ticketapp.ticketdetailtittle")+" | "+TicketDetail.UniqueNumber;
            ticketId = TicketDetail.Id;

            // Every handler below casts BindingContext back with `as`; if it were replaced by
            // another type, thisbind would be null and those handlers would throw.
            BindingContext = new TicketCommentpageViewModel(ticketId);
            // The work-log tab is shown only when the ticket allows ManageWorkLog.
            worklogbtn.IsVisible = TicketDetail.ManageWorkLog;

            // Sets the add button's starting state by the same rule as credential_TextChange:
            // enabled, with white text on the ThemeColor resource, when the editor has text;
            // otherwise disabled, with ThemeColor text on white. The casts require an application
            // resource named ThemeColor that holds a Color.
            if (!string.IsNullOrEmpty(commentsEditor.Text))
            {
                AddCommentBTN.IsEnabled = true;
                AddCommentBTN.TextColor = Xamarin.Forms.Color.White;
                AddCommentBTN.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ThemeColor"];
            }
            else
            {
                AddCommentBTN.IsEnabled = false;
                AddCommentBTN.TextColor = (Xamarin.Forms.Color)Application.Current.Resources["ThemeColor"];
                AddCommentBTN.BackgroundColor = Xamarin.Forms.Color.White;
            }
            // Pull-to-refresh on the comment list goes through pullToRefresh_Refreshing rather
            // than straight to the view model.
            TicketCommentListView.RefreshCommand = new Command(async () => { await pullToRefresh_Refreshing(); });

            // Reads commentparentbgheight's Height at construction time; the value is not updated
            // by later layout passes.
            commentTicketListView.HeightRequest = commentparentbgheight.Height;
        }

        protected override void OnAppearing()
        {
        }

        /// <summary>
        /// Checks the view model's Comment, not the editor text. An empty comment gets a localized
        /// short alert from the IMessage dependency service instead of running AddCommand.
        /// </summary>
        void addComments_Button_Clicked(object sender, EventArgs e)
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);

            if (!string.IsNullOrEmpty(thisbind.Comment))
            {
                thisbind.AddCommand.Execute(null);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.required"));
            }
        }

        void editCommentPopupopen_Button_Clicked(object sender, EventArgs e)
        {
            // The SwipeItemView's BindingContext is the TicketComment of the swiped row, which
            // becomes the EditCommentCommand parameter.
            SwipeItemView s = sender as SwipeItemView;
            TicketComment _ticketComment = s.BindingContext as TicketComment;
            TicketCommentpageViewModel thisbind = this.BindingContext as TicketCommentpageViewModel;
            thisbind.EditCommentCommand.Execute(_ticketComment);

        }

        void addcomment_focused(object sender, EventArgs e)
        {
        }
        void addcomment_unfocused(object sender, EventArgs e)
        {
        }
        void Makepubliccheckbox_label_tap(object sender, EventArgs e)
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);

            // Flips MakePublic so that tapping the label acts like tapping the checkbox.
            thisbind.MakePublic = thisbind.MakePublic == true ? false : true;
        }

        void EditMakepubliccheckbox_label_tap(object sender, EventArgs e)
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);

            // Same label-tap toggle as above, but for the edit popup's EditMakePublic flag.
            thisbind.EditMakePublic = thisbind.EditMakePublic == true ? false : true;
        }

        void editCommentPopupClose_Button_Clicked(object sender, EventArgs e)
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);
            // Closing only hides the popup; EditCommand is not executed, so nothing is saved by
            // this path.
            thisbind.EditCommentPopUpVisible = false;
        }


        void editcommentpopup_Button_Clicked(object sender, EventArgs e)
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);

            // The edited text is saved only when EditComment is non-empty; otherwise the same
            // "comment required" alert is shown.
            if (!string.IsNullOrEmpty(thisbind.EditComment))
            {
                thisbind.EditCommand.Execute(null);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.required"));
            }
        }
        async void removeComments_Button_Clicked(object sender, EventArgs e)
        {
            // Waits for a localized yes/no confirmation. Only a Yes (true) reads the swiped row's
            // TicketComment and executes RemoveCommand.
            var remove = await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.confirmation.commettitle"), Localization.Localization.GetString("admin.ticketapp.delete.confirmationcomment"), Localization.Localization.GetString("admin.ticketapp.delete.yes"), Localization.Localization.GetString("admin.ticketapp.delete.no"));
            if (remove)
            {
                var itemButton = sender as SwipeItemView;
                TicketComment _ticketComment = itemButton.BindingContext as TicketComment;
                TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);
                thisbind.RemoveCommand.Execute(_ticketComment);
            }
        }
        void Collapse_Button_Clicked(object sender, EventArgs e)
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);
            // Toggles the add-comment section against its collapse button. Expanding it also
            // collapses the watcher section, so this button never leaves both expanded. Example:
            // when add is hidden, a click shows add, hides watcher and shows the watcher's
            // collapse button.
            if (thisbind.addCommentStackLayOut)
            {

                thisbind.addCommentStackLayOut = false;
                thisbind.collapseButtonStackLayOut = true;
            }
            else
            {
                thisbind.addCommentStackLayOut = true;
                thisbind.collapseButtonStackLayOut = false;
                thisbind.watcherCommentStackLayOut = false;
                thisbind.collapseWatcherButtonStackLayOut = true;

            }
        }
        void Collapse_WatcherButton_Clicked(object sender, EventArgs e)
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);
            // Toggles only the watcher section and its collapse button; unlike
            // Collapse_Button_Clicked, it leaves the add-comment section as it is.
            if (thisbind.watcherCommentStackLayOut)
            {
                thisbind.watcherCommentStackLayOut = false;
                thisbind.collapseWatcherButtonStackLayOut = true;
            }
            else
            {
                thisbind.watcherCommentStackLayOut = true;
                thisbind.collapseWatcherButtonStackLayOut = false;
            }
        }
        void credential_TextChange(object sender, EventArgs e)
        {
            // Runs on every editor text change and keeps the add button's enabled state and
            // colours in step with the constructor's rule.
            if (!string.IsNullOrEmpty(commentsEditor.Text))
            {
                AddCommentBTN.IsEnabled = true;
                AddCommentBTN.TextColor = Xamarin.Forms.Color.White;
                AddCommentBTN.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["ThemeColor"];
            }
            else
            {
                AddCommentBTN.IsEnabled = false;
                AddCommentBTN.TextColor = (Xamarin.Forms.Color)Application.Current.Resources["ThemeColor"];
                AddCommentBTN.BackgroundColor = Xamarin.Forms.Color.White;
            }
        }

        async Task pullToRefresh_Refreshing()
        {
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);
            // The method has no await, so RefreshCommand.Execute runs synchronously and
            // IsRefreshing is cleared as soon as Execute returns.
            this.TicketCommentListView.IsRefreshing = true;
            thisbind.RefreshCommand.Execute(null);
            this.TicketCommentListView.IsRefreshing = false;

        }

        async void removeWatcher_Button_Clicked(object sender, EventArgs e)
        {
            // After a Yes, the swipe item's ClassId string, not its BindingContext, is passed to
            // RemoveWatcherCommand.
            var remove = await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.confirmation.commettitle"), Localization.Localization.GetString("admin.ticketapp.delete.confirmationwatcher"), Localization.Localization.GetString("admin.ticketapp.delete.yes"), Localization.Localization.GetString("admin.ticketapp.delete.no"));
            if (remove)
            {
                var itemButton = (SwipeItemView)sender;
                TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);
                thisbind.RemoveWatcherCommand.Execute(itemButton.ClassId);
            }
        }


        private void txtwatcherEmployee_TextChanged(object sender, TextChangedEventArgs e)
        {
            string txtkeyword;
            try
            {
                // A search is scheduled only from 3 characters on. Example: "ab" hides the result
                // list and resets the margin; "abc" starts the 1500 ms debounce. A null Text
                // throws here and is swallowed by the empty catch.
                if (this.txtwatcherEmployee.Text.Length >= 3)
                {
                    txtkeyword = txtwatcherEmployee.Text;
                    // Swaps in a fresh source atomically and cancels the previous one, dropping
                    // any delay still waiting for an earlier keystroke.
                    CancellationTokenSource cts = Interlocked.Exchange(ref throttleCts, new CancellationTokenSource());
                    cts.Cancel();
                    // Debounce: the search runs only after 1500 ms with no further qualifying
                    // keystroke. OnlyOnRanToCompletion drops cancelled delays, and the captured
                    // synchronization context brings GetWatcherModels back to the UI thread so it
                    // may touch views.
                    Task.Delay(TimeSpan.FromMilliseconds(1500), throttleCts.Token)
                    .ContinueWith(delegate { GetWatcherModels(txtkeyword);}, 
                        CancellationToken.None, 
                        TaskContinuationOptions.OnlyOnRanToCompletion, 
                        TaskScheduler.FromCurrentSynchronizationContext());
               }
               else
               {
                    // Short text closes an open result list and puts WatcherSection back to zero
                    // margin.
                    if (this.ctwatcherListView.IsVisible)
                    {
                        this.ctwatcherListView.IsVisible = false;
                        WatcherSection.Margin = new Thickness(0);
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Queries the same autocomplete endpoint as GetWatcherModels. It maps every item straight
        /// into watcherEmployees with int.Parse on each Value, so each Value must be numeric. When
        /// the list was hidden, it shows it and pulls WatcherSection up with a top margin of -150.
        /// </summary>
        public async void LoadSearchData(string keyword)
        {
            RestClient<WatcherListModel> searchWatchersResult = new RestClient<WatcherListModel>();
            // Application.Current.Properties must hold a "host" entry, or the indexer throws
            // before any request is made.
            var response = await searchWatchersResult.Get(Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/AutoCompleteEmployeeWatcher/?searchEmployeeName=" + keyword);
            watcherEmployees = response.Data.Item.Select(x => new Obj { label = x.Label, value = int.Parse(x.Value) }).ToList();
            this.ctwatcherListView.ItemsSource = watcherEmployees;
            if (this.ctwatcherListView.IsVisible != true)
            {
                this.ctwatcherListView.IsVisible = true;
                WatcherSection.Margin = new Thickness(0, -150, 0, 0);
            }
            
        }

        /// <summary>
        /// Runs on the UI thread through the debounce continuation. A null response does nothing. A
        /// null Data shows the localized server-error alert. An empty Item list shows the server's
        /// Message. Any exception, including a non-numeric Value in int.Parse, is swallowed and
        /// leaves the previous list state on screen.
        /// </summary>
        private async void GetWatcherModels(string keyword)
        {
            try
            {
                RestClient<WatcherListModel> restClient = new RestClient<WatcherListModel>();
                string uri = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/" + "AutoCompleteEmployeeWatcher/?searchEmployeeName=" + keyword;
                var response = await restClient.Get(uri);

                if (response != null)
                {
                    WatcherListModel results = response.Data;

                    if (results != null)
                    {
                        if (results.Item.Count > 0)
                        {
                            // Builds a new list instead of clearing the old one, so the old list
                            // stays intact if parsing throws partway through.
                            watcherEmployees = new System.Collections.Generic.List<Obj>();

                            foreach (SelectListItem single in results.Item)
                            {
                                Obj item = new Obj() { label = single.Label, value = int.Parse(single.Value) };
                                watcherEmployees.Add(item);
                            }

                            int noOfItems = watcherEmployees.Count;

                            // Each result row gets 30 units. Example: 4 results give a
                            // HeightRequest of 120, and WatcherSection's top margin of 120 pushes
                            // it below the list.
                            ctwatcherListView.HeightRequest = noOfItems * 30;

                            ctwatcherListView.ItemsSource = watcherEmployees;
                            ctwatcherListView.IsVisible = true;
                            WatcherSection.Margin = new Thickness(0, ctwatcherListView.HeightRequest, 0, 0);
                        }
                        else
                        {
                            // No results: the list is emptied and hidden, and the server's own
                            // Message is shown.
                            ctwatcherListView.ItemsSource = "";
                            ctwatcherListView.IsVisible = false;
                            DependencyService.Get<IMessage>().ShortAlert(results.Message);
                        }
                    }
                    else
                    {
                        ctwatcherListView.ItemsSource = "";
                        ctwatcherListView.IsVisible = false;
                        DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
                    }
                }
            }
            catch(Exception)
            {
            }
        }

        void CtwatcherListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Expects the selected item to be an Obj taken from watcherEmployees.
            Obj item = (Obj)e.SelectedItem;
            // Unsubscribing before setting Text keeps the programmatic changes below from starting
            // a new search. Removal with a new delegate works because delegates compare equal by
            // target and method.
            txtwatcherEmployee.TextChanged -= new EventHandler<TextChangedEventArgs>(txtwatcherEmployee_TextChanged);
            txtwatcherEmployee.Text = item.label;
            // Passes the employee's label, with its int value turned back into the string
            // SelectListItem carries, to AddWatcherCommand.
            SelectListItem watcher = new SelectListItem { Text = item.label, Value = item.value.ToString() };
            TicketCommentpageViewModel thisbind = (this.BindingContext as TicketCommentpageViewModel);
            thisbind.AddWatcherCommand.Execute(watcher);
            ctwatcherListView.IsVisible = false;
            txtwatcherEmployee.Text = string.Empty;
            // Resubscribes only after the box is cleared, so typing after a selection searches
            // again.
            txtwatcherEmployee.TextChanged += txtwatcherEmployee_TextChanged;
            WatcherSection.Margin = new Thickness(0);
        }

        /// <summary>
        /// Sizes the edit popup to 75% of the grid's width and 60% of its height. Example: a
        /// 400×800 grid gives 400-100=300 wide and 800-320=480 high.
        /// </summary>
        void SetEditorSizeOnLoad()
        {
           
            double pageWidth = tcMainGrid.Width;
            double pageHeight = tcMainGrid.Height;

            double width = (pageWidth * 25) / 100;
            double height = (pageHeight * 40) / 100;

            commentsEditorPopup.WidthRequest = pageWidth - width;
            commentsEditorPopup.HeightRequest = pageHeight - height;
        }
        /// <summary>
        /// Resizes the edit popup by orientation. Vertical uses the same 75%/60% sizes as
        /// SetEditorSizeOnLoad. Horizontal with a grid under 350 high leaves only 30% of the
        /// height. Example: 700×300 gives 700-175=525 wide and 300-210=90 high. Any other
        /// orientation value throws ArgumentOutOfRangeException.
        /// </summary>
        private void DeviceRotated(object s, PageOrientationEventArgs e)
        {
            double pageWidth = tcMainGrid.Width;
            double pageHeight = tcMainGrid.Height;
            double width = (pageWidth * 25) / 100;
            double height = (pageHeight * 40) / 100;
            switch (e.Orientation)
            {
                case PageOrientation.Horizontal:
                    if (pageHeight < 350)
                    {
                        height = (pageHeight * 70) / 100;
                    }

                    commentsEditorPopup.WidthRequest = pageWidth - width;
                    commentsEditorPopup.HeightRequest = pageHeight - height;
                    break;
                case PageOrientation.Vertical:
                    commentsEditorPopup.WidthRequest = pageWidth - width;
                    commentsEditorPopup.HeightRequest = pageHeight - height;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        async void infotabbutton_Clicked(object sender, EventArgs e)
        {
            // Each tab button pushes the matching sibling page for the same TicketDetailModel,
            // with animation turned off.
            await Navigation.PushAsync(new LanroTra.Views.TicketDetailPages.TicketDetailPage(this.TicketDetailModel), false);
        }
        async void worklogtabbutton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LanroTra.Views.TicketDetailPages.TicketWorkLogPage(this.TicketDetailModel), false);
        }
        /// <summary>
        /// The comments tab has no action, since this page is the comments tab.
        /// </summary>
        async void commenttabbutton_Clicked(object sender, EventArgs e)
        {   
        }
        async void dependencytabbutton_Clicked(object sender, EventArgs e)
        {   
            await Navigation.PushAsync(new LanroTra.Views.TicketDetailPages.TicketDependPage(this.TicketDetailModel), false);
        }
        async void backbutton_Clicked(object sender, EventArgs e)
        {
            // The on-screen back button returns to the navigation root, not to the previous page.
            await Navigation.PopToRootAsync();
        }
        protected override bool OnBackButtonPressed()
        {
            // Starts PopToRootAsync without awaiting it and returns true, so the default
            // single-page pop is suppressed and hardware back also goes to the root.
            Navigation.PopToRootAsync();
            return true;
        }
    }
}
