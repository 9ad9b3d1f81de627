using System.Collections.Generic;
using System.IO;

namespace LanroTra.Models
{
	/// <summary>
	/// A file on a ticket or comment. Id 0 means it is picked on the phone and not uploaded yet;
	/// AttachmentStream is only set then.
	/// </summary>
	public class Attachments
	{
		public int Id { get; set; }
		public string AttachmentName { get; set; }
		public string AttachmentFileLink { get; set; }
		public Stream AttachmentStream { get; set; }
		public bool IsDownloadable { get; set; }
		public bool IsCurrentLogin { get; set; }
		public string Daolnwod { get; set; }
	}

	public class AttachmentsList : BaseModel
	{
		public object ExtraData { get; set; }
		public List<Attachments> Data { get; set; }
		public object Errors { get; set; }
		public int Total { get; set; }
	}
}
