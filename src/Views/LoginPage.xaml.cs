using System;
using System.Collections.Generic;
using LanroTra.Helper;
using LanroTra.Localization;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LanroTra.CustomStyles;
using LanroTra.CustomStyles1;
using LanroTra.Models;
using LanroTra.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage {
        public List<Obj> LanguageList { get; set; }

        public LoginPage() {
            InitializeComponent();
            // Anonymous types are read-only, so IsBusy can only change by replacing the whole
            // BindingContext. Every busy toggle on this page does that.
            this.BindingContext = new { IsBusy = false };
            // GetLanguages is async void. The constructor goes on before the list arrives, and
            // GetLanguages clears IsBusy when it finishes.
            GetLanguages();
            Assembly assembly = typeof(App).GetTypeInfo().Assembly;
            // Requires the assembly to carry an AssemblyFileVersion attribute. Otherwise
            // GetCustomAttribute returns null.
            string version = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
            versionLabel.Text = "V " + version;

            // The remembered password is kept in the platform's secure storage, whose GetAsync
            // does not need the UI thread, so waiting for it here cannot deadlock.
            string password = SecureStorage.GetAsync("userpassword").Result;
            if (Application.Current.Properties.ContainsKey("username") || password != null) {
                if (!string.IsNullOrEmpty(Application.Current.Properties["username"].ToString()) ||
                    !string.IsNullOrEmpty(password)) {
                    username.Text = Application.Current.Properties["username"].ToString();
                    userpassword.Text = password;
                    rememberMeCheckbox.Checked = true;
                }
                else {
                    username.Text = "";
                    userpassword.Text = "";
                    rememberMeCheckbox.Checked = false;
                }
            }
            else {
                username.Text = "";
                userpassword.Text = "";
                rememberMeCheckbox.Checked = false;
            }
        }

        /// <summary>
        /// Restores the form from the given model instead of the stored credentials. The version
        /// label is not set here.
        /// </summary>
        public LoginPage(LoginFormModel model) {
            InitializeComponent();
            this.BindingContext = new { IsBusy = false };
            GetLanguages();
            username.Text = model.UserName;
            userpassword.Text = model.Password;
            rememberMeCheckbox.Checked = model.RememberMe;
        }

        private async void gotohostpage_Button_Clicked(object sender, EventArgs e) {
            Application.Current.MainPage = new HostPage();
        }

        private void gotorecoverypage_Button_Clicked(object sender, EventArgs e) {
            // "host" must be set and must end with "/", since paths are appended directly. The
            // Properties indexer throws when the key is absent.
            string host = Application.Current.Properties["host"].ToString();
            string RestUrl = host + "passwordrecovery";
            Device.OpenUri(new Uri(RestUrl));
        }

        private async void loginbtn_Clicked(object sender, EventArgs e) {

            if (username.Text == null || username.Text == "") {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.usernamerequired"));
            }
            else if (userpassword.Text == null || userpassword.Text == "") {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.passwordrequired"));
            }
            else {
                // The remember-me choice is saved before sign-in, so it is kept even if sign-in
                // fails.
                this.BindingContext = new { IsBusy = true };
                if (rememberMeCheckbox.Checked) {
                    Application.Current.Properties["username"] = username.Text;
                    await SecureStorage.SetAsync("userpassword", userpassword.Text);
                    // Drops any copy under Properties so the password is held only in
                    // SecureStorage.
                    Application.Current.Properties.Remove("userpassword");
                    await Application.Current.SavePropertiesAsync();
                }
                else {
                    // Stored as "" rather than removed, so the key still exists and the
                    // parameterless constructor shows empty fields.
                    Application.Current.Properties["username"] = "";
                    SecureStorage.Remove("userpassword");
                    Application.Current.Properties.Remove("userpassword");
                    await Application.Current.SavePropertiesAsync();
                }

                string host = Application.Current.Properties["host"].ToString();
                string RestUrl = host + "ixteVio_api/Customer/SignIn/?Username=" + changeASCII(username.Text) + "&Password=" + changeASCII(userpassword.Text);
                CustomerServices services = new CustomerServices();
                LoginModel login = await services.CustomerLogin(RestUrl);

                // Success alone does not navigate: a token from CommonServices is also needed to
                // open the main page.
                if (login.Success) {
                    this.BindingContext = new { IsBusy = false };
                    CommonServices common = new CommonServices();
                    if (common.GetToken() != null) {
                        var mainPage = new MainPage();
                        mainPage.Detail = new NavigationPage(new HomePage());
                        Application.Current.MainPage = mainPage;
                    }
                    else {
                        DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
                    }
                }
                else { 
                    this.BindingContext = new { IsBusy = false };
                    DependencyService.Get<IMessage>().ShortAlert(login.Message);
                }
            }
        }


        /// <summary>
        /// Encodes each character as twice its UTF-16 code followed by "*", so "ab" (97, 98)
        /// becomes "194*196*". Empty text gives "". Null text throws.
        /// </summary>
        public string changeASCII(string text) {
            string txt = "";
            for (int a = 0; a < text.Length; a++) {
                txt = txt + (text[a] * 2).ToString() + "*";
            }
            return txt;
        }

        public async Task GetLocalizeList(int languageId) {
            CommonServices services = new CommonServices();
            string url = Application.Current.Properties["host"].ToString() + "ixtevio_api/InstalltionAPI/GetLocalizList/?languageId=" + languageId + "&&resourceName=admin.ticketapp";
            var data = await services.GetLocalizeList(url);
            // The data is written to file and read back, so App.LocalizationData holds what
            // ReadData returns.
            IFileReadWrite.WriteData(data);
            App.LocalizationData = IFileReadWrite.ReadData();
        }

        public async void GetLanguages() {
            this.BindingContext = new { IsBusy = true };
            CommonServices services = new CommonServices();
            string RestUrl = Application.Current.Properties["host"].ToString() + "ixtevio_api/InstalltionAPI/GetLanguages";
            var data = await services.GetAllLanguagesList(RestUrl);
            // On null data LanguageList keeps its previous value, which is null before the first
            // successful load.
            if (data != null) {
                LanguageList = new List<Obj>();
                foreach (var item in data.obj) {
                    Obj obj = new Obj() {
                        Id = item.Id,
                        Name = item.Name,
                        FlagImageFileName = Application.Current.Properties["host"].ToString() + "Content/Images/flags/" + item.FlagImageFileName.Replace("svg", "png"),
                        LanguageCulture = item.LanguageCulture,
                        UniqueSeoCode = item.UniqueSeoCode
                    };
                    // With no saved culture no item is marked selected, and the default name and
                    // flag are set again on every item.
                    if (Application.Current.Properties.ContainsKey("languageCulture")) {
                        if (Application.Current.Properties["languageCulture"].ToString() == item.LanguageCulture) {
                            obj.selected = true;
                            SelectedlanguageName.Text = item.Name;
                            SelectedlanguageFlag.Source = Application.Current.Properties["host"].ToString() + "Content/Images/flags/" + item.FlagImageFileName.Replace("svg", "png");
                        }
                    }
                    else {
                        SelectedlanguageName.Text = "Nederlands (NL)";
                        SelectedlanguageFlag.Source = Application.Current.Properties["host"].ToString() + "Content/Images/flags/nl.png";
                    }
                    LanguageList.Add(obj);
                }
                languageListView.ItemsSource = LanguageList;
            }
            this.BindingContext = new { IsBusy = false };
        }

        private async void Btn_Clicked(object sender, EventArgs e) {
            ImageButton btn = (ImageButton)sender;
            this.BindingContext = new { IsBusy = true };
            // The button carries the culture in AutomationId and the language id in
            // CommandParameter.
            Application.Current.Properties["languageCulture"] = btn.AutomationId;
            await Application.Current.SavePropertiesAsync();
            await GetLocalizeList(Convert.ToInt32(btn.CommandParameter));
            // A fresh LoginPage shows the new language. The next line only affects this page,
            // which has already been replaced.
            Application.Current.MainPage = new LoginPage();
            this.BindingContext = new { IsBusy = false };
        }

        private async void ChangeLanguage_Tapped(object sender, EventArgs e) {
            LoginFormModel model = new LoginFormModel() {
                UserName = username.Text,
                Password = userpassword.Text,
                RememberMe = rememberMeCheckbox.Checked
            };
            // LanguageList is null until languages load, so the popup gets an empty list then.
            LanguagePopUpPage popUpPage = new LanguagePopUpPage(new System.Collections.ObjectModel.ObservableCollection<Obj>(LanguageList ?? new List<Obj>()), model);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popUpPage, true);
        }

        private async void LanguageListView_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            Obj item = (Obj)e.SelectedItem;
            LanguagesListPopupView.IsVisible = false;
            CommonServices services = new CommonServices();
            string url = Application.Current.Properties["host"].ToString() + "ixtevio_api/InstalltionAPI/GetLocalizList/?languageId=" + item.Id + "&&resourceName=admin.ticketapp";
            var data = await services.GetLocalizeList(url);
            IFileReadWrite.WriteData(data);
            Dictionary<string, string> localizationData = IFileReadWrite.ReadData();
            if (localizationData != null) {
                App.LocalizationData = localizationData;
                SelectedlanguageName.Text = item.Name;
                SelectedlanguageFlag.Source = item.FlagImageFileName;
                Application.Current.Properties["languageCulture"] = item.LanguageCulture;
                Application.Current.Properties["languageId"] = item.Id;
                await Application.Current.SavePropertiesAsync();
                GetLanguages();
                // Rebuilds the XAML controls so they pick up the new App.LocalizationData.
                // GetLanguages resumes after its await and writes the selected name and flag onto
                // the rebuilt controls.
                InitializeComponent();
                this.BindingContext = new { IsBusy = false };
            }
            else {
                this.BindingContext = new { IsBusy = false };
            }
        }

        /// <summary>
        /// Lets tapping the label text toggle the checkbox.
        /// </summary>
        private async void RememberPasswordText_Clicked(object sender, EventArgs e) {
            if (rememberMeCheckbox.Checked) {
                rememberMeCheckbox.Checked = false;
            }
            else {
                rememberMeCheckbox.Checked = true;
            }
        }
    }
}
