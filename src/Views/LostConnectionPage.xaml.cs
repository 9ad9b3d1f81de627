/*
 * Content page whose layout comes entirely from its companion XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using LanroTra.Views;


namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LostConnectionPage : ContentPage
    {
        public LostConnectionPage()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
