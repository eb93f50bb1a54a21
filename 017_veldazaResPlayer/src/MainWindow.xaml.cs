using System;
using System.Windows;
using System.Windows.Input;
using veldaza.ResPlayer.Control;
using veldaza.ResPlayer.Model;
using veldaza.ResPlayer.Player;

namespace veldaza.ResPlayer
{
    /// <summary>
    /// The player's window: its head (title, full screen, close) over the player. Full screen hides the
    /// head and the taskbar; Esc leaves it, Space is the player's hot key.
    /// </summary>
    public partial class MainWindow : Window
    {
        private System.Drawing.Rectangle rect = new System.Drawing.Rectangle();

        public MainWindow()
        {
            InitializeComponent();
            Globals.ControlPlayer = player;
        }

        /// <summary>Brings the part of the window for item to the front; the player is the only part here.</summary>
        public void SelectItem(MainItem item)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                player.Visibility = item == MainItem.Player ? Visibility.Visible : Visibility.Collapsed;
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;
                Activate();
            }));
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            FullScreen(true);
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e)
        {
            FullScreen(false);
        }

        private void FullScreen(bool full)
        {
            ControlVideo.SetFullScreen(full, ref rect);
            WindowState = full ? WindowState.Maximized : WindowState.Normal;
            rw_head.Height = new GridLength(full ? 0 : 45);
            MaximizeButton.Visibility = full ? Visibility.Collapsed : Visibility.Visible;
            RestoreButton.Visibility = full ? Visibility.Visible : Visibility.Collapsed;
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Head_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && WindowState == WindowState.Maximized)
                FullScreen(false);
            else if (e.Key == Key.Space)
                player.startKey();
        }

        /// <summary>The player lets go of what it plays, and the file played last is encrypted again.</summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            player.savePos();
            if (WindowState == WindowState.Maximized)
                ControlVideo.SetFullScreen(false, ref rect);
            SouceLoad.Encrypt(Globals.VideoFileEncrypt);
        }
    }
}
