/*
 * Shows a WPF install page whose close button ends the whole application process.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace veldaza.ECourseSetup.PageView
{
    /// <summary>
    /// PageIsInstall.xaml 的交互逻辑
    /// </summary>
    public partial class PageIsInstall: Page
    {
        public PageIsInstall()
        {
            InitializeComponent();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Exit code 0 terminates the entire process, not just this page or its window.
            System.Environment.Exit(0);
          
        }
    }
}
