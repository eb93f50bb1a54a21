using System;
using System.Globalization;
using System.Windows.Data;

namespace veldaza.DallaVel.TrainingCenter.Converters
{
    /// <summary>
    /// A tab or menu header as the text it shows.
    /// </summary>
    public class TabItemHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
