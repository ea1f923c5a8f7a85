/*
 * Value converter that turns a file path string into an image source through ImageSourceUtil,
 * scaled to the Width and Height set on the converter; empty paths, missing files and any
 * exception give null.
 */
using MovieMaker.Common.Utls;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
namespace WelteTra.Utils
{
    class ImagePathConverter : IValueConverter
    {
        public int? Width { set => _width = value; }
        public int? Height { set => _height = value; }
        private int? _width;
        private int? _height;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value != DependencyProperty.UnsetValue && !string.IsNullOrEmpty((string)value))
            {
                try
                {
                    string path = (string)value;
                    if (File.Exists(path))
                    {
                        // Width and Height must both be set: reading Value of an unset one throws,
                        // and the catch below logs it and the converter returns null.
                        return ImageSourceUtil.GetImageSource(path, _width.Value, _height.Value);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
