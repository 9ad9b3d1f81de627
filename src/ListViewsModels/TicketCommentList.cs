/*
 * A flat comment row for list display. Unlike TicketComment it has no attachments, but it adds web
 * response message and status fields.
 */
namespace LanroTra.ListViewsModels
{
	public class TicketCommentList
	{
		public string Comment { get; set; }
		public string CommenterName { get; set; }
		public string InsertDate { get; set; }
		public object InsertTime { get; set; }
		public string Edited { get; set; }
		public bool IsCurrentLogin { get; set; }
		public int AvatarId { get; set; }
		public string AvatarUrl { get; set; }
		public bool MakePublic { get; set; }
		public int Id { get; set; }
		public object WebResponseMessage { get; set; }
		public bool WebResponseStatus { get; set; }
	}
}
