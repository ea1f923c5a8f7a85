/*
 * Links a TransitionType to a bool. Convert is true when value and parameter parse to the same
 * TransitionType, and ConvertBack returns the parameter's TransitionType only for true.
 */
using MovieMaker.Models.Model.EnumType;
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelteTra
{
    public class TransitionTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            // Both sides parse by member name or numeric text, so a member and its number compare
            // equal; text that fails to parse gives false.
            if (Enum.TryParse(value.ToString(), out TransitionType transType) && Enum.TryParse(parameter.ToString(), out TransitionType param))
            {
                return transType == param;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return Binding.DoNothing;
            }
            // False is ignored, so unsetting one target does not overwrite the source.
            if (!(bool)value)
            {
                return Binding.DoNothing;
            }

            return Enum.Parse(typeof(TransitionType), parameter.ToString());
        }
    }
}
