using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static LanroTra.Views.TicketDetailPages.TicketPageLayout;

namespace LanroTra.Views.TicketDetailPages {
    public partial class TicketDetailPage : ContentPage {
        /// <summary>
        /// Builds the page in code; the info tab starts selected. The description containers and
        /// the dimming overlay are registered by name, because they are looked up with FindByName.
        /// </summary>
        private void InitializeComponent() {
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
            var parts = TicketPageLayout.Build(this, themeColor, TicketPageLayout.Tab.Info, backbutton_Clicked,
                infotabbutton_Clicked, worklogtabbutton_Clicked, commenttabbutton_Clicked, dependencytabbutton_Clicked);
            Grid rootGrid = parts.Root;
            Grid contentGrid = parts.Content;
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TitleLabel = parts.Title;
            infotabbutton = parts.InfoImage;
            worklogbtn = parts.WorkLogTab;
            worklogtabbutton = parts.WorkLogImage;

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
