using System;
using System.Windows;

namespace veldaza.ResPlayer
{
    /// <summary>
    /// The mark over what plays: the user's name, shown over the main window while a player fills it.
    /// </summary>
    public partial class WindowMark : Window
    {
        public WindowMark(string mark)
        {
            InitializeComponent();
            txtMark.Text = mark;
            IsVisibleChanged += (sender, e) => Cover();
        }

        /// <summary>Lies over the main window.</summary>
        private void Cover()
        {
            var main = Globals.MainWindow;
            if (!IsVisible || main == null)
                return;
            Left = main.Left;
            Top = main.Top;
            Width = main.ActualWidth;
            Height = main.ActualHeight;
        }
    }
}
