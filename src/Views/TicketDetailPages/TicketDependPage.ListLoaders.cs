/*
 * Fills the ticket dependency screen with two lists: the tickets this ticket depends on, in order,
 * and its dependency mapping. Each loader awaits a DependencyController call for a ticket id and
 * shows its grid. It then either binds the returned Data to its ListView or hides the list and
 * shows a label with the server's Message. A null model leaves the controls as they were and
 * raises a short localized server-error alert. Both loaders end by clearing the shared
 * pull-to-refresh spinner.
 */
using System;
using System.Threading.Tasks;
using LanroTra.Helpers;
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.Services;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs;

namespace LanroTra.Views.TicketDetailPages
{
	public partial class TicketDependPage : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// Parses the page's XAML first, since FindByName looks names up in the scope that load
		/// creates; each string must match an x:Name in the markup or the field stays null.
		/// </summary>
		private void __InitComponentRuntime() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TicketDependPage));
			TitleLabel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "TitleLabel");
			infotabbutton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "infotabbutton");
			worklogbtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.PancakeView.PancakeView>(this, "worklogbtn");
			worklogtabbutton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "worklogtabbutton");
			DependencyMappingticketsbtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "DependencyMappingticketsbtn");
			DependencyOrderticketsbtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "DependencyOrderticketsbtn");
			TicketDependencyPullToRefresh = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Refractored.XamForms.PullToRefresh.PullToRefreshLayout>(this, "TicketDependencyPullToRefresh");
			TDMLV = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "TDMLV");
			TicketDependencyMappingListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "TicketDependencyMappingListView");
			noresultfoundDMV = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "noresultfoundDMV");
			TDOLV = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "TDOLV");
			TicketDependencyOrderListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "TicketDependencyOrderListView");
			noresultfoundDOV = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "noresultfoundDOV");
			iosdrawereffect = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "iosdrawereffect");
		}

		/// <summary>
		/// Loads the depending-order list for ticket id; the mapping loader below follows the same
		/// steps with its own grid, list and label.
		/// </summary>
		private async Task GetTicketDependingOrder(int id)
		{
			TicketDependencyModel model = await DependencyController.GetAllTicketDependingOrderList(id);
			// A null model skips all visibility changes, so TDOLV keeps whatever state it had
			// before and only the alert is shown.
			if (model != null)
			{
				TDOLV.IsVisible = true;
				if (model.Data != null)
				{
					TicketDependencyOrderListView.IsVisible = true;
					noresultfoundDOV.IsVisible = false;
					// The list is stored in TicketDependingOrder as well as bound, so the field
					// and the view hold the same collection.
					TicketDependingOrder = model.Data;
					TicketDependencyOrderListView.ItemsSource = TicketDependingOrder;
				}
				else
				{
					TicketDependencyOrderListView.IsVisible = false;
					noresultfoundDOV.IsVisible = true;
					noresultfoundDOV.Text = model.Message;
					// A string enumerates its characters, so an empty string gives the view zero
					// items and clears rows left from an earlier load.
					TicketDependencyOrderListView.ItemsSource = "";
				}
			}
			else
			{
				DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
			}
			// Reached on every path that returns, including the alert path; whichever loader
			// finishes clears the spinner both of them share.
			TicketDependencyPullToRefresh.IsRefreshing = false;
		}

		private async Task GetTicketDependencyMapping(int id)
		{
			TicketDependencyModel model = await DependencyController.GetAllTicketDependencyMappingList(id);
			if (model != null)
			{
				TDMLV.IsVisible = true;
				if (model.Data != null)
				{
					TicketDependencyMappingListView.IsVisible = true;
					noresultfoundDMV.IsVisible = false;
					TicketDependencyMapping = model.Data;
					TicketDependencyMappingListView.ItemsSource = TicketDependencyMapping;
				}
				else
				{
					TicketDependencyMappingListView.IsVisible = false;
					noresultfoundDMV.IsVisible = true;
					noresultfoundDMV.Text = model.Message;
					TicketDependencyMappingListView.ItemsSource = "";
				}
			}
			else
			{
				// Uses the same resource key as the order loader's alert, so both failures show
				// identical text.
				DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
			}
			TicketDependencyPullToRefresh.IsRefreshing = false;
		}
	}
}
