using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace LanroTra.Views.TicketDetailPages {
    public partial class TicketDetailPage : ContentPage {
        /// <summary>
        /// Builds the page in code; the info tab starts selected. The description containers and
        /// the dimming overlay are registered by name, because they are looked up with FindByName.
        /// </summary>
        private void InitializeComponent() {
            string Translate(string key) =>
                (string)((global::Xamarin.Forms.Xaml.IMarkupExtension)new global::LanroTra.Localization.Localization { Localizationkey = key }).ProvideValue(null);

            Label CreateValueLabel(string classId) {
                var valueLabel = new Label {
                    ClassId = classId,
                    FontSize = 14,
                    HorizontalTextAlignment = TextAlignment.Start,
                    MinimumHeightRequest = 30,
                    TextColor = Color.Gray,
                    VerticalTextAlignment = TextAlignment.Center
                };
                var valueTap = new TapGestureRecognizer();
                valueTap.Tapped += Clipboard_Tapped;
                valueLabel.GestureRecognizers.Add(valueTap);
                return valueLabel;
            }

            BoxView CreateSeparator() {
                return new BoxView {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill
                };
            }

            Grid CreateDateGrid(string captionKey, Label dateLabel) {
                var dateGrid = new Grid {
                    ColumnSpacing = 5,
                    RowSpacing = 0
                };
                dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                dateGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                dateGrid.Children.Add(new Label {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    Text = Translate(captionKey),
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                }, 0, 0);
                dateGrid.Children.Add(dateLabel, 1, 0);
                return dateGrid;
            }

            Button CreateStatusButton(string textKey, Color themeColour) {
                return new Button {
                    Margin = new Thickness(5),
                    BackgroundColor = themeColour,
                    CornerRadius = 8,
                    HeightRequest = 45,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = Translate(textKey),
                    TextColor = Color.White
                };
            }

            Color themeColor = (Color)Application.Current.Resources["ThemeColor"];

            NameScope.SetNameScope(this, new NameScope());
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            BackgroundColor = themeColor;
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            var rootGrid = new Grid {
                BackgroundColor = themeColor,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill
            };

            Thickness contentPadding = default(Thickness);
            if (Device.RuntimePlatform == Device.Android) {
                contentPadding = new Thickness(0, 20, 0, 0);
            } else if (Device.RuntimePlatform == Device.iOS) {
                contentPadding = new Thickness(0, 15, 0, 0);
            }

            var contentGrid = new Grid {
                BackgroundColor = themeColor,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill,
                Padding = contentPadding
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header: back button and title
            var headerGrid = new Grid {
                BackgroundColor = themeColor,
                RowSpacing = 0
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backButtonLayout = new StackLayout {
                BackgroundColor = themeColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var backButton = new ImageButton {
                Margin = new Thickness(5),
                Padding = new Thickness(13),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("backbuttonicon"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50
            };
            backButton.Clicked += backbutton_Clicked;
            backButtonLayout.Children.Add(backButton);
            headerGrid.Children.Add(backButtonLayout, 0, 0);

            var titleLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            TitleLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Text = "Title",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            titleLayout.Children.Add(TitleLabel);
            headerGrid.Children.Add(titleLayout, 1, 0);

            contentGrid.Children.Add(headerGrid, 0, 0);

            // Tabs
            var tabButtonsLayout = new StackLayout {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var infoTab = new PancakeView {
                Margin = new Thickness(6, 6, 3, 6),
                Padding = new Thickness(5),
                BackgroundColor = themeColor,
                BorderColor = themeColor,
                BorderThickness = 3f,
                CornerRadius = new CornerRadius(8),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 50
            };
            var infoTabTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            infoTabTap.Tapped += infotabbutton_Clicked;
            infoTab.GestureRecognizers.Add(infoTabTap);
            infotabbutton = new Image {
                Margin = new Thickness(0),
                BackgroundColor = themeColor,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 40,
                Source = ImageSource.FromFile("infotabicon_white"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            infoTab.Content = infotabbutton;
            tabButtonsLayout.Children.Add(infoTab);

            worklogbtn = new PancakeView {
                Margin = new Thickness(3, 6, 3, 6),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                BorderColor = themeColor,
                BorderThickness = 3f,
                CornerRadius = new CornerRadius(8),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 50
            };
            var worklogTabTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            worklogTabTap.Tapped += worklogtabbutton_Clicked;
            worklogbtn.GestureRecognizers.Add(worklogTabTap);
            worklogtabbutton = new Image {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 40,
                Source = ImageSource.FromFile("worklogicon"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            worklogbtn.Content = worklogtabbutton;
            tabButtonsLayout.Children.Add(worklogbtn);

            var commentTab = new PancakeView {
                Margin = new Thickness(3, 6, 3, 6),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                BorderColor = themeColor,
                BorderThickness = 3f,
                CornerRadius = new CornerRadius(8),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 50
            };
            var commentTabTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            commentTabTap.Tapped += commenttabbutton_Clicked;
            commentTab.GestureRecognizers.Add(commentTabTap);
            commentTab.Content = new Image {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 40,
                Source = ImageSource.FromFile("commenttabicon"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            tabButtonsLayout.Children.Add(commentTab);

            var dependencyTab = new PancakeView {
                Margin = new Thickness(3, 6, 6, 6),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                BorderColor = themeColor,
                BorderThickness = 3f,
                CornerRadius = new CornerRadius(8),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 50
            };
            var dependencyTabTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            dependencyTabTap.Tapped += dependencytabbutton_Clicked;
            dependencyTab.GestureRecognizers.Add(dependencyTabTap);
            dependencyTab.Content = new Image {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 40,
                Source = ImageSource.FromFile("dependencytabicon"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            tabButtonsLayout.Children.Add(dependencyTab);

            contentGrid.Children.Add(tabButtonsLayout, 0, 1);

            // Ticket details
            TicketListDetailView = new PullToRefreshLayout {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                IsPullToRefreshEnabled = true,
                RefreshColor = themeColor
            };
            TicketDetail = new ScrollView {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill
            };
            var detailLayout = new StackLayout {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Spacing = 5
            };

            Company = CreateValueLabel(null);
            Company.FontAttributes = FontAttributes.Bold;
            Company.TextColor = themeColor;
            detailLayout.Children.Add(Company);
            Address = CreateValueLabel("address");
            detailLayout.Children.Add(Address);
            CompanyPhoneNumber = CreateValueLabel("phone");
            detailLayout.Children.Add(CompanyPhoneNumber);
            detailLayout.Children.Add(CreateSeparator());
            Contact = CreateValueLabel(null);
            detailLayout.Children.Add(Contact);
            PhoneNumber = CreateValueLabel("phone");
            detailLayout.Children.Add(PhoneNumber);
            CellPhoneNumber = CreateValueLabel("phone");
            detailLayout.Children.Add(CellPhoneNumber);
            detailLayout.Children.Add(CreateSeparator());
            AssigneeName = CreateValueLabel(null);
            detailLayout.Children.Add(AssigneeName);
            PrimaryAssigneesListView = new ListView {
                BackgroundColor = Color.White,
                RowHeight = 40,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.Start,
                ItemTemplate = CreateCopyableTextTemplate()
            };
            detailLayout.Children.Add(PrimaryAssigneesListView);
            detailLayout.Children.Add(CreateSeparator());
            Subject = CreateValueLabel(null);
            Subject.FontAttributes = FontAttributes.Bold;
            detailLayout.Children.Add(Subject);
            stLayoutDescriptionInternal = new StackLayout { Spacing = 0 };
            ((INameScope)this).RegisterName("stLayoutDescriptionInternal", stLayoutDescriptionInternal);
            detailLayout.Children.Add(stLayoutDescriptionInternal);
            detailLayout.Children.Add(CreateSeparator());
            stLayoutDescriptionExternal = new StackLayout { Spacing = 0 };
            ((INameScope)this).RegisterName("stLayoutDescriptionExternal", stLayoutDescriptionExternal);
            detailLayout.Children.Add(stLayoutDescriptionExternal);
            detailLayout.Children.Add(CreateSeparator());

            StartDate = CreateValueLabel(null);
            TicketDetailStartDate = CreateDateGrid("admin.ticketapp.datestart", StartDate);
            detailLayout.Children.Add(TicketDetailStartDate);
            EndDate = CreateValueLabel(null);
            TicketDetailEndDate = CreateDateGrid("admin.ticketapp.datestop", EndDate);
            detailLayout.Children.Add(TicketDetailEndDate);

            // Attachments
            addAttachmentTicketBUTTON = new Button {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.End,
                ImageSource = "plus_icon",
                WidthRequest = 40
            };
            addAttachmentTicketBUTTON.SetBinding(Button.CommandProperty, "AddAttachmentCommand");
            detailLayout.Children.Add(addAttachmentTicketBUTTON);
            var attachmentListView = new ListView {
                BackgroundColor = Color.White,
                RowHeight = 50,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.Start,
                ItemTemplate = CreateAttachmentTemplate()
            };
            attachmentListView.SetBinding(ListView.ItemsSourceProperty, "ObTicketFilesList");
            attachmentListView.SetBinding(VisualElement.HeightRequestProperty, "ListHeight");
            detailLayout.Children.Add(attachmentListView);

            TicketDetail.Content = detailLayout;
            TicketListDetailView.Content = TicketDetail;
            contentGrid.Children.Add(TicketListDetailView, 0, 2);

            // Busy indicator
            var busyGrid = new Grid();
            busyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            var progressView = new AppProgressView {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            progressView.SetValue(AppProgressView.IsRunningProperty, true);
            busyGrid.Children.Add(progressView);
            contentGrid.Children.Add(busyGrid, 0, 2);

            // Status buttons
            var statusButtonsLayout = new StackLayout {
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            resolveTicketBUTTON = CreateStatusButton("admin.ticketapp.resolvetickettitle", themeColor);
            resolveTicketBUTTON.Clicked += resolveTicket_Button_Clicked;
            statusButtonsLayout.Children.Add(resolveTicketBUTTON);
            postponedBUTTON = CreateStatusButton("admin.ticketapp.postponedtickettitle", themeColor);
            postponedBUTTON.Clicked += postponedTicket_Button_Clicked;
            statusButtonsLayout.Children.Add(postponedBUTTON);
            waitingForCustomerBUTTON = CreateStatusButton("admin.ticketapp.waitforcustomer", themeColor);
            waitingForCustomerBUTTON.Clicked += WaitingForCustomer_Button_Clicked;
            statusButtonsLayout.Children.Add(waitingForCustomerBUTTON);
            contentGrid.Children.Add(statusButtonsLayout, 0, 3);

            rootGrid.Children.Add(contentGrid);

            // Dimming overlay
            iosdrawereffect = new StackLayout {
                Margin = new Thickness(0, -50, 0, 0),
                BackgroundColor = Color.Black,
                IsVisible = false,
                Opacity = 0.5,
                Spacing = 0
            };
            ((INameScope)this).RegisterName("iosdrawereffect", iosdrawereffect);
            rootGrid.Children.Add(iosdrawereffect, 0, 0);

            Content = rootGrid;
        }
    }
}
