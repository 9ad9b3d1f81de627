using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace LanroTra.Converters
{
    /// <summary>
    /// True for a non-empty collection or a count above zero; false for null or empty.
    /// </summary>
    public class CollectionToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ICollection collection)
                return collection.Count > 0;
            return value is int count && count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
