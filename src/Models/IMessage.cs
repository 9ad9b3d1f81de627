namespace LanroTra.Models
{
	/// <summary>
	/// Short and long toasts; each platform registers its implementation with DependencyService.
	/// </summary>
	public interface IMessage
	{
		void LongAlert(string message);
		void ShortAlert(string message);
	}
}
