/*
 * A Button subclass whose constructor adds nothing to the base.
 */
using LanroTra.CustomStyles;
using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    public class CustomButton:Button
    {
        public CustomButton()
        {
        }
    }
}
