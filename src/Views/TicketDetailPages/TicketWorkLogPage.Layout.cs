/*
 * Builds the work log tab in code on the frame that TicketPageLayout.Build returns. Row 2 of the
 * content grid takes the add form, whose collapsed header and open form each bind their visibility
 * to their own view model property. Row 3 takes a pull-to-refresh list. One field grid builder
 * serves that form and the edit popup, which is laid over the whole root grid.
 */
using LanroTra.CustomStyles;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using static LanroTra.Views.TicketDetailPages.TicketPageLayout;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketWorkLogPage : ContentPage
    {
        private Label TitleLabel;
        private PancakeView worklogbtn;
        private DatePickerCtrl worklogDateInput;
        private CustomEditor worklogTimeInput;
        private BoxView worklogbottomline;
        private Label worklogvalidationlabel;
        private CustomEditor worklogDescInput;
        private Button AddWorklogBTN;
        private StackLayout parentbgheight;
        private PullToRefreshLayout TicketWorklogListView;
        private ListView workLogTicketListView;
        private DatePickerCtrl worklogDatePopupInput;
        private CustomEditor worklogTimePopupInput;
        private Label worklogpopupvalidationlabel;
        private CustomEditor worklogDescPopupInput;

        /// <summary>
        /// Builds the page in code; the work log tab starts selected. The add form and its
        /// collapse row, the list and the edit popup are bound to TicketWorklogPageViewModel.
        /// </summary>
        private void InitializeComponent()
        {
            Color themeColor = GetThemeColor();

            DatePickerCtrl CreateDatePicker()
            {
                var picker = new DatePickerCtrl
                {
                    BackgroundColor = Color.White,
                    FontSize = 14,
                    Format = "dd-MM-yyyy",
                    HeightRequest = 40,
                    TextColor = Color.Black
                };
                picker.SetValue(DatePickerCtrl.BorderColorProperty, Color.Transparent);
                picker.SetValue(DatePickerCtrl.BorderWidthProperty, 0);
                picker.SetValue(DatePickerCtrl.CornerRadiusProperty, 5d);
                picker.SetValue(DatePickerCtrl.IsCurvedCornersEnabledProperty, true);
                return picker;
            }

            Label CreateValidationLabel() => new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                IsVisible = false,
                Text = Translate("admin.ticketapp.invalid.worklog"),
                TextColor = Color.Red
            };

            Grid CreateFieldGrid(string icon, params View[] children)
            {
                var fieldStack = new StackLayout
                {
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center
                };
                foreach (var child in children)
                {
                    fieldStack.Children.Add(child);
                }
                var fieldGrid = new Grid();
                fieldGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                fieldGrid.Children.Add(new Image
                {
                    HeightRequest = 30,
                    WidthRequest = 30,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = icon,
                    VerticalOptions = LayoutOptions.Center
                }, 0, 0);
                fieldGrid.Children.Add(fieldStack, 1, 0);
                return fieldGrid;
            }

            var parts = TicketPageLayout.Build(this, themeColor, TicketPageLayout.Tab.WorkLog, backbutton_Clicked,
                infotabbutton_Clicked, worklogtabbutton_Clicked, commenttabbutton_Clicked, dependencytabbutton_Clicked);
            Grid rootGrid = parts.Root;
            Grid contentGrid = parts.Content;
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TitleLabel = parts.Title;
            worklogbtn = parts.WorkLogTab;

            // Add form, or only its header while collapsed
            var addSection = new StackLayout { BackgroundColor = Color.White, Spacing = 0 };

            var collapsedLayout = new StackLayout { BackgroundColor = Color.White };
            collapsedLayout.SetBinding(VisualElement.IsVisibleProperty, "collapseButtonStackLayOut");
            collapsedLayout.Children.Add(CreateSectionHeader(themeColor, Translate("admin.ticketapp.worklog"), "expandicon", Collapse_Button_Clicked, out _));
            addSection.Children.Add(collapsedLayout);

            var addLayout = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(0, 0, 0, 5), Spacing = 0 };
            addLayout.SetBinding(VisualElement.IsVisibleProperty, "addworklogStackLayOut");
            addLayout.Children.Add(CreateSectionHeader(themeColor, Translate("admin.ticketapp.worklog"), "collapseicon", Collapse_Button_Clicked, out _));

            worklogDateInput = CreateDatePicker();
            worklogDateInput.SetBinding(DatePicker.DateProperty, "WorklogDateInput", BindingMode.TwoWay);
            addLayout.Children.Add(CreateFieldGrid("dateicon", worklogDateInput, CreateBottomLine(themeColor)));

            worklogTimeInput = CreateEditor("admin.ticketapp.worklog.inputtime.placeholder", 40, "WorklogTimeInput", Color.Transparent, 0);
            worklogTimeInput.TextChanged += WorklogTimeInput_TextChanged;
            worklogbottomline = CreateBottomLine(themeColor);
            worklogvalidationlabel = CreateValidationLabel();
            addLayout.Children.Add(CreateFieldGrid("timeicon", worklogTimeInput, worklogbottomline, worklogvalidationlabel));

            worklogDescInput = CreateEditor("admin.ticketapp.worklog.description.placeholder", 70, "Description", Color.Transparent, 0);
            worklogDescInput.TextChanged += credential_TextChange;
            addLayout.Children.Add(CreateFieldGrid("pencilicon", worklogDescInput, CreateBottomLine(themeColor)));

            AddWorklogBTN = new Button
            {
                Margin = new Thickness(10, 5),
                Padding = new Thickness(10),
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.Fill,
                Text = Translate("admin.ticketapp.create")
            };
            AddWorklogBTN.Clicked += addWorkLog_Button_Clicked;
            addLayout.Children.Add(AddWorklogBTN);
            addSection.Children.Add(addLayout);
            addSection.Children.Add(CreateBottomLine(themeColor));
            contentGrid.Children.Add(addSection, 0, 2);

            // Work log list
            parentbgheight = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            TicketWorklogListView = new PullToRefreshLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                IsPullToRefreshEnabled = true,
                RefreshColor = themeColor,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            workLogTicketListView = new ListView
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(LoadWorkLogTemplate)
            };
            workLogTicketListView.SetBinding(ListView.ItemsSourceProperty, "TicketWorkListCollection");
            workLogTicketListView.ItemSelected += DeselectItem;
            TicketWorklogListView.Content = workLogTicketListView;
            parentbgheight.Children.Add(TicketWorklogListView);
            contentGrid.Children.Add(parentbgheight, 0, 3);

            // Edit popup over the whole page
            worklogDatePopupInput = CreateDatePicker();
            worklogDatePopupInput.Unfocused += editWorklog_Unfocused;
            worklogTimePopupInput = CreateEditor("admin.ticketapp.worklog.inputtime.placeholder", 40, "EditWorklogTimeInput", Color.Transparent, 0);
            worklogTimePopupInput.TextChanged += worklogTimePopupInput_TextChanged;
            worklogpopupvalidationlabel = CreateValidationLabel();
            worklogDescPopupInput = CreateEditor("admin.ticketapp.worklog.description.placeholder", 70, "EditDescription", Color.Transparent, 0);
            var popupLayout = CreateEditPopup(themeColor, "EditWorkLogsPopUpVisible", Translate("admin.ticketapp.worklog"),
                editWorkLogPopupClose_Button_Clicked, editWorklogPopup_Button_Clicked, out _,
                CreateFieldGrid("dateicon", worklogDatePopupInput, CreateBottomLine(themeColor)),
                CreateFieldGrid("timeicon", worklogTimePopupInput, CreateBottomLine(themeColor), worklogpopupvalidationlabel),
                CreateFieldGrid("pencilicon", worklogDescPopupInput, CreateBottomLine(themeColor)));
            var popupBackgroundTap = new TapGestureRecognizer();
            popupBackgroundTap.Tapped += TapGestureRecognizer_Tapped;
            popupLayout.GestureRecognizers.Add(popupBackgroundTap);
            rootGrid.Children.Add(popupLayout, 0, 0);

            Content = rootGrid;
        }
    }
}
