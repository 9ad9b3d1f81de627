namespace LanroTra.Models
{
	/// <summary>
	/// The fields every server answer carries. other holds extra text such as the ids of uploaded
	/// attachments, joined with "|".
	/// </summary>
	public class BaseModel
	{
		public bool Success { get; set; }
		public string Message { get; set; }
		public string other { get; set; }
	}
}
