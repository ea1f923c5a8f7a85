/*
 * WPF binding converter that turns the string form of a non-null value into a Brush through
 * BrushConverter, such as "Red" or "#FF0000"; null gives null, and ConvertBack is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace WelteTra.Components.FontPropertyEdit
{
    public class StringToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value != null)
            {
                var brushConverter = new BrushConverter();
                // Strings that BrushConverter cannot parse throw instead of returning null.
                return (Brush)brushConverter.ConvertFromString(value.ToString());
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
