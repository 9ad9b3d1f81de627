/*
 * Runs the app's drawer navigation. The constructor shows a home page in the detail area, loads
 * the logged-in customer's name, avatar and function into an anonymous binding context, and
 * watches the drawer's open state. Menu selections and taps either replace the detail with a new
 * navigation page, or call the logout endpoint; on success they clear the stored auth properties,
 * save them and make the login page the main page. Every request URL starts with the "host"
 * application property, which must exist before this page is built.
 */
using System;
using LanroTra.CustomStyles;
using LanroTra.Models;
using LanroTra.MenuItems;
using LanroTra.Services;
using LanroTra.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
            Detail = new NavigationPage(new HomePage());
            MasterBehavior = MasterBehavior.Popover;
            // userInfo is async void and not awaited, so the constructor returns before the
            // binding context is set, and the bindings stay empty until the request finishes.
            userInfo();
            this.IsPresentedChanged += MainPage_IsPresentedChanged;
        }

        public async void userInfo()
        {
            var webapiconnect = Application.Current.Properties["host"].ToString();
            string applicationURI = webapiconnect + "ixteVio_api/Customer/GetLoginCustomerCredentials";
            CustomerServices cs = new CustomerServices();
            var loginresponsemodel = await cs.CustomerInfo(applicationURI);
            if (loginresponsemodel != null)
            {
                // An empty avatar URL is replaced with the bundled placeholder image, but a null
                // one is left as it is.
                if (loginresponsemodel.AvatarUrl == "")
                {
                    loginresponsemodel.AvatarUrl = "avatar_placeholder.png";
                }
                this.BindingContext = new
                {
                    Text = loginresponsemodel.EmployeeFullName,
                    Image = loginresponsemodel.AvatarUrl,
                    Header = loginresponsemodel.Function,
                };
            }
            else
            {
                // When no customer data comes back, empty strings keep the bound header, text and
                // image blank.
                this.BindingContext = new
                {
                    Text = "",
                    Image = "",
                    Header = "",
                };
            }
        }
        private async void onMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            MasterPageItems master = (MasterPageItems)e.SelectedItem;
            Type page = master.TargetType;
            Type logout = typeof(LoginPage);
            // The logout menu item is recognised by its target type being the login page, not by
            // its id.
            if (master.TargetType == logout)
            {
                string applicationURI = Application.Current.Properties["host"].ToString() + "ixteVio_api/Customer/logout";
                CustomerServices cs = new CustomerServices();
                var response = await cs.CustomerLogout(applicationURI);
                // If logout fails, the stored credentials stay and only the drawer closes, so the
                // user remains on the current detail page.
                if (response.Success)
                {
                    Application.Current.Properties["MELNOTOR.AUTH"] = null;
                    Application.Current.Properties["A.customer"] = null;
                    Application.Current.Properties["authtoken"] = null;
                    Application.Current.Properties["authtokenexpire"] = null;
                    // Saving persists the cleared entries, so a restart does not bring the old
                    // session back.
                    await Application.Current.SavePropertiesAsync();
                    Application.Current.MainPage = new LoginPage();

                }

                IsPresented = false;
            }
            else if(master.id == 2)
            {
                Detail = new NavigationPage(new HomePage("Storingsdienst"));
                IsPresented = false;
            }
            else
            {
                // Activator needs a public parameterless constructor on the target type, and the
                // cast fails unless that type is a Page.
                Detail = new NavigationPage((Page)Activator.CreateInstance(page));
                IsPresented = false;
            }

        }
        private void scheduledMenuTap(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new HomePage());
            IsPresented = false;
        }
        private void notscheduledMenuTap(object sender, EventArgs e)
        {
            Detail = new NavigationPage(new HomePage("Storingsdienst"));
            IsPresented = false;
        }
        /// <summary>
        /// Repeats the logout sequence from the menu handler, so any change to the cleared keys
        /// must be made in both places.
        /// </summary>
        private async void logoutMenuTap(object sender, EventArgs e)
        {
            string applicationURI = Application.Current.Properties["host"].ToString() + "ixteVio_api/Customer/logout";
            CustomerServices cs = new CustomerServices();
            var response = await cs.CustomerLogout(applicationURI);
            if (response.Success)
            {
                Application.Current.Properties["MELNOTOR.AUTH"] = null;
                Application.Current.Properties["A.customer"] = null;
                Application.Current.Properties["authtoken"] = null;
                Application.Current.Properties["authtokenexpire"] = null;
                await Application.Current.SavePropertiesAsync();
                Application.Current.MainPage = new LoginPage();

            }
            IsPresented = false;
        }

        private void MainPage_IsPresentedChanged(object sender, EventArgs e)
        {
            try
            {
                var master = (MainPage)sender;
                var navigationPage = master.Detail as NavigationPage;
                var currentPage = navigationPage.CurrentPage;
                // On iOS only, a StackLayout named "iosdrawereffect" on the current page is shown
                // while the drawer is open and hidden when it closes.
                if (Device.OS == TargetPlatform.iOS)
                {
                    if (master.IsPresented)
                    {
                        currentPage.FindByName<StackLayout>("iosdrawereffect").IsVisible = true;
                    }
                    else
                    {
                        currentPage.FindByName<StackLayout>("iosdrawereffect").IsVisible = false;
                    }
                }
            }catch(Exception ex)
{
    // If the detail is not a NavigationPage or the current page has no such layout, the
    // exception's message is shown as a long alert and not rethrown.
    DependencyService.Get<IMessage>().LongAlert(ex.Message);
}
        }
    }
}
