/*
 * About window. It binds to a new HomeWindowViewModel and opens hyperlink targets with the
 * system's default handler. Launch errors are logged, not raised.
 */
using veldaza.DallaVel.WPF.ViewModel;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace veldaza.DallaVel.WPF.View.More
{
    /// <summary>
    /// About.xaml 的交互逻辑
    /// </summary>
    public partial class About : veldaza.UILibrary.Controls.CustomerWindow
    {
        public About()
        {
            InitializeComponent();
            // Each About window gets its own view model instance rather than a shared one.
            this.DataContext = new HomeWindowViewModel();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink LogUrl = (sender as Hyperlink);
                // A sender that is not a Hyperlink is ignored. Process.Start opens the absolute
                // URI, and errors go to the "Error" logger.
                if (LogUrl != null) Process.Start(LogUrl.NavigateUri.AbsoluteUri);
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message,ex);
            }
        }
        private void Window_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
