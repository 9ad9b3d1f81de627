/*
 * Shows a ticket's dependencies as two alternative lists, depending orders and dependency
 * mappings, switched by two buttons that swap theme colours and reload the chosen list. The
 * ShowsDependingOrders flag remembers which list is current, so a pull-to-refresh reloads that
 * same list. OnAppearing sets the flag back to the depending-order list each time the page shows.
 * The other tab buttons push sibling detail pages with the same ticket model, and every back
 * action returns to the navigation root.
 */
using LanroTra.Helpers;
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views.TicketDetailPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketDependPage : ContentPage
    {
        /// <summary>
        /// Copied from the model's Id in the constructor and passed to every list reload.
        /// </summary>
        int ticketId;
        bool ShowsDependingOrders;
        /// <summary>
        /// Kept so that the tab buttons can hand the same ticket to the pages they open.
        /// </summary>
        TicketDetailModel TicketDetailModel;
        public List<Dependency> TicketDependencyMapping { get; set; }
        public List<Dependency> TicketDependingOrder { get; set; }

        public TicketDependPage(TicketDetailModel TicketDetail)
        {
            try
            {
                BindingContext = new TicketDependPageViewModel();
                InitializeComponent();
                TicketDetailModel = TicketDetail;
                // The title is the localized prefix, a " | " separator and the ticket's
                // UniqueNumber.
                TitleLabel.Text = Localization.Localization.GetString("admin.ticketapp.ticketdetailtittle") + " | " + TicketDetail.UniqueNumber;
                ticketId = TicketDetail.Id;
                // The work-log tab shows only when the ticket's ManageWorkLog is true.
                worklogbtn.IsVisible = TicketDetail.ManageWorkLog;
                // The refresh command is assigned in code and dispatches on ShowsDependingOrders
                // when the user pulls down.
                TicketDependencyPullToRefresh.RefreshCommand = new Command(async () => await ExecuteRefreshCommand());
            }
            catch (Exception)
            {

            }
        }
        protected async override void OnAppearing()
        {
            // Every time the page appears it returns to the depending-order list, even if the
            // mapping list was showing before.
            ShowsDependingOrders = true;
            await GetAllTicketDependingOrderList(ticketId);
        }
        /// <summary>
        /// The visibility is set only after the load has been awaited, so the depending-order list
        /// appears once its data is in.
        /// </summary>
        private async Task GetAllTicketDependingOrderList(int id)
        {
            await GetTicketDependingOrder(id);
            TDOLV.IsVisible = true;
            TDMLV.IsVisible = false;
        }
        /// <summary>
        /// This mirrors GetAllTicketDependingOrderList: it awaits the mapping load, then shows
        /// TDMLV and hides TDOLV.
        /// </summary>
        private async Task GetAllTicketDependencyMappingList(int id)
        {
            await GetTicketDependencyMapping(id);
            TDOLV.IsVisible = false;
            TDMLV.IsVisible = true;
        }
        private async void DependencyMappingticketsbtn_Clicked(object sender, EventArgs e)
        {
            // The flag and visibility are set before the await, so the list switches at once and a
            // refresh started during the load targets the mapping list.
            ShowsDependingOrders = false;
            TDOLV.IsVisible = false;
            TDMLV.IsVisible = true;
            // The selected button gets the ThemeColor resource as its fill with white text, and
            // the other button gets the inverse.
            DependencyMappingticketsbtn.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            DependencyMappingticketsbtn.TextColor = Color.White;
            DependencyOrderticketsbtn.BackgroundColor = Color.White;
            DependencyOrderticketsbtn.TextColor = (Color)Application.Current.Resources["ThemeColor"];
            await GetAllTicketDependencyMappingList(ticketId);
        }
        private async void DependencyOrderticketsbtn_Clicked(object sender, EventArgs e)
        {
            // This mirrors the mapping button, switching the flag, the lists and the colours to
            // the depending-order side.
            ShowsDependingOrders = true;
            TDMLV.IsVisible = false;
            TDOLV.IsVisible = true;
            DependencyMappingticketsbtn.BackgroundColor = Color.White;
            DependencyMappingticketsbtn.TextColor = (Color)Application.Current.Resources["ThemeColor"];
            DependencyOrderticketsbtn.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
            DependencyOrderticketsbtn.TextColor = Color.White;
            await GetAllTicketDependingOrderList(ticketId);
        }

        private async Task ExecuteRefreshCommand()
        {

            // ShowsDependingOrders picks which list a pull-to-refresh reloads: true reloads the
            // depending-order list, false the dependency-mapping list.
            if (ShowsDependingOrders)
            {
                await GetAllTicketDependingOrderList(ticketId);
            }
            else
            {
                await GetAllTicketDependencyMappingList(ticketId);
            }

        }
        private async void infotabbutton_Clicked(object sender, EventArgs e)
        {
            // The false argument pushes the page without animation. The page receives the same
            // ticket model.
            await Navigation.PushAsync(new TicketDetailPage(TicketDetailModel),false);
        }

        private async void worklogtabbutton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TicketWorkLogPage(TicketDetailModel),false);
        }

        private async void commenttabbutton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TicketCommentPage(TicketDetailModel),false);
        }

        private void dependencytabbutton_Clicked(object sender, EventArgs e)
        {

        }
        private async void backbutton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
        /// <summary>
        /// Returning true marks the hardware back press as handled, which suppresses the default
        /// one-page pop. The stack goes back to the root instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopToRootAsync();
            return true;
        }

        /// <summary>
        /// Like backbutton_Clicked, this returns to the navigation root.
        /// </summary>
        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();
        }
    }
}
