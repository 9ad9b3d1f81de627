/*
 * Shows an image in a popup page by passing the given image source to a view model used as the
 * binding context.
 */
using LanroTra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins;
using Rg.Plugins.Popup.Pages;
namespace LanroTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewPopup : PopupPage
    {
        public ImageViewPopup(ImageSource path)
        {
            // The view model exists before the XAML loads, so its bindings find a context as soon
            // as they are built.
            BindingContext = new ImageViewPopUpViewModel(path);
            InitializeComponent();
        }
    }
}
