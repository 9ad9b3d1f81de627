using System.Threading.Tasks;
using LanroTra.Models;
using LanroTra.Services;
using Xamarin.Forms;

namespace LanroTra.Helpers
{
	/// <summary>
	/// The server calls of the dependency page. Each answers the server's model, or null when no
	/// usable response arrived; the page's loaders show it.
	/// </summary>
	public static class DependencyController
	{
		public static async Task<TicketDependencyModel> GetAllTicketDependingOrderList(int id)
		{
			var restClient = new RestClient<TicketDependencyModel>();
			// Needs a "host" entry in the application properties; the URL is that host followed by
			// the API path, so the host value must end with a slash.
			string url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/TicketDependingOrderList/?ticketId=" + id.ToString();
			ResultWrapper<TicketDependencyModel> result = await restClient.Get(url);
			return result.Data;
		}

		public static async Task<TicketDependencyModel> GetAllTicketDependencyMappingList(int id)
		{
			var restClient = new RestClient<TicketDependencyModel>();
			string url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/TicketDependencyMappingList/?ticketId=" + id.ToString();
			ResultWrapper<TicketDependencyModel> result = await restClient.Get(url);
			return result.Data;
		}
	}
}
