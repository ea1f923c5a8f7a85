/*
 * Maps a bool to a grid width: true gives 382*, false gives zero width, and any other value leaves
 * the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WelteTra
{
    public class PorpertyEditRegionWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                if ((bool)value)
                {
                    // A star value is a weight, so beside a 1* column this one takes 382 of 383
                    // shares of the remaining space.
                    return new GridLength(382, GridUnitType.Star);
                }

                return new GridLength(0);
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
