// Stand-in for the Xamarin.FFImageLoading.Svg.Forms package: SvgCachedImage is a CachedImage (a Forms Image).
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
