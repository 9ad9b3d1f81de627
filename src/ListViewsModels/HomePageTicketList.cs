/*
 * Plain row data for the home page ticket list, with times kept as display strings.
 */
namespace LanroTra.ListViewsModels
{
	public class HomePageTicketList
	{
		public int Id { get; set; }
		public string SearchCompanyName { get; set; }
		public string AddressName { get; set; }
		public string Subject { get; set; }
		public string StartTime { get; set; }
		public string EndTime { get; set; }
		public string PriorityName { get; set; }
	}
}
