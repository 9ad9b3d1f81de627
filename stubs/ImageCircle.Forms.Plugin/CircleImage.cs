// Stand-in for the Xam.Plugins.Forms.ImageCircle package: CircleImage is a Forms Image (shown round on a phone).
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
    }
}
