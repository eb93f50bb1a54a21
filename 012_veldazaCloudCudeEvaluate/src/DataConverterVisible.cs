/*
 * Converts a bound value to Visibility: null or text that parses as true gives Visible, while
 * false or unparsable text such as "yes" gives Hidden, which still keeps the layout space.
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace veldaza.CloudCude.Evaluate
{
    public class DataConverterVisible : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return Visibility.Visible;
            bool result = false;
            bool.TryParse(value.ToString(), out result);
            if (result) return Visibility.Visible;

            return Visibility.Hidden;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
