/*
 * A palette control that raises ColourChanged with the fill colour of the rectangle inside
 * whichever radio button becomes checked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// ColorDick.xaml 的交互逻辑
    /// </summary>
    public partial class ColorDick : UserControl
    {
        public delegate void ColourChangedEventHandler(Color colour);
        public event ColourChangedEventHandler ColourChanged;
        /// <summary>
        /// Raises the event only when at least one handler is subscribed.
        /// </summary>
        public void OnColourChanged(Color colour)
        {
            if (ColourChanged != null)
            {
                ColourChanged(colour);
            }
        }
        public ColorDick()
        {
            InitializeComponent();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            if (rbtn!=null)
            {
                Rectangle rect = rbtn.Content as Rectangle;
                if (rect!=null)
                {
                    // A button whose content is not a Rectangle raises nothing. The colour comes
                    // from the rectangle's Fill read as a SolidColorBrush.
                    OnColourChanged((rect.Fill as SolidColorBrush).Color);
                }
            }

        }
    }
}
