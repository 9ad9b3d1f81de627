namespace LanroTra.Models
{
	/// <summary>
	/// A generic envelope that pairs a payload with a status code, error text, a description and a
	/// success flag.
	/// </summary>
	public class ResultWrapper<T>
	{
		public T Data { get; set; }

		public int StatusCode { get; set; }

		public string Error { get; set; }

		public string Description { get; set; }

		public bool Success { get; set; }
	}
}
