/*
 * Converter that passes a boxed bool through and maps null or any non-bool value to false;
 * ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelteTra.Utils
{
    public class NullableToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast gives null for anything other than a boxed bool.
            bool? v = value as bool?;
            if (!v.HasValue)
            {
                return false;
            }
            return v.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
