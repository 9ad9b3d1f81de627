/*
 * Gives Editor the four border settings the platform renderers read, by reusing the property
 * objects of BorderProperties.
 */
using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    /// <summary>
    /// Editor with the app's border (BorderProperties).
    /// </summary>
    public class CustomEditor : Editor
    {
        /// <summary>
        /// Each field is the same BindableProperty instance as in BorderProperties, so the shared
        /// defaults hold: Color.Default, width 0, radius 0, curved corners off.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BorderProperties.BorderColorProperty;
        public static readonly BindableProperty BorderWidthProperty = BorderProperties.BorderWidthProperty;
        public static readonly BindableProperty CornerRadiusProperty = BorderProperties.CornerRadiusProperty;
        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BorderProperties.IsCurvedCornersEnabledProperty;

        /// <summary>
        /// A value set through these wrappers or through SetValue with the shared property lands in
        /// the same slot.
        /// </summary>
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool IsCurvedCornersEnabled { get => (bool)GetValue(IsCurvedCornersEnabledProperty); set => SetValue(IsCurvedCornersEnabledProperty, value); }
    }
}
