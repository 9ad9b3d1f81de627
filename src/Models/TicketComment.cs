/*
 * Comment data for a ticket, including its attachments. TicketCommentsModel wraps a list of these
 * comments with a total count.
 */
using System.Collections.Generic;

namespace LanroTra.Models
{
	public class TicketComment
	{
		/// <summary>
		/// The attachment list starts empty rather than null, so code can add to it or count it
		/// without a null check.
		/// </summary>
		public TicketComment()
		{
			AttachmentModelList = new List<Attachments>();
		}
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
		public List<Attachments> AttachmentModelList { get; set; }
		public string CommentAttachmentIds { get; set; }
	}

	public class TicketCommentsModel : BaseModel
	{
		public object ExtraData { get; set; }
		public List<TicketComment> Data { get; set; }
		public object Errors { get; set; }
		public int Total { get; set; }
	}
}
