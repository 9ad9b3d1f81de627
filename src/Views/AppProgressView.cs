using Xamarin.Forms;

namespace LanroTra.Views
{
    /// <summary>
    /// The app's busy spinner.
    /// </summary>
    public class AppProgressView : ActivityIndicator
    {
    }
}
