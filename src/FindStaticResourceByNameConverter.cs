/*
 * Looks up an application resource whose key is the bound value, so a binding can pick a resource
 * by name.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WelteTra
{
    public class FindStaticResourceByNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                // A null key returns UnsetValue so the target falls back; a missing key gives null
                // from TryFindResource.
                return DependencyProperty.UnsetValue;
            }
            return Application.Current.TryFindResource(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
