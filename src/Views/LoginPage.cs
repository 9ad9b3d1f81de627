/*
 * Builds the login screen in code: username and password entries, a language row with a language
 * popup list that starts hidden, a remember-password checkbox, and a busy overlay bound to the
 * view model's IsBusy.
 */
using Xamarin.Forms;
using LanroTra.Behaviors;
using LanroTra.CustomStyles;
using LanroTra.CustomStyles1;
using LanroTra.ViewModels;

namespace LanroTra.Views {
    public partial class LoginPage : ContentPage {
        private Image gotologin;
        private CustomEntryWht username;
        private CustomEntryWht userpassword;
        /// <summary>
        /// Both validators feed the sign-in button's MultiTrigger, so the button stays disabled and
        /// light gray until each one reports IsValid as true.
        /// </summary>
        private ExpenseValueBehaviour usernameValidator;
        private ExpenseValueBehaviour passwordValidator;
        private StackLayout languageListArea;
        private Label SelectedlanguageName;
        private Label versionLabel;
        private CustomImage SelectedlanguageFlag;
        private XLabs.Forms.Controls.CheckBox rememberMeCheckbox;
        private CustomFrame BTN_BGColor;
        private ListView languageListView;
        private ContentView LanguagesListPopupView;

        private void InitializeComponent() {
            string Translate(string key) =>
                (string)new global::LanroTra.Localization.Localization { Localizationkey = key }.ProvideValue(null);

            Grid CreateFieldGrid() {
                var fieldGrid = new Grid {
                    ColumnSpacing = 0,
                    MinimumWidthRequest = 300,
                    RowSpacing = 0,
                    WidthRequest = 500
                };
                fieldGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                fieldGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                fieldGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                return fieldGrid;
            }

            StackLayout CreateIconArea(View icon) {
                var iconArea = new StackLayout {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(iconArea, 0);
                Grid.SetColumn(iconArea, 0);
                iconArea.Children.Add(icon);
                return iconArea;
            }

            Image CreateFieldIcon(string source) {
                return new Image {
                    Margin = new Thickness(5),
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    MinimumHeightRequest = 25,
                    MinimumWidthRequest = 25,
                    Source = source,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 25
                };
            }

            BoxView CreateSeparator() {
                var separator = new BoxView {
                    BackgroundColor = Color.White,
                    HeightRequest = 0.5
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumn(separator, 0);
                Grid.SetColumnSpan(separator, 2);
                return separator;
            }

            Color themeColor = (Color)Application.Current.Resources["ThemeColor"];

            SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = themeColor;
            Icon = "home_icon.png";
            BindingContext = new LoginPageViewModel();

            var scrollView = new ScrollView();

            var mainGrid = new Grid {
                BackgroundColor = themeColor,
                Padding = Device.RuntimePlatform == Device.Android ? new Thickness(0, 20, 0, 0) : new Thickness(0)
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            // Settings icon in the top bar
            var topBar = new StackLayout {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(topBar, 0);
            var settingsArea = new StackLayout {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 60
            };
            gotologin = new Image {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = true,
                Source = "setting_icon",
                WidthRequest = 40
            };
            Grid.SetRow(gotologin, 0);
            Grid.SetColumn(gotologin, 1);
            var settingsTap = new TapGestureRecognizer();
            settingsTap.Tapped += gotohostpage_Button_Clicked;
            gotologin.GestureRecognizers.Add(settingsTap);
            settingsArea.Children.Add(gotologin);
            topBar.Children.Add(settingsArea);
            mainGrid.Children.Add(topBar);

            // Main content
            var contentArea = new StackLayout {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(contentArea, 1);
            var contentGrid = new Grid();
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerArea = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(headerArea, 0);
            var logoGrid = new Grid();
            logoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            logoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            logoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var logo = new Image {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                Source = "Melnotor_Logo_Full_SizeTwo.png",
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(logo, 0);
            Grid.SetColumn(logo, 1);
            logoGrid.Children.Add(logo);
            var titleArea = new StackLayout { Padding = new Thickness(50, 5, 50, 30) };
            Grid.SetRow(titleArea, 1);
            Grid.SetColumn(titleArea, 0);
            Grid.SetColumnSpan(titleArea, 3);
            var titleLabel = new Label {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                MaxLines = 1,
                Text = Translate("admin.ticketapp.logintoyouraccount"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            titleArea.Children.Add(titleLabel);
            logoGrid.Children.Add(titleArea);
            headerArea.Children.Add(logoGrid);
            contentGrid.Children.Add(headerArea);

            var formArea = new StackLayout {
                Padding = new Thickness(50, 0),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(formArea, 1);

            // User name
            var usernameGrid = CreateFieldGrid();
            usernameGrid.Children.Add(CreateIconArea(CreateFieldIcon("loginUser")));
            username = new CustomEntryWht {
                BackgroundColor = Color.Transparent,
                FontSize = 17,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                Placeholder = Translate("admin.ticketapp.signinemailplacehoder"),
                PlaceholderColor = Color.FromRgb(222, 97, 104),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(username, 0);
            Grid.SetColumn(username, 1);
            username.SetValue(CustomEntry.BorderColorProperty, Color.Transparent);
            username.SetValue(CustomEntry.BorderWidthProperty, 0);
            username.SetValue(CustomEntry.CornerRadiusProperty, 0d);
            username.SetValue(CustomEntry.IsCurvedCornersEnabledProperty, true);
            usernameValidator = new ExpenseValueBehaviour();
            username.Behaviors.Add(usernameValidator);
            usernameGrid.Children.Add(username);
            usernameGrid.Children.Add(CreateSeparator());
            formArea.Children.Add(usernameGrid);

            // Password
            var passwordGrid = CreateFieldGrid();
            passwordGrid.Children.Add(CreateIconArea(CreateFieldIcon("lockpassword")));
            userpassword = new CustomEntryWht {
                BackgroundColor = Color.Transparent,
                FontSize = 17,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                IsPassword = true,
                Placeholder = Translate("admin.ticketapp.signinpasswordplacehoder"),
                PlaceholderColor = Color.FromRgb(222, 97, 104),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(userpassword, 0);
            Grid.SetColumn(userpassword, 1);
            userpassword.SetValue(CustomEntry.BorderColorProperty, Color.Transparent);
            userpassword.SetValue(CustomEntry.BorderWidthProperty, 0);
            userpassword.SetValue(CustomEntry.CornerRadiusProperty, 0d);
            userpassword.SetValue(CustomEntry.IsCurvedCornersEnabledProperty, true);
            passwordValidator = new ExpenseValueBehaviour();
            userpassword.Behaviors.Add(passwordValidator);
            passwordGrid.Children.Add(userpassword);
            passwordGrid.Children.Add(CreateSeparator());
            formArea.Children.Add(passwordGrid);

            // Language selection
            languageListArea = new StackLayout {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            var languageTap = new TapGestureRecognizer();
            languageTap.Tapped += ChangeLanguage_Tapped;
            languageListArea.GestureRecognizers.Add(languageTap);
            var languageGrid = CreateFieldGrid();
            var translateIcon = new CustomImage {
                Margin = new Thickness(5),
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 25,
                MinimumWidthRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            };
            translateIcon.SetValue(global::FFImageLoading.Forms.CachedImage.SourceProperty, new global::FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("translate.png"));
            languageGrid.Children.Add(CreateIconArea(translateIcon));
            var selectedLanguageArea = new StackLayout {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(selectedLanguageArea, 0);
            Grid.SetColumn(selectedLanguageArea, 1);
            SelectedlanguageName = new Label {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 17,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            selectedLanguageArea.Children.Add(SelectedlanguageName);
            SelectedlanguageFlag = new CustomImage {
                Margin = new Thickness(10),
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            selectedLanguageArea.Children.Add(SelectedlanguageFlag);
            languageGrid.Children.Add(selectedLanguageArea);
            languageListArea.Children.Add(languageGrid);
            formArea.Children.Add(languageListArea);
            formArea.Children.Add(CreateSeparator());

            // Remember password
            var rememberGrid = CreateFieldGrid();
            rememberMeCheckbox = new global::XLabs.Forms.Controls.CheckBox {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = Device.RuntimePlatform == Device.Android
                    ? new Thickness(-5, -0.5, 0, 0)
                    : Device.RuntimePlatform == Device.iOS ? new Thickness(-7.3, 0, 0, 0) : new Thickness(0)
            };
            rememberMeCheckbox.SetValue(global::XLabs.Forms.Controls.CheckBox.TextColorProperty, Color.White);
            var checkboxFrame = new Frame {
                Margin = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 3,
                HasShadow = false,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Fill,
                MinimumHeightRequest = 22,
                MinimumWidthRequest = 22,
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 22,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(2) : new Thickness(0),
                Content = rememberMeCheckbox
            };
            rememberGrid.Children.Add(CreateIconArea(checkboxFrame));
            var rememberPasswordLabel = new Label {
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 17,
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("admin.ticketapp.rememberpassword"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(rememberPasswordLabel, 0);
            Grid.SetColumn(rememberPasswordLabel, 1);
            var rememberPasswordTap = new TapGestureRecognizer();
            rememberPasswordTap.Tapped += RememberPasswordText_Clicked;
            rememberPasswordLabel.GestureRecognizers.Add(rememberPasswordTap);
            rememberGrid.Children.Add(rememberPasswordLabel);
            formArea.Children.Add(rememberGrid);

            // Sign-in button, enabled once both fields are valid
            var loginArea = new StackLayout {
                Padding = new Thickness(0, 0),
                HorizontalOptions = LayoutOptions.Fill
            };
            var loginButton = new CustomButton {
                Margin = new Thickness(0),
                BackgroundColor = Color.LightGray,
                BorderWidth = 0,
                CornerRadius = 8,
                IsEnabled = false,
                Text = Translate("admin.ticketapp.signinbtn"),
                TextColor = Color.White,
                WidthRequest = 100
            };
            loginButton.Clicked += loginbtn_Clicked;
            var loginTrigger = new MultiTrigger(typeof(CustomButton));
            loginTrigger.Conditions.Add(new BindingCondition {
                Binding = new Binding("IsValid", source: usernameValidator),
                Value = true
            });
            loginTrigger.Conditions.Add(new BindingCondition {
                Binding = new Binding("IsValid", source: passwordValidator),
                Value = true
            });
            loginTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = true });
            loginTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            loginButton.Triggers.Add(loginTrigger);
            BTN_BGColor = new CustomFrame {
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(0),
                CornerRadius = 8,
                EndColor = Color.FromRgb(220, 3, 117),
                HasShadow = false,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                Radius = 8,
                StartColor = Color.FromRgb(99, 79, 250),
                Content = loginButton
            };
            loginArea.Children.Add(BTN_BGColor);
            formArea.Children.Add(loginArea);

            // Password recovery
            var recoveryArea = new StackLayout {
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var recoveryLabel = new Label {
                FontSize = 17,
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate("admin.ticketapp.gotorecoverypage"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            var recoveryTap = new TapGestureRecognizer();
            recoveryTap.Tapped += gotorecoverypage_Button_Clicked;
            recoveryLabel.GestureRecognizers.Add(recoveryTap);
            recoveryArea.Children.Add(recoveryLabel);
            formArea.Children.Add(recoveryArea);

            // Version
            var versionArea = new StackLayout {
                Padding = new Thickness(5),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(versionArea, 2);
            versionLabel = new Label {
                Margin = new Thickness(5),
                FontSize = 12,
                TextColor = themeColor
            };
            versionArea.Children.Add(versionLabel);
            formArea.Children.Add(versionArea);

            contentGrid.Children.Add(formArea);
            contentArea.Children.Add(contentGrid);
            mainGrid.Children.Add(contentArea);

            // Language list popup
            languageListView = new ListView {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                RowHeight = 50,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            languageListView.ItemSelected += LanguageListView_ItemSelected;
            var languageListStack = new StackLayout {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            LanguagesListPopupView = new ContentView {
                Padding = new Thickness(10, 0),
                IsVisible = false,
                Content = languageListStack
            };
            Grid.SetRow(LanguagesListPopupView, 1);
            AbsoluteLayout.SetLayoutBounds(LanguagesListPopupView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(LanguagesListPopupView, AbsoluteLayoutFlags.All);
            languageListView.ItemTemplate = CreateLanguageItemTemplate();
            languageListStack.Children.Add(languageListView);
            mainGrid.Children.Add(LanguagesListPopupView);

            // Busy indicator
            var busyGrid = new Grid();
            Grid.SetRow(busyGrid, 1);
            busyGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            var progressView = new AppProgressView {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            progressView.SetValue(AppProgressView.IsRunningProperty, true);
            busyGrid.Children.Add(progressView);
            mainGrid.Children.Add(busyGrid);

            scrollView.Content = mainGrid;
            Content = scrollView;
        }
    }
}
