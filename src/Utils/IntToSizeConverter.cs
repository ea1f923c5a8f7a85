/*
 * Converter that shows a byte count as text, stepping by powers of 1024 from B through K, M and G
 * to T, with two decimals for every unit above bytes.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelteTra.Utils
{
    /// <summary> 
    /// 计算文件大小函数(保留两位小数),Gb、MB、KB、B 
    /// </summary> 
    public class IntToSizeConverter : IValueConverter
    {
        //值从 数据源赋给控件 时触发
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Null shows as "0 M", not "0 B".
                return "0 M";
            }
            else
            {
                // The value is parsed from its string form, so any type whose ToString gives an
                // integer works; non-integer text makes long.Parse throw FormatException.
                long size = long.Parse(value.ToString());
                return GetFileSize(size);
            }
        }

        // 值从 控件传回数据源 时触发
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string GetFileSize(long size)
        {

            double kilo = 1024.00;
            // Each unit covers one power of 1024: 1536 is at least 1024 and below 1048576, so it
            // prints "1.50 K"; 500 prints "500 B" with no decimals.
            if (size < kilo)
                return size.ToString() + " B";
            if (size < Math.Pow(kilo, 2))
                return (size / kilo).ToString("f2") + " K";
            if (size < Math.Pow(kilo, 3))
                return (size / Math.Pow(kilo, 2)).ToString("f2") + " M";
            if (size < Math.Pow(kilo, 4))
                return (size / Math.Pow(kilo, 3)).ToString("f2") + " G";
            return (size / Math.Pow(kilo, 4)).ToString("f2") + " T";
        }
    }
}
