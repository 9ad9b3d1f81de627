/*
 * Shows a list of languages in a popup. Picking one downloads that language's localization list
 * from the stored host, writes it to storage, and reads it back. If the read succeeds, the
 * language is applied and saved. The page then closes and the login page is rebuilt; tapping close
 * only dismisses the popup.
 */
using LanroTra.Helper;
using LanroTra.Models;
using LanroTra.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LanguagePopUpPage

	{
        /// <summary>
        /// Only the two-argument constructor sets this, so it is null otherwise. It is still passed
        /// on to the new LoginPage.
        /// </summary>
        LoginFormModel loginFormModel;

        public LanguagePopUpPage(ObservableCollection<Obj> languagesList)
		{
			InitializeComponent();
            this.listview.ItemsSource = languagesList;

        }

        public LanguagePopUpPage(ObservableCollection<Obj> languagesList, LoginFormModel model)
        {
            InitializeComponent();
            this.listview.ItemsSource = languagesList;
            this.loginFormModel = model;
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Obj;
            CommonServices _common = new CommonServices();
            string url = Application.Current.Properties["host"].ToString() + "ixtevio_api/InstalltionAPI/GetLocalizList/?languageId=" + item.Id + "&&resourceName=admin.ticketapp";

            var data = await _common.GetLocalizeList(url);

            IFileReadWrite.WriteData(data);
            var dataDictionary = LanroTra.Helper.IFileReadWrite.ReadData();

            // When the read-back gives null, the previous language settings stay, but the popup
            // still closes and login reloads.
            if (dataDictionary != null)
            {
                App.LocalizationData = dataDictionary;
                Application.Current.Properties["languageCulture"] = item.LanguageCulture;
                Application.Current.Properties["languageId"] = item.Id;
                // Persists the culture and id so they outlast an app restart.
                await Application.Current.SavePropertiesAsync();
            }
            await PopupNavigation.Instance.PopAsync(true);
            // Replacing MainPage rebuilds the login screen, so its text picks up the new
            // LocalizationData.
            Application.Current.MainPage = new LoginPage(loginFormModel);


        }

        private async void ClosePopuptap(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
