using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    /// <summary>
    /// A Label that shows its Text as HTML.
    /// </summary>
    public class CustomHtmlLabel : Label
    {
        public CustomHtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
