using LanroTra.CustomStyles;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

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
            string Translate(string key) =>
                (string)((IMarkupExtension)new LanroTra.Localization.Localization { Localizationkey = key }).ProvideValue(null);

            CustomEditor CreateEditor(string placeholderKey, double height, string path)
            {
                var editor = new CustomEditor
                {
                    BackgroundColor = Color.White,
                    FontSize = 14,
                    HeightRequest = height,
                    Placeholder = Translate(placeholderKey),
                    PlaceholderColor = Color.LightGray,
                    TextColor = Color.Black
                };
                editor.SetValue(CustomEditor.BorderColorProperty, Color.Transparent);
                editor.SetValue(CustomEditor.BorderWidthProperty, 0);
                editor.SetValue(CustomEditor.CornerRadiusProperty, 5d);
                editor.SetValue(CustomEditor.IsCurvedCornersEnabledProperty, true);
                editor.SetBinding(Editor.TextProperty, path, BindingMode.TwoWay);
                return editor;
            }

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

            BoxView CreateBottomLine() => new BoxView
            {
                BackgroundColor = themeColor,
                HeightRequest = 1.5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };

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

            Grid CreateSectionHeader(string icon)
            {
                var headerGrid = new Grid { Padding = new Thickness(10, 5) };
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                headerGrid.Children.Add(new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    Text = Translate("admin.ticketapp.worklog"),
                    TextColor = themeColor,
                    VerticalOptions = LayoutOptions.Center
                }, 0, 0);
                var collapseButton = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 30,
                    Source = ImageSource.FromFile(icon),
                    WidthRequest = 30
                };
                collapseButton.Clicked += Collapse_Button_Clicked;
                headerGrid.Children.Add(collapseButton, 1, 0);
                return headerGrid;
            }

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            BackgroundColor = themeColor;
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            var rootGrid = new Grid
            {
                BackgroundColor = themeColor,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill
            };

            Thickness contentPadding = default(Thickness);
            if (Device.RuntimePlatform == Device.Android)
            {
                contentPadding = new Thickness(0, 20, 0, 0);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                contentPadding = new Thickness(0, 15, 0, 0);
            }

            var contentGrid = new Grid
            {
                BackgroundColor = themeColor,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill,
                Padding = contentPadding
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Header: back button and title
            var headerGrid = new Grid
            {
                BackgroundColor = themeColor,
                RowSpacing = 0
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backButton = new ImageButton
            {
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
            headerGrid.Children.Add(backButton, 0, 0);

            TitleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            headerGrid.Children.Add(TitleLabel, 1, 0);
            contentGrid.Children.Add(headerGrid, 0, 0);

            // Tabs: info, work log (selected), comments, dependencies
            var tabButtonsLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            PancakeView CreateTab(Thickness margin, bool selected, string icon, System.EventHandler tapped)
            {
                var tab = new PancakeView
                {
                    Margin = margin,
                    Padding = new Thickness(5),
                    BackgroundColor = selected ? themeColor : Color.White,
                    BorderColor = themeColor,
                    BorderThickness = 3f,
                    CornerRadius = new CornerRadius(8),
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    MinimumHeightRequest = 50,
                    Content = new Image
                    {
                        BackgroundColor = selected ? themeColor : Color.White,
                        HorizontalOptions = LayoutOptions.Center,
                        Source = ImageSource.FromFile(icon),
                        VerticalOptions = LayoutOptions.Center,
                        WidthRequest = 40
                    }
                };
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.Tapped += tapped;
                tab.GestureRecognizers.Add(tap);
                tabButtonsLayout.Children.Add(tab);
                return tab;
            }
            CreateTab(new Thickness(6, 6, 3, 6), false, "infotabicon", infotabbutton_Clicked);
            worklogbtn = CreateTab(new Thickness(3, 6, 3, 6), true, "worklogicon_white", worklogtabbutton_Clicked);
            CreateTab(new Thickness(3, 6, 3, 6), false, "commenttabicon", commenttabbutton_Clicked);
            CreateTab(new Thickness(3, 6, 6, 6), false, "dependencytabicon", dependencytabbutton_Clicked);
            contentGrid.Children.Add(tabButtonsLayout, 0, 1);

            // Add form, or only its header while collapsed
            var addSection = new StackLayout { BackgroundColor = Color.White, Spacing = 0 };

            var collapsedLayout = new StackLayout { BackgroundColor = Color.White };
            collapsedLayout.SetBinding(VisualElement.IsVisibleProperty, "collapseButtonStackLayOut");
            collapsedLayout.Children.Add(CreateSectionHeader("expandicon"));
            addSection.Children.Add(collapsedLayout);

            var addLayout = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(0, 0, 0, 5), Spacing = 0 };
            addLayout.SetBinding(VisualElement.IsVisibleProperty, "addworklogStackLayOut");
            addLayout.Children.Add(CreateSectionHeader("collapseicon"));

            worklogDateInput = CreateDatePicker();
            worklogDateInput.SetBinding(DatePicker.DateProperty, "WorklogDateInput", BindingMode.TwoWay);
            addLayout.Children.Add(CreateFieldGrid("dateicon", worklogDateInput, CreateBottomLine()));

            worklogTimeInput = CreateEditor("admin.ticketapp.worklog.inputtime.placeholder", 40, "WorklogTimeInput");
            worklogTimeInput.TextChanged += WorklogTimeInput_TextChanged;
            worklogbottomline = CreateBottomLine();
            worklogvalidationlabel = CreateValidationLabel();
            addLayout.Children.Add(CreateFieldGrid("timeicon", worklogTimeInput, worklogbottomline, worklogvalidationlabel));

            worklogDescInput = CreateEditor("admin.ticketapp.worklog.description.placeholder", 70, "Description");
            worklogDescInput.TextChanged += credential_TextChange;
            addLayout.Children.Add(CreateFieldGrid("pencilicon", worklogDescInput, CreateBottomLine()));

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
            addSection.Children.Add(CreateBottomLine());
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

            rootGrid.Children.Add(contentGrid, 0, 0);

            // Edit popup over the whole page
            var popupLayout = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.5)
            };
            popupLayout.SetBinding(VisualElement.IsVisibleProperty, "EditWorkLogsPopUpVisible");
            var popupBackgroundTap = new TapGestureRecognizer();
            popupBackgroundTap.Tapped += TapGestureRecognizer_Tapped;
            popupLayout.GestureRecognizers.Add(popupBackgroundTap);

            var popupStack = new StackLayout { Spacing = 0 };
            popupStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("admin.ticketapp.worklog"),
                TextColor = themeColor
            });

            worklogDatePopupInput = CreateDatePicker();
            worklogDatePopupInput.Unfocused += editWorklog_Unfocused;
            popupStack.Children.Add(CreateFieldGrid("dateicon", worklogDatePopupInput, CreateBottomLine()));

            worklogTimePopupInput = CreateEditor("admin.ticketapp.worklog.inputtime.placeholder", 40, "EditWorklogTimeInput");
            worklogTimePopupInput.TextChanged += worklogTimePopupInput_TextChanged;
            worklogpopupvalidationlabel = CreateValidationLabel();
            popupStack.Children.Add(CreateFieldGrid("timeicon", worklogTimePopupInput, CreateBottomLine(), worklogpopupvalidationlabel));

            worklogDescPopupInput = CreateEditor("admin.ticketapp.worklog.description.placeholder", 70, "EditDescription");
            popupStack.Children.Add(CreateFieldGrid("pencilicon", worklogDescPopupInput, CreateBottomLine()));

            var popupButtonsGrid = new Grid { Margin = new Thickness(0, 10, 0, 0), ColumnSpacing = 10 };
            popupButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            popupButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var popupCloseButton = new Button
            {
                BackgroundColor = Color.White,
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 5,
                Text = Translate("admin.ticketapp.cancel"),
                TextColor = themeColor
            };
            popupCloseButton.Clicked += editWorkLogPopupClose_Button_Clicked;
            popupButtonsGrid.Children.Add(popupCloseButton, 0, 0);
            var popupSaveButton = new Button
            {
                BackgroundColor = themeColor,
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 5,
                Text = Translate("admin.ticketapp.waitforcustomersaveoptions"),
                TextColor = Color.White
            };
            popupSaveButton.Clicked += editWorklogPopup_Button_Clicked;
            popupButtonsGrid.Children.Add(popupSaveButton, 1, 0);
            popupStack.Children.Add(popupButtonsGrid);

            popupLayout.Children.Add(new Frame
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                CornerRadius = 8,
                HasShadow = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = popupStack
            });
            rootGrid.Children.Add(popupLayout, 0, 0);

            Content = rootGrid;
        }
    }
}
