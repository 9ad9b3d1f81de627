/*
 * Chooses the app's first page from saved properties, loads localization text from the server and
 * checks the network connection every three seconds. The constructor asks for localization from
 * the saved "host" or a fallback base URL, then picks a page: HostPage with no host, LoginPage
 * when "A.customer" or "authtoken" is missing or null, otherwise MainPage. CheckConnection shares
 * the connectionLost flag with itself across timer ticks. It pushes one popup when the connection
 * drops, then pops it and runs the same page rules when the connection returns.
 */
using LanroTra.Helper;
using LanroTra.Services;
using LanroTra.Views;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra
{
    public partial class App : Application
    {
        /// <summary>
        /// True from the tick that pushes the lost-connection popup until the tick that sees the
        /// network again, so each outage pushes and pops the popup only once.
        /// </summary>
        private bool connectionLost;
        /// <summary>
        /// Holds what IFileReadWrite.ReadData returns after getLocalization writes the downloaded
        /// list; it stays null until a download succeeds.
        /// </summary>
        public static Dictionary<string, string> LocalizationData { get; set; }
        public App()
        {
            // With no saved host, localization comes from the fallback base URL; otherwise it
            // comes from the stored host string.
            if (!Application.Current.Properties.ContainsKey("host"))
            {
                getLocalization("http://prelive.ticketing.example/");
            }
            else
            {
                getLocalization((Application.Current.Properties["host"]).ToString());
            }
            InitializeComponent();
            // Returning true makes the timer repeat, so the check runs every 3 seconds for as long
            // as the app lives.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                CheckConnection();
                return true;
            });

            if (Application.Current.Properties.ContainsKey("host") && (Application.Current.Properties["host"]).ToString() != null)
            {
                if (Application.Current.Properties.ContainsKey("A.customer") && Application.Current.Properties.ContainsKey("authtoken"))
                {
                    if (Application.Current.Properties["A.customer"] != null && Application.Current.Properties["authtoken"] != null)
                    {
                        // A logged-in user gets MainPage with HomePage as its Detail, wrapped in a
                        // NavigationPage so HomePage has a navigation stack.
                        var mainPage = new MainPage();
                        mainPage.Detail = new NavigationPage(new Views.HomePage());
                        this.MainPage = mainPage;
                    }
                    else
                    {
                        this.MainPage = new LoginPage();
                    }
                }
                else
                {
                    this.MainPage = new LoginPage();
                }
            }
            else
            {
                this.MainPage = new HostPage();
            }
        }
        protected override void OnStart()
        {
        }
        protected override void OnSleep()
        {
        }
        protected override void OnResume()
        {
        }

        private async void CheckConnection()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // Pushes the popup only on the first offline tick; later offline ticks just keep
                // the flag set.
                if (!connectionLost)
                {
                    LostConnectionPopup lostConnectionPopup = new LostConnectionPopup();
                    await PopupNavigation.Instance.PushAsync(lostConnectionPopup, true);
                }
                connectionLost = true;
            }
            else
            {
                if (connectionLost)
                {
                    // Clearing the flag before the awaits means a tick that runs while the popup
                    // is closing won't restore a second time.
                    connectionLost = false;
                    // The same routing rules as the constructor: a logged-in user keeps the
                    // current page and only loses the popup, while others are sent to LoginPage or
                    // HostPage.
                    if (Application.Current.Properties.ContainsKey("host") && (Application.Current.Properties["host"]).ToString() != null)
                    {
                        if (Application.Current.Properties.ContainsKey("A.customer") && Application.Current.Properties.ContainsKey("authtoken"))
                        {
                            if (Application.Current.Properties["A.customer"] != null && Application.Current.Properties["authtoken"] != null)
                            {
                                await PopupNavigation.Instance.PopAsync(true);
                            }
                            else
                            {
                                await PopupNavigation.Instance.PopAsync(true);
                                this.MainPage = new LoginPage();
                            }
                        }
                        else
                        {
                            await PopupNavigation.Instance.PopAsync(true);
                            this.MainPage = new LoginPage();
                        }
                    }
                    else
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                        this.MainPage = new HostPage();
                    }
                }
            }
        }
        /// <summary>
        /// Appends the API path straight onto url, so url must end with "/". It sends the saved
        /// languageId, or 3 when none is saved. It stores the response through IFileReadWrite,
        /// reloads it into LocalizationData and then saves the application properties.
        /// </summary>
        public async Task getLocalization(string url)
        {
            // Any exception from the download or the file step is swallowed, so LocalizationData
            // keeps its previous value.
            try
            {
                if (Application.Current.Properties.ContainsKey("languageId"))
                {
                    var languageId = Application.Current.Properties["languageId"];
                    CommonServices services = new CommonServices();
                    var data = await services.GetLocalizeList(url + $"ivision_api/InstalltionAPI/GetLocalizList/?languageId={languageId}&resourceName=admin.ticketapp");
                    IFileReadWrite.WriteData(data);
                    LocalizationData = IFileReadWrite.ReadData();
                    await Application.Current.SavePropertiesAsync();
                }
                else
                {
                    CommonServices services = new CommonServices();
                    var data = await services.GetLocalizeList(url + "ivision_api/InstalltionAPI/GetLocalizList/?languageId=3&resourceName=admin.ticketapp");
                    IFileReadWrite.WriteData(data);
                    LocalizationData = IFileReadWrite.ReadData();
                    await Application.Current.SavePropertiesAsync();

                }                
            }
            catch (Exception)
            {
            }
        }

    }
}
