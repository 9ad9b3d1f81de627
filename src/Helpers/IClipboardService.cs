namespace LanroTra.Helpers
{
	/// <summary>
	/// Copies text to the phone's clipboard; each platform registers its implementation with DependencyService.
	/// </summary>
	public interface IClipboardService
	{
		void CopyToClipboard(string text);
	}
}
