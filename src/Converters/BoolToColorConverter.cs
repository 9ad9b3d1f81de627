using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTra.Converters
{
    /// <summary>
    /// Highlights a selected row: true gives the app's light theme colour, false white.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool selected && selected ? (Color)Application.Current.Resources["ThemeLightColor"] : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
