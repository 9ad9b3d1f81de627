using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    /// <summary>
    /// A ViewCell whose selected-row colour the platform renderer paints.
    /// </summary>
    public class CustomViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedItemBackgroundColorProperty = BindableProperty.Create(nameof(SelectedItemBackgroundColor), typeof(Color), typeof(CustomViewCell), Color.Default);

        public Color SelectedItemBackgroundColor { get => (Color)GetValue(SelectedItemBackgroundColorProperty); set => SetValue(SelectedItemBackgroundColorProperty, value); }
    }
}
