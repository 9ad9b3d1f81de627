/*
 * Code-behind for a XAML-compiled view whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LostConnectionPopup
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the matching XAML.
        /// </summary>
        public LostConnectionPopup() => InitializeComponent();
    }
}
