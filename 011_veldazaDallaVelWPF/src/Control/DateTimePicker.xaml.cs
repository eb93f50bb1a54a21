using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Control
{
    /// <summary>A time of day as hour (txtHour, 0 to 23) and minute (txtMinute, 0 to 59), typed as two digits each.</summary>
    public partial class DateTimePicker : UserControl
    {
        public DateTimePicker()
        {
            InitializeComponent();
        }

        private void Number_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
        }

        private void txtHour_LostFocus(object sender, RoutedEventArgs e)
        {
            Clamp(txtHour, 23);
        }

        private void txtMinute_LostFocus(object sender, RoutedEventArgs e)
        {
            Clamp(txtMinute, 59);
        }

        private static void Clamp(TextBox box, int max)
        {
            int.TryParse(box.Text, out int value);
            box.Text = System.Math.Min(max, System.Math.Max(0, value)).ToString("00");
        }
    }
}
