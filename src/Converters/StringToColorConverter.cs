using System;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTra.Converters
{
    /// <summary>
    /// A hex colour text such as "#RRGGBB" to its Color; no text gives the default colour.
    /// </summary>
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string hex = value as string;
            return string.IsNullOrEmpty(hex) ? Color.Default : Color.FromHex(hex);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
