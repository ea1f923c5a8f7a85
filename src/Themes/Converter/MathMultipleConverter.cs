/*
 * Multi-binding converter that multiplies the first two bound values after parsing each from its
 * string form; ConvertBack is not supported.
 */
using System;
using System.Windows.Data;

namespace WelteTra.Themes.Converter
{
    /// <summary>
    /// 两个数相乘
    /// </summary>
    public sealed class MathMultipleConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than two values, or a null in either of the first two slots, leaves the target
            // unchanged; values past the second are ignored.
            if (value == null || value.Length < 2 || value[0] == null || value[1] == null)
            {
                return Binding.DoNothing;
            }

            double result1;
            double result2 = 0;
            // Both values go through ToString and double.TryParse with the current culture, so "2"
            // and 3.5 give 7.0; the && skips the second parse when the first fails.
            var isParse = double.TryParse(value[0].ToString(), out result1) && double.TryParse(value[1].ToString(), out result2);

            if (!isParse)
            {
                // Any value that does not parse yields 0.0 rather than DoNothing.
                return 0.0;
            }

            return result1 * result2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
