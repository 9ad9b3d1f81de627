/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined and compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SingleAttachmentItemView : ContentView
	{
		public SingleAttachmentItemView()
		{
			// Builds the elements declared in XAML, so named children exist only after this call.
			InitializeComponent();
		}
	}
}
