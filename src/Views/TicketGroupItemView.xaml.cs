/*
 * Code-behind for a compiled XAML content view whose constructor only loads its markup-defined
 * layout.
 */
using LanroTra.Services;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketGroupItemView : ContentView
    {
        public TicketGroupItemView()
        {
            // Builds the children declared in XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
