/*
 * Shows an authorization error in its own window: the constructor puts the given message into the
 * text block, and the close button's handler closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// AuthorizationError.xaml 的交互逻辑
    /// </summary>
    public partial class AuthorizationError : Window
    {
        public AuthorizationError(string message)
        {
            InitializeComponent();
            this.TxtErrorMsg.Text = message;
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
