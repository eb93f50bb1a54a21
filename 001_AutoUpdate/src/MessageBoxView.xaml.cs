/*
 * Custom message box window: dragging the title grid moves the window, and releasing the mouse on
 * a tagged button in the items control stores that tag as Result and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoUpdate
{
    /// <summary>
    /// MessageBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxView : Window
    {
        public MessageBoxView()
        {
            InitializeComponent();
        }

        public MessageBoxResult Result { get; set; }

        private void gridTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void ItemsControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The type check is exact, so a Button subclass or an element inside a button does not
            // match.
            if (e.OriginalSource.GetType() == typeof(Button))
            {
                FrameworkElement button = (FrameworkElement)e.OriginalSource;
                // A missing or differently typed tag leaves the window open with Result unchanged.
                if (button.Tag != null && button.Tag.GetType() == typeof(MessageBoxResult))
                {
                    Result = (MessageBoxResult)button.Tag;
                    Close();
                }
            }
        }
    }
}
