/*
 * Code-behind for a reusable content view whose layout comes from compiled XAML.
 */
using LanroTra.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TicketSingleItemView : ContentView
	{
		public TicketSingleItemView ()
		{
			// Builds the XAML-declared controls; they are unset until this runs.
			InitializeComponent ();
		}
	}
}
