/*
 * Shows a page of ticket cards loaded from a REST endpoint, in two modes: a scheduled list
 * filtered by a start and stop date, and an unscheduled "ToBeScheduled" list. The constructors,
 * the two tab buttons, the date filter, pull-to-refresh and a load-more button all build a query
 * URL from the shared fields TicketType, PageSize, DateStartString and DateStopString, then pass
 * it to LoadNewTicket. LoadNewTicket fetches a TicketModelGroup and builds the whole list in code
 * as framed groups of tappable cards, then replaces the content of Ticketlist with it. Tapping a
 * card fetches that ticket's detail and pushes TicketDetailPage. The busy overlay and the refresh
 * spinner are cleared only when LoadNewTicket finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using LanroTra.ListViewsModels;
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.Services;
using LanroTra.Views.TicketDetailPages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;


namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Created fresh on each info button tap and used only by infobtn_Clicked.
        /// </summary>
        CustomerServices customerServices;
        public List<HomePageTicketList> ticketList { get; set; }
        public List<TicketModel> newticketList { get; set; }
        /// <summary>
        /// Selects the list mode for refresh and load-more. An empty or null value means the
        /// scheduled, date-filtered list. Any other value means the ToBeScheduled list.
        /// </summary>
        string TicketType = string.Empty;
        /// <summary>
        /// Sent as the DateStartString query value. It stays null until the start picker reports a
        /// date, and string.Format writes a null as an empty string, so the query then reads
        /// "DateStartString=&amp;".
        /// </summary>
        string DateStartString;
        string DateStopString;
        /// <summary>
        /// Row count requested from the server. Only a load-more tap changes it, raising it by one,
        /// for example from 20 to 21. Switching tabs never resets it, so a raised value carries
        /// over to the other list.
        /// </summary>
        int PageSize = 20;

        /// <summary>
        /// Opens with the tickets tab selected and loads the scheduled list, using an empty start
        /// date and a stop date one week after the current date and time.
        /// </summary>
        public HomePage()
        {
            // Hides the navigation bar, so the header and buttons defined in the XAML stand in for
            // it.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
           
            TicketType = string.Empty;
            // Clearing the nullable start picker matches DateStartString being null, so the first
            // query has no lower date bound.
            DateStart.NullableDate = null;
            DateStop.Date = DateTime.Now.AddDays(7);
            DateStartString = null;
            // In a .NET custom format, the "/" is replaced by the current culture's date
            // separator, so the exact text sent depends on the device culture.
            DateStopString = DateStop.Date.ToString("dd/MM/yyyy");
            datefilterbox.IsVisible = true;

            ticketsbtn.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            ticketsbtn.Source = "ticketsbtnicon_white";
            emergencyservice.BackgroundColor = Color.White;
            emergencyservice.Source = "emergencyservicebtnicon";
            // LoadNewTicket is async void, so the constructor returns before the request
            // completes. The list appears later, when the call replaces Ticketlist.Content.
            LoadNewTicket(string.Format("ixtevio_api/Ticket/TicketList/?Scheduled=True&PageSize={0}&DateStartString={1}&DateStopString={2}", PageSize,DateStartString,DateStopString));
            ToolbarItems.Add(new ToolbarItem("Add Ticket", "plus_icon.png", async () => await Navigation.PushAsync(new AddTicketPage()), ToolbarItemOrder.Primary, priority: 0));

            // The Task returned by ExecuteRefreshCommand is discarded. The spinner is stopped by
            // LoadNewTicket, which sets IsRefreshing to false, not by this command.
            TicketHomePageView.RefreshCommand = new Command(() => ExecuteRefreshCommand());
        }

        /// <summary>
        /// Always highlights the emergency tab and shows the busy overlay. A non-null loadTicket
        /// becomes TicketType and loads the ToBeScheduled list without the date filter. A null
        /// loadTicket loads the scheduled list.
        /// </summary>
        public HomePage(string loadTicket)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            DateStart.NullableDate = null;
            DateStop.Date = DateTime.Now.AddDays(7);
            DateStartString = null;
            DateStopString = DateStop.Date.ToString("dd/MM/yyyy");

            // Unlike the default constructor, this one shows the overlay before loading.
            // LoadNewTicket hides it again when it finishes.
            IsBusy.IsVisible = true;
            ticketsbtn.BackgroundColor = Color.White;
            ticketsbtn.Source = "ticketsbtnicon";
            emergencyservice.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            emergencyservice.Source = "emergencyservicebtnicon_white";
            // The check is for null only, but refresh and load-more test
            // IsNullOrEmpty(TicketType). If loadTicket is an empty string, the first load uses
            // ToBeScheduled, while later reloads use the scheduled list.
            if (loadTicket != null)
            {
                TicketType = loadTicket;
                datefilterbox.IsVisible = false;
                // The unscheduled query sends only the page size. The date strings are ignored in
                // this mode.
                LoadNewTicket(string.Format("ixteVio_api/Ticket/TicketList/?ToBeScheduled=true&PageSize={0}",PageSize));
            }
            else
            {
                datefilterbox.IsVisible = true;
                LoadNewTicket(string.Format("ixtevio_api/Ticket/TicketList/?Scheduled=True&PageSize={0}&DateStartString={1}&DateStopString={2}", PageSize,DateStartString,DateStopString));
            }
            ToolbarItems.Add(new ToolbarItem("Add Ticket", "plus_icon.png", async () => await Navigation.PushAsync(new AddTicketPage()), ToolbarItemOrder.Primary, priority: 0));
            TicketHomePageView.RefreshCommand = new Command(() => ExecuteRefreshCommand());
        }

        /// <summary>
        /// Records the chosen start date as text. The list is not reloaded until the filter is
        /// applied, the page is refreshed or a tab is tapped.
        /// </summary>
        private void DateStart_DateSelected(object sender, DateChangedEventArgs e)
        {
            DateStartString = DateStart.Date.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Stores the picker's current date as text when the picker loses focus, so a start date
        /// confirmed without a DateSelected event is still used by the next query.
        /// </summary>
        private void DateStart_Unfocused(object sender, FocusEventArgs e)
        {
            DateStart.Date = DateStart.Date;
            DateStartString = DateStart.Date.ToString("dd/MM/yyyy");
        }
        /// <summary>
        /// The stop date is recorded only through this event. There is no matching unfocus handler
        /// for the stop picker.
        /// </summary>
        private void DateStop_DateSelected(object sender, DateChangedEventArgs e)
        {
            DateStopString = DateStop.Date.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Fetches one page of tickets and rebuilds the list view from scratch. The caller is not
        /// blocked, and calls can overlap; each finished call replaces Ticketlist.Content, so the
        /// last one to complete is what remains on screen. Any exception, such as a missing "host"
        /// property or null group data, goes to the catch block, which clears the busy state and
        /// shows a generic server error alert.
        /// </summary>
        public async void LoadNewTicket(string url)
        {
            try
            {
                // A new client is created for each load. The path passed in is appended directly
                // to the stored host string, so host must end with whatever separator the path
                // needs.
                var httpClient = new RestClient<TicketModelGroup>();
                var result = await httpClient.Get(Application.Current.Properties["host"].ToString() + url);

                if (result.Success)
                {
                    TicketModelGroup ticketGroups = result.Data;
                    // Collects every group, or the empty-list label, and becomes row 0 of the
                    // final grid.
                    StackLayout combinelist = new StackLayout();

                    // An empty group list shows a centred "no tickets" label instead of groups.
                    // The load-more check further down still runs in that case.
                    if (ticketGroups.Data.Count > 0)
                    {
                        foreach (var listTicket in ticketGroups.Data)
                        {
                            // Holds the cards of one group, in the order the server returns them.
                            var ticketCards = new StackLayout();
                            ticketCards.Children.Clear();

                            foreach (var TicketSingleModel in listTicket.TicketModelList)
                            {
                                #region Listview
                                // Each card nests three layers: a shadow frame, a light gray frame
                                // with a padding of 1 that draws a one-unit border, and a white
                                // horizontal row holding the ticket.
                                var borderFrame = new CustomStyles.CustomFrame
                                {
                                    BackgroundColor = Color.LightGray,
                                    Margin = 0,
                                    Padding = 1,
                                };

                                // A new recognizer per card. Each handler refers to its own
                                // ticket, because the foreach variable is scoped to each
                                // iteration.
                                var ticketTap = new TapGestureRecognizer();
                                ticketTap.Tapped += async (s, e) =>
                                {
                                    // Replaces the page's BindingContext with an anonymous object
                                    // whose only property is IsBusy, before and after the detail
                                    // request, so bindings to other properties lose their source.
                                    BindingContext = new { IsBusy = true };
                                    var detailClient = new RestClient<TicketDetailModel>();
                                    // The detail request uses the ticket Id captured for this
                                    // card. Only a successful result opens the detail page; a
                                    // failed one shows its description.
                                    var detailResult = await detailClient.Get(Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/EditTicket/?Id=" + TicketSingleModel.Id.ToString());

                                    if (detailResult.Success)
                                        await Navigation.PushAsync(new TicketDetailPage(detailResult.Data) { Title = Localization.Localization.GetString("admin.ticketapp.ticketdetailtittle") + " | " + detailResult.Data.UniqueNumber }, true);
                                    else
                                        DependencyService.Get<IMessage>().ShortAlert(detailResult.Description);
                                    BindingContext = new { IsBusy = false };
                                };

                                var ticketLayout = new StackLayout
                                {
                                    GestureRecognizers = { ticketTap },
                                    Padding = 5,
                                    Orientation = StackOrientation.Horizontal,
                                    BackgroundColor = Color.White,
                                };

                                // Icon and frame take their background from the ticket's hex
                                // Colour. ShowInRed switches the overlay image to the alternate
                                // icon.
                                var ticketIcon = new Image
                                {
                                    WidthRequest = 100,
                                    HeightRequest = 100,
                                    Margin = 0,
                                    Aspect = Aspect.AspectFit,
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    Source = TicketSingleModel.ShowInRed ? "ticketoverlapicon2" : "ticketoverlapicon",
                                    BackgroundColor = Color.FromHex(TicketSingleModel.Colour)
                                };

                                // With ShowInRed the number is white. Otherwise it uses the ticket
                                // colour, the same colour as the frame behind it.
                                var ticketNumberLabel = new Label
                                {
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 12,
                                    WidthRequest = 50,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    VerticalTextAlignment = TextAlignment.Center,
                                    MinimumWidthRequest = 50,
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    Text = TicketSingleModel.UniqueNumber,
                                    MaxLines = 4,
                                    Margin = new Thickness(5, 0, 5, 0),
                                    LineBreakMode = LineBreakMode.TailTruncation,
                                    TextColor = TicketSingleModel.ShowInRed ? Color.White : Color.FromHex(TicketSingleModel.Colour),
                                };

                                // Icon and number share cell 0,0. The label is added later, so it
                                // is drawn on top of the image.
                                var ticketGrid = new Grid
                                {
                                    RowDefinitions = {
                                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                                    },
                                    ColumnDefinitions = {
                                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                                    },
                                    Children = {
                                        { ticketIcon, 0, 0 },
                                        { ticketNumberLabel, 0, 0 }
                                    }
                                };

                                // A fixed 100 by 100 square, the same size as the icon, that clips
                                // the colour block to a uniform size on every card.
                                var ticketFrame = new Frame
                                {
                                    Margin = 0,
                                    Padding = 0,
                                    WidthRequest = 100,
                                    HeightRequest = 100,
                                    MinimumHeightRequest = 100,
                                    MinimumWidthRequest = 100,
                                    CornerRadius = 0,
                                    HasShadow = false,
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    Content = ticketGrid,
                                    BackgroundColor = Color.FromHex(TicketSingleModel.Colour),
                                };

                                var ticketDetails = new StackLayout
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Start,
                                };

                                // Company names longer than two lines are truncated with an
                                // ellipsis. Subject and remark have no line limit.
                                var companyLabel = new Label
                                {
                                    TextColor = Color.FromHex("#575d6e"),
                                    FontAttributes = FontAttributes.Bold,
                                    FontSize = 17,
                                    Text = TicketSingleModel.SearchCompanyName,
                                    MaxLines = 2,
                                    LineBreakMode = LineBreakMode.TailTruncation,
                                };
                                var subjectLabel = new Label
                                {
                                    TextColor = Color.FromHex("#575d6e"),
                                    FontSize = 14,
                                    Text = TicketSingleModel.Subject,
                                };
                                var remarkLabel = new Label
                                {
                                    TextColor = Color.FromHex("#575d6e"),
                                    FontSize = 13,
                                    Text = TicketSingleModel.ExtraRemark,
                                };
                                // Text is set only for tickets in a scheduled group. For other
                                // tickets the label is still added, but it stays empty.
                                var timeLabel = new Label
                                {
                                    TextColor = Color.FromHex("#575d6e"),
                                    FontSize = 12,
                                };
                                if (listTicket.Scheduled)
                                {
                                    // A scheduled ticket must have both DateStart and DateStop,
                                    // because .Value throws on null. The stop date is appended
                                    // only when the ticket ends on a later day than it starts. For
                                    // example, start 09:00 and end 17:00 on the next day gives
                                    // "09:00 - 17:00 (stop date)".
                                    if (DateTime.Compare(TicketSingleModel.DateStop.Value.Date, TicketSingleModel.DateStart.Value.Date) > 0)
                                    {
                                        timeLabel.Text = TicketSingleModel.StartTime + " - " + TicketSingleModel.EndTime + " (" + TicketSingleModel.DateStopString + ")";
                                    }
                                    else
                                    {
                                        timeLabel.Text = TicketSingleModel.StartTime + " - " + TicketSingleModel.EndTime;
                                    }
                                }

                                // Child order sets the vertical order on the card: company, then
                                // the remark when there is one, then subject, then time.
                                ticketDetails.Children.Add(companyLabel);
                                // An empty or null remark leaves out its label entirely, so no
                                // blank line takes up space.
                                if (!string.IsNullOrEmpty(TicketSingleModel.ExtraRemark))
                                {
                                    ticketDetails.Children.Add(remarkLabel);
                                }
                                ticketDetails.Children.Add(subjectLabel);
                                ticketDetails.Children.Add(timeLabel);

                                ticketLayout.Children.Add(ticketFrame);
                                ticketLayout.Children.Add(ticketDetails);

                                // Outermost layer of the card. Its shadow is what separates
                                // neighbouring cards within a group.
                                var shadowFrame = new CustomStyles.CustomFrame
                                {
                                    HasShadow = true,
                                    Padding = 0,
                                };
                                borderFrame.Content = ticketLayout;
                                shadowFrame.Content = borderFrame;
                                ticketCards.Children.Add(shadowFrame);
                                #endregion
                            }

                            // Group caption. Scheduled groups show their start date string; other
                            // groups show their priority name.
                            var DateNameLabel = new Label
                            {
                                FontAttributes = FontAttributes.Bold,
                                FontSize = 16,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex("#54060b"),
                            };
                            if (listTicket.Scheduled)
                            {
                                DateNameLabel.Text = listTicket.DateStartString;
                            }
                            else
                            {
                                DateNameLabel.Text = listTicket.PriorityName;
                            }

                            var DateNameIcon = new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                            };
                            var DateIconImage = new Image
                            {
                                HeightRequest = 20,
                            };
                            // The icon follows the same Scheduled flag as the caption: a calendar
                            // for date groups and a category icon for priority groups.
                            if (listTicket.Scheduled)
                            {
                                DateIconImage.Source = "ico_cal.png";
                            }
                            else
                            {
                                DateIconImage.Source = "ico_category.png";
                            }
                            DateNameIcon.Children.Add(DateIconImage);

                            // A fixed 40-unit row, with a 40-unit icon column and a label column
                            // that takes the remaining width.
                            var groupHeader = new Grid
                            {
                                RowDefinitions = {
                                    new RowDefinition { Height = 40 }
                                },
                                ColumnDefinitions = {
                                    new ColumnDefinition { Width = 40 },
                                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                                },
                                Children = {
                                    { DateNameIcon, 0, 0 },
                                    { DateNameLabel, 1, 0 }
                                }
                            };

                            var groupFrame = new CustomStyles.CustomFrame
                            {
                                HasShadow = true,
                                BackgroundColor = Color.White,
                                Padding = 10,
                                Margin = new Thickness(8, 2, 8, 2),
                            };

                            // groupHeader and ticketCards are added here to combinelist and then
                            // to groupLayout below. Both steps run for every group.
                            combinelist.HorizontalOptions = LayoutOptions.Center;
                            combinelist.Children.Add(groupHeader);
                            combinelist.Children.Add(ticketCards);

                            // Wraps the header and the cards in one white, shadowed frame with
                            // small side margins, so each group shows as its own panel.
                            var groupLayout = new StackLayout();
                            groupLayout.Children.Add(groupHeader);
                            groupLayout.Children.Add(ticketCards);
                            groupFrame.Content = groupLayout;
                            combinelist.Children.Add(groupFrame);
                        }
                    }
                    else
                    {
                        // Shown when the server returns zero groups. The text comes from the
                        // localization table.
                        combinelist.Children.Add(new Label
                        {
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Color.LightGray,
                            Text = Localization.Localization.GetString("admin.ticketapp.noticketsareavailable"),
                            FontSize = 16,
                        });
                    }

                    // Built on every load, but attached only when the total equals PageSize.
                    var loadMoreTap = new TapGestureRecognizer();
                    loadMoreTap.Tapped += async (s, e) =>
                    {
                        BindingContext = new { IsBusy = true };
                        // Each tap requests one more row than before and reloads the whole list in
                        // the current mode. For example, the first tap sends PageSize=21.
                        PageSize++;
                        // Uses the same mode test as ExecuteRefreshCommand, so load-more stays in
                        // whichever list is currently shown.
                        if (!string.IsNullOrEmpty(TicketType))
                        {
                            datefilterbox.IsVisible = false;
                            LoadNewTicket(string.Format("ixteVio_api/Ticket/TicketList/?ToBeScheduled=true&PageSize={0}",PageSize));
                        }
                        else
                        {
                            datefilterbox.IsVisible = true;
                            LoadNewTicket(string.Format("ixtevio_api/Ticket/TicketList/?Scheduled=True&PageSize={0}&DateStartString={1}&DateStopString={2}", PageSize,DateStartString,DateStopString));
                        }
                        // This runs right after LoadNewTicket starts, not after it ends, because
                        // that call is not awaited.
                        BindingContext = new { IsBusy = false };
                    };

                    // A rounded pill in the theme colour with the localized load-more text. Taps
                    // are handled only on the inner Frame.
                    var loadMoreButton = new StackLayout
                    {
                        Children = {
                            new Frame
                            {
                                Padding = new Thickness(10, 5),
                                BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                                CornerRadius = 15,
                                HasShadow = false,
                                HeightRequest = 25,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Content = new Label
                                {
                                    HorizontalOptions = LayoutOptions.Center,
                                    Text = Localization.Localization.GetString("admin.ticketapp.listloadmore"),
                                    TextColor = Color.White,
                                    VerticalOptions = LayoutOptions.Center
                                },
                                GestureRecognizers = { loadMoreTap },
                            },
                        },
                    };

                    // Two auto-height rows. The list goes in row 0, and row 1 holds the load-more
                    // button when one is added.
                    var listContent = new Grid
                    {
                        RowDefinitions = {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                        },
                        Children = {
                            { combinelist, 0, 0 },
                        }
                    };

                    // For example, with PageSize 20, a Total of 20 shows the button, and a Total
                    // of 15 or 25 does not. An exact match is required.
                    if (result.Data.Total == PageSize) {
                        listContent.Children.Add(loadMoreButton, 0, 1);
                    }
                    // Assigning new content discards the previously built list, so there is no
                    // incremental update between loads.
                    Ticketlist.Content = listContent;
                }
                else
                {
                    // On a failed result, the old list stays on screen and only the server's
                    // description is shown.
                    DependencyService.Get<IMessage>().ShortAlert(result.Description);
                }
                
                // These lines run on both the success and the failure path. An exception anywhere
                // above skips them; the catch below then hides the overlay and stops the spinner.
                IsBusy.IsVisible = false;
                TicketHomePageView.IsRefreshing = false;
                
            }
            catch (Exception)
            {
                // Mirrors the end of the try block, so a failed load never leaves the overlay or
                // the spinner showing.
                IsBusy.IsVisible = false;
                TicketHomePageView.IsRefreshing = false;
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
            }
        }


        /// <summary>
        /// Switches to the ToBeScheduled list: it hides the date filter, sets a non-empty
        /// TicketType, highlights the emergency tab and loads. TapGestureRecognizer2_Tapped
        /// performs the same steps.
        /// </summary>
        private void emergencyservicebtn_Clicked(object sender, EventArgs e)
        {
            datefilterbox.IsVisible = false;
            IsBusy.IsVisible = true;
            TicketType = "Storingsdienst";
            ticketsbtn.BackgroundColor = Color.White;
            ticketsbtn.Source = "ticketsbtnicon";
            emergencyservice.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            emergencyservice.Source = "emergencyservicebtnicon_white";
            // The current PageSize is used, including any increase made by load-more on the other
            // tab.
            LoadNewTicket(string.Format("ixteVio_api/Ticket/TicketList/?ToBeScheduled=true&PageSize={0}",PageSize));
        }

        /// <summary>
        /// Returns to the scheduled list and resets the date range to an empty start and a stop
        /// date one week ahead. Any picked dates are discarded. TapGestureRecognizer_Tapped
        /// performs the same steps.
        /// </summary>
        private void ticketsbtn_Clicked(object sender, EventArgs e)
        {
            datefilterbox.IsVisible = true;
            IsBusy.IsVisible = true;
            TicketType = string.Empty;
            DateStart.NullableDate = null;
            DateStop.Date = DateTime.Now.AddDays(7);
            DateStartString = null;
            DateStopString = DateStop.Date.ToString("dd/MM/yyyy");
            ticketsbtn.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            ticketsbtn.Source = "ticketsbtnicon_white";
            emergencyservice.BackgroundColor = Color.White;
            emergencyservice.Source = "emergencyservicebtnicon";
            // The date fields are reset above, so this query always uses the default range,
            // whatever was picked earlier.
            LoadNewTicket(string.Format("ixtevio_api/Ticket/TicketList/?Scheduled=True&PageSize={0}&DateStartString={1}&DateStopString={2}", PageSize,DateStartString,DateStopString));
        }

        /// <summary>
        /// Fetches the logged-in customer's info on demand and shows it in an alert. On success,
        /// the title is the employee's full name and the message is their function; on failure, the
        /// message text is shown under a "Failed" title.
        /// </summary>
        async void infobtn_Clicked(object sender, EventArgs e)
        {
            customerServices = new CustomerServices();
            var host = Application.Current.Properties["host"].ToString();
            var Url = host + "ixteVio_api/Customer/GetLoginCustomerCredentials";
            // Not wrapped in try/catch, so any exception from this call is not handled here.
            var customerInfo = await customerServices.CustomerInfo(Url);
            if (customerInfo.Success)
            {
                await DisplayAlert(customerInfo.EmployeeFullName, customerInfo.Function, "OK");
            }
            else
            {
                await DisplayAlert("Failed", customerInfo.Message, "Close");
            }
        }
        /// <summary>
        /// Opens the side menu. Application.Current.MainPage must be a MainPage; with any other
        /// root page, the "as" cast yields null and setting IsPresented throws.
        /// </summary>
        void Menubtn_Clicked(object sender, EventArgs e)
        {
            (Application.Current.MainPage as MainPage).IsPresented = true;
        }
        /// <summary>
        /// Performs the same navigation as the toolbar item added in the constructors.
        /// </summary>
        async void AddTicketbtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AddTicketPage());
        }

        /// <summary>
        /// Reloads the scheduled list with the dates last recorded by the picker handlers.
        /// TicketType is not changed, and nothing is awaited even though the method is async.
        /// </summary>
        async void ApplyDateFilter_Tapped(object sender, EventArgs e)
        {
            IsBusy.IsVisible = true;
            datefilterbox.IsVisible = true;
            LoadNewTicket(string.Format("ixtevio_api/Ticket/TicketList/?Scheduled=True&PageSize={0}&DateStartString={1}&DateStopString={2}", PageSize,DateStartString,DateStopString));
        }

        /// <summary>
        /// Has no await, so it runs synchronously and only starts a load. The spinner keeps showing
        /// until LoadNewTicket clears IsRefreshing.
        /// </summary>
        async Task ExecuteRefreshCommand()
        {
            // A non-empty TicketType means the ToBeScheduled tab is active, so refresh keeps the
            // user on the same list as the last tab choice.
            if (!string.IsNullOrEmpty(TicketType))
            {
                datefilterbox.IsVisible = false;
                LoadNewTicket(string.Format("ixteVio_api/Ticket/TicketList/?ToBeScheduled=true&PageSize={0}",PageSize));
            }
            else
            {
                datefilterbox.IsVisible = true;
                LoadNewTicket(string.Format("ixtevio_api/Ticket/TicketList/?Scheduled=True&PageSize={0}&DateStartString={1}&DateStopString={2}", PageSize,DateStartString,DateStopString));
            }
        }

        /// <summary>
        /// Tap version of ticketsbtn_Clicked with identical steps. A change to one should be copied
        /// to the other so both entry points stay in step.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            datefilterbox.IsVisible = true;
            IsBusy.IsVisible = true;
            TicketType = string.Empty;
            DateStart.NullableDate = null;
            DateStop.Date = DateTime.Now.AddDays(7);
            DateStartString = null;
            DateStopString = DateStop.Date.ToString("dd/MM/yyyy");
            ticketsbtn.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            ticketsbtn.Source = "ticketsbtnicon_white";
            emergencyservice.BackgroundColor = Color.White;
            emergencyservice.Source = "emergencyservicebtnicon";
            LoadNewTicket(string.Format("ixtevio_api/Ticket/TicketList/?Scheduled=True&PageSize={0}&DateStartString={1}&DateStopString={2}",PageSize,DateStartString,DateStopString));
        }

        /// <summary>
        /// Tap version of emergencyservicebtn_Clicked with identical steps. It switches to the
        /// ToBeScheduled list without resetting PageSize.
        /// </summary>
        void TapGestureRecognizer2_Tapped(object sender, EventArgs e)
        {
            datefilterbox.IsVisible = false;
            IsBusy.IsVisible = true;
            TicketType = "Storingsdienst";
            ticketsbtn.BackgroundColor = Color.White;
            ticketsbtn.Source = "ticketsbtnicon";
            emergencyservice.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            emergencyservice.Source = "emergencyservicebtnicon_white";
            LoadNewTicket(string.Format("ixteVio_api/Ticket/TicketList/?ToBeScheduled=true&PageSize={0}",PageSize));
        }
    }
}
