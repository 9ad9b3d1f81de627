/*
 * A CachedImage subclass with a circle flag and a border colour that defaults to white.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    public class CustomImage : CachedImage
    {
        public bool IsCircle { get; set; }
        public Color BorderCirCleColor { get; set; } = Color.White;
    }
}
