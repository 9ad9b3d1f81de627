using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace LanroTra.Converters
{
    /// <summary>
    /// HTML to plain text: line breaks and paragraph ends become new lines, other tags go, and
    /// entities are decoded.
    /// </summary>
    public class HtmlToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string html = value as string;
            if (html == null)
                return null;
            string text = Regex.Replace(html, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", "");
            return WebUtility.HtmlDecode(text).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
