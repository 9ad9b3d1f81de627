/*
 * A CustomEntry subclass whose empty constructor adds no behaviour.
 */
using LanroTra.CustomStyles;
using Xamarin.Forms;

namespace LanroTra.CustomStyles1
{
   public class CustomEntryWht: CustomEntry
    {
        public CustomEntryWht()
        {
        }
    }
}
