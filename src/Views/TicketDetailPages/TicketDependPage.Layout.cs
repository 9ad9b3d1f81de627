/*
 * Builds the ticket dependency page in code: a header with back button and title, four tab
 * buttons, two buttons switching between mapping and order lists, and a pull-to-refresh area
 * stacking both lists with their empty-result labels.
 */
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketDependPage : ContentPage
    {
        private Label TitleLabel;
        private Image infotabbutton;
        private PancakeView worklogbtn;
        private Image worklogtabbutton;
        private Button DependencyMappingticketsbtn;
        private Button DependencyOrderticketsbtn;
        private PullToRefreshLayout TicketDependencyPullToRefresh;
        /// <summary>
        /// Starts hidden while the order list shows, which matches the order button's filled,
        /// selected style.
        /// </summary>
        private Grid TDMLV;
        private ListView TicketDependencyMappingListView;
        private Label noresultfoundDMV;
        private Grid TDOLV;
        private ListView TicketDependencyOrderListView;
        private Label noresultfoundDOV;
        private StackLayout iosdrawereffect;

        private void InitializeComponent()
        {
            Color themeColor = (Color)Application.Current.Resources["ThemeColor"];

            NameScope.SetNameScope(this, new NameScope());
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
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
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

            var backButtonLayout = new StackLayout
            {
                BackgroundColor = themeColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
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
            backButtonLayout.Children.Add(backButton);
            headerGrid.Children.Add(backButtonLayout, 0, 0);

            var titleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            TitleLabel = new Label
            {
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
            var tabsLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = 0
            };
            var tabsGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            tabsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            tabsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var tabButtonsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            var infoTab = new PancakeView
            {
                Margin = new Thickness(6, 6, 3, 6),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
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
            infotabbutton = new Image
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                Source = ImageSource.FromFile("infotabicon")
            };
            infoTab.Content = infotabbutton;
            tabButtonsLayout.Children.Add(infoTab);

            worklogbtn = new PancakeView
            {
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
            worklogtabbutton = new Image
            {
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

            var commentTab = new PancakeView
            {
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
            commentTab.Content = new Image
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 40,
                Source = ImageSource.FromFile("commenttabicon"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            tabButtonsLayout.Children.Add(commentTab);

            var dependencyTab = new PancakeView
            {
                Margin = new Thickness(3, 6, 6, 6),
                Padding = new Thickness(5),
                BackgroundColor = themeColor,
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
            dependencyTab.Content = new Image
            {
                Margin = new Thickness(0),
                BackgroundColor = themeColor,
                HorizontalOptions = LayoutOptions.Center,
                MinimumWidthRequest = 40,
                Source = ImageSource.FromFile("dependencytabicon_white"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40
            };
            tabButtonsLayout.Children.Add(dependencyTab);

            tabsGrid.Children.Add(tabButtonsLayout, 0, 0);
            tabsLayout.Children.Add(tabsGrid);
            contentGrid.Children.Add(tabsLayout, 0, 1);

            // Dependency list switch buttons
            var switchGrid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                RowSpacing = 0
            };
            switchGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            switchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            switchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            DependencyMappingticketsbtn = new Button
            {
                Padding = new Thickness(10, 5),
                BackgroundColor = Color.White,
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 8,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Fill,
                MinimumHeightRequest = 40,
                Text = (string)new LanroTra.Localization.Localization { Localizationkey = "admin.ticketapp.ticketdependacy" }.ProvideValue(null),
                TextColor = themeColor,
                VerticalOptions = LayoutOptions.Start
            };
            DependencyMappingticketsbtn.Clicked += DependencyMappingticketsbtn_Clicked;
            switchGrid.Children.Add(DependencyMappingticketsbtn, 0, 0);

            DependencyOrderticketsbtn = new Button
            {
                Padding = new Thickness(10, 5),
                BackgroundColor = themeColor,
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 8,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Fill,
                MinimumHeightRequest = 40,
                Text = (string)new LanroTra.Localization.Localization { Localizationkey = "admin.ticketapp.orderdependacy" }.ProvideValue(null),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Start
            };
            DependencyOrderticketsbtn.Clicked += DependencyOrderticketsbtn_Clicked;
            switchGrid.Children.Add(DependencyOrderticketsbtn, 1, 0);

            contentGrid.Children.Add(switchGrid, 0, 2);

            // Dependency lists
            TicketDependencyPullToRefresh = new PullToRefreshLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                IsPullToRefreshEnabled = true,
                RefreshColor = themeColor
            };

            var listsGrid = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill
            };

            TDMLV = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Fill
            };
            TicketDependencyMappingListView = new ListView
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var mappingTemplateLoader = new DependencyMappingTemplate();
            var mappingTemplate = new DataTemplate(mappingTemplateLoader.LoadDataTemplate);
            mappingTemplateLoader.parentValues = new object[] { mappingTemplate, TicketDependencyMappingListView, TDMLV, listsGrid, TicketDependencyPullToRefresh, contentGrid, rootGrid, this };
            TicketDependencyMappingListView.ItemTemplate = mappingTemplate;
            TDMLV.Children.Add(TicketDependencyMappingListView);
            noresultfoundDMV = new Label
            {
                Margin = new Thickness(5),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                TextColor = Color.LightGray,
                VerticalOptions = LayoutOptions.Center
            };
            TDMLV.Children.Add(noresultfoundDMV);
            listsGrid.Children.Add(TDMLV);

            TDOLV = new Grid
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            TicketDependencyOrderListView = new ListView
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var orderTemplateLoader = new DependencyOrderTemplate { root = this };
            var orderTemplate = new DataTemplate(orderTemplateLoader.LoadDataTemplate);
            TicketDependencyOrderListView.ItemTemplate = orderTemplate;
            TDOLV.Children.Add(TicketDependencyOrderListView);
            noresultfoundDOV = new Label
            {
                Margin = new Thickness(5),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                TextColor = Color.LightGray,
                VerticalOptions = LayoutOptions.Center
            };
            TDOLV.Children.Add(noresultfoundDOV);
            listsGrid.Children.Add(TDOLV);

            TicketDependencyPullToRefresh.Content = listsGrid;
            contentGrid.Children.Add(TicketDependencyPullToRefresh, 0, 3);

            rootGrid.Children.Add(contentGrid);

            // Dimming overlay
            iosdrawereffect = new StackLayout
            {
                Margin = new Thickness(0, -50, 0, 0),
                BackgroundColor = Color.Black,
                IsVisible = false,
                Opacity = 0.5,
                Spacing = 0
            };
            rootGrid.Children.Add(iosdrawereffect, 0, 0);
            // MainPage looks the overlay up by name while the menu is open.
            ((INameScope)this).RegisterName("iosdrawereffect", iosdrawereffect);

            Content = rootGrid;
        }
    }
}
