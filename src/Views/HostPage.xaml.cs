/*
 * Lets the user point the app at a server: it asks for a hostname, calls a GetDomain endpoint on
 * it over plain HTTP, and on success stores the returned domain as the "host" application
 * property. It then clears saved credentials, loads localization for that domain and replaces the
 * main page with LoginPage. The link straight to login is shown only when a non-empty host is
 * already stored. Each label and alert uses a localized string, with an English fallback under the
 * rule described in the constructor.
 */
using System;
using System.Text;
using LanroTra.Models;
using LanroTra.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HostPage : ContentPage
    {
        public HostPage()
        {
            InitializeComponent();
           
            IsBusy.IsVisible = false;
            // The login link's visibility is decided first because the text fallbacks below depend
            // on it.
            if (Application.Current.Properties.ContainsKey("host"))
            {
                if (!string.IsNullOrEmpty(Application.Current.Properties["host"].ToString()))
                {
                    gotologin.IsVisible = true;
                }
                else
                {
                    gotologin.IsVisible = false;
                }
            }
            else
            {
                gotologin.IsVisible = false;
            }

            // GetString returning its own key means no translation exists; the English default is
            // used only when no host is stored, otherwise whatever GetString returned is shown.
            HostEntry.Placeholder = Localization.Localization.GetString("admin.ticketapp.enterhostname") == "admin.ticketapp.enterhostname" && gotologin.IsVisible == false ? "Enter hostname" : Localization.Localization.GetString("admin.ticketapp.enterhostname");
            HostEntryLabel.Text = Localization.Localization.GetString("admin.ticketapp.hostname") == "admin.ticketapp.hostname" && gotologin.IsVisible == false ? "Enter hostname" : Localization.Localization.GetString("admin.ticketapp.hostname");
            hostbtn.Text = Localization.Localization.GetString("admin.ticketapp.connect") == "admin.ticketapp.connect" && gotologin.IsVisible == false ? "Connect" : Localization.Localization.GetString("admin.ticketapp.connect");
        }

        private async void hostbtn_Button_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(HostEntry.Text))
            {
                IsBusy.IsVisible = true;
                string url = "http://" + HostEntry.Text.Trim() + "/ixteVio_api/InstalltionAPI/GetDomain";
                CommonServices services = new CommonServices();
                var result = await services.GetDomain(url);
                if (result != null)
                {
                    if (result.Success)
                    {
                        // The domain stored is the one the server returns in Message, not the text
                        // the user typed.
                        Application.Current.Properties["host"] = result.Message;
                        // The username is blanked and the password is removed from both secure
                        // storage and properties, so login for the new host starts without old
                        // credentials.
                        Application.Current.Properties["username"] = "";
                        SecureStorage.Remove("userpassword");
                        Application.Current.Properties.Remove("userpassword");
                        await Application.Current.SavePropertiesAsync();
                        // Localization for the new domain is loaded before LoginPage is built, so
                        // that page's strings come from it.
                        await ((App)Application.Current).getLocalization(result.Message);
                        IsBusy.IsVisible = false;
                        Application.Current.MainPage = new LoginPage();
                    }
                    else
                    {
                        // An unsuccessful reply and a null result end the same way, with the busy
                        // indicator hidden and a long alert.
                        IsBusy.IsVisible = false;
                        var message = Localization.Localization.GetString("admin.ticketapp.invalidhost") == "admin.ticketapp.invalidhost" && gotologin.IsVisible == false ? "Invalid host" : Localization.Localization.GetString("admin.ticketapp.invalidhost");
                        DependencyService.Get<IMessage>().LongAlert(message);
                    }
                }
                else
                {
                    IsBusy.IsVisible = false;
                    var message = Localization.Localization.GetString("admin.ticketapp.invalidhost") == "admin.ticketapp.invalidhost" && gotologin.IsVisible == false ? "Invalid host" : Localization.Localization.GetString("admin.ticketapp.invalidhost");
                    DependencyService.Get<IMessage>().LongAlert(message);
                }
            }
            else
            {
                // Empty input sends no request and leaves the busy indicator untouched.
                var message = Localization.Localization.GetString("admin.ticketapp.emptyhost") == "admin.ticketapp.emptyhost" && gotologin.IsVisible == false ? "Host Feild Is Empty" : Localization.Localization.GetString("admin.ticketapp.emptyhost");
                DependencyService.Get<IMessage>().ShortAlert(message);
            }
        }

        private async void GotoLogin_TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // No check is made here; the link is visible only when a host was stored.
            Application.Current.MainPage = new LoginPage();
        }

        private async  void credential_TextChange(object sender, EventArgs e)
        {
        }
    }
}
