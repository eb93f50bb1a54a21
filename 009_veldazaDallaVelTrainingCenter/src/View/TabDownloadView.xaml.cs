/*
 * Hosts the download tabs and reacts to two integer messages. One selects a tab by its one-based
 * position, and the other shows or hides a count badge.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    ///     TabDownloadView.xaml 的交互逻辑
    /// </summary>
    public partial class TabDownloadView : UserControl
    {
        public TabDownloadView()
        {
            this.InitializeComponent();
            Messenger.Default.Register<int>(this, "TabDownloadControl", TabDownloadControl);
            Messenger.Default.Register<int>(this, "TabDownloadNumber", TabDownloadNumber);
        }

        private void TabDownloadControl(int index)
        {
            // Messages carry one-based positions, so 1 selects the first tab (index 0).
            downloadTab.SelectedIndex =index - 1;
        }

        private void TabDownloadNumber(int obj)
        {
            // A count of zero or less collapses the badge. A positive count shows the badge with
            // that number.
            if (obj <= 0)
            {
                upNumber.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                upNumber.Visibility = System.Windows.Visibility.Visible;
                number.Content = obj.ToString();
            }
        }
    }
}
