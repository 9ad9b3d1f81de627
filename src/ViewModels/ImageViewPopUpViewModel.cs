/*
 * Holds an image source for a popup, notifying bindings on change, and offers a command that pops
 * the topmost popup.
 */
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LanroTra.ViewModels
{
    public class ImageViewPopUpViewModel : BindableObject
    {
        ImageSource mPath { get; set; }

        public ImageSource Path
        {
            get
            {
                return mPath;
            }
            set
            {
                mPath = value;
                // Without this notification, bound views would keep showing the previous image.
                OnPropertyChanged("Path");
            }
        }

        public ImageViewPopUpViewModel(ImageSource path)
        {
            Path = path;
        }

        public Command ClosePopup => new Command(async () => await PopupNavigation.Instance.PopAsync());

    }
}
