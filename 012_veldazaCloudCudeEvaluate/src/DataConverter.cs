/*
 * Converts a bound value to a bool for WPF: null gives false, otherwise the value's text must
 * parse as true or false (case ignored), and anything else also gives false. ConvertBack returns
 * null.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace veldaza.CloudCude.Evaluate
{
    public class DataConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return false;
            bool result = false;
            bool.TryParse(value.ToString(), out result);

            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
