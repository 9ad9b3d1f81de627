using Xamarin.Forms;

namespace LanroTra.CustomStyles
{
    /// <summary>
    /// A Frame whose background runs from StartColor to EndColor, with corners of Radius.
    /// The gradient and radius are drawn by each platform's renderer.
    /// </summary>
    public class CustomFrame : Frame
    {
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(CustomFrame), Color.Default);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(CustomFrame), Color.Default);
        public static readonly BindableProperty RadiusProperty = BindableProperty.Create(nameof(Radius), typeof(double), typeof(CustomFrame), 0d);

        public Color StartColor { get => (Color)GetValue(StartColorProperty); set => SetValue(StartColorProperty, value); }
        public Color EndColor { get => (Color)GetValue(EndColorProperty); set => SetValue(EndColorProperty, value); }
        public double Radius { get => (double)GetValue(RadiusProperty); set => SetValue(RadiusProperty, value); }
    }

    /// <summary>
    /// The app's card frame; the platform renderer gives it the app's shadow.
    /// </summary>
    public class FrameApp : Frame
    {
    }
}
