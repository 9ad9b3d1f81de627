using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    /// <summary>
    /// The border of the app's input controls, drawn by each platform's renderer. The controls
    /// share these bindable properties.
    /// </summary>
    public static class BorderProperties
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create("BorderWidth", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create("CornerRadius", typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty IsCurvedCornersEnabledProperty = BindableProperty.Create("IsCurvedCornersEnabled", typeof(bool), typeof(VisualElement), false);
    }
}
