/*
 * Shows finished downloads from DownloadPool.DownloadCompleteList and lets the user open a file,
 * clear the history, or open modal export and import windows. The open button, a double-click on
 * an item and a context-menu item each get the DownloadModel<object> from the sender's
 * DataContext. All three use OpenFile, which opens files that exist and reports missing ones.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.TransMission
{
    /// <summary>
    /// ControlDownLoadComplete.xaml 的交互逻辑
    /// </summary>
    public partial class ControlDownLoadComplete : UserControl
    {
        public ControlDownLoadComplete()
        {
            InitializeComponent();
            if (DownloadPool.DownloadCompleteList != null)
            {
                listBox.ItemsSource = DownloadPool.DownloadCompleteList;
            }

        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // No question is asked when the list is already empty. After confirmation the list is
            // cleared and DownloadPool.Cache is called, so the emptied list is what gets cached.
            if (DownloadPool.DownloadCompleteList.Count > 0)
            {
                if (CustomerMssageBox.Question("确定要清空全部下载记录吗？"))
                {
                    DownloadPool.DownloadCompleteList.Clear();
                    DownloadPool.Cache();
                }
            }
        }

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            DownloadModel<object> model = button.DataContext as DownloadModel<object>;
            OpenFile(model);
        }

        private void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                var border = sender as Border;
                DownloadModel<object> model = border.DataContext as DownloadModel<object>;
                OpenFile(model);
            }
        }

        /// <summary>
        /// A null model, which comes from a sender whose DataContext is not a
        /// DownloadModel&lt;object&gt;, is ignored. Process.Start on a file path opens the file
        /// with its associated program; a file that has moved or been deleted gives a message
        /// instead, and launch errors are logged.
        /// </summary>
        private void OpenFile(DownloadModel<object> model)
        {
            if (model != null)
            {
                try
                {
                    if (File.Exists(model.LocalPath))
                    {
                        Process.Start(model.LocalPath);
                    }
                    else
                    {
                        CustomerMssageBox.Info("文件已修改或删除!");
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
        }

        private void menuItemOpenFile_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            DownloadModel<object> model = menuItem.DataContext as DownloadModel<object>;
            OpenFile(model);
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // No Owner is set, and ShowDialog returns only after the export window closes.
            ExportDownloadResWindow window = new ExportDownloadResWindow();
            window.ShowDialog();
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Same as export: modal, with no Owner set.
            ImportDownloadResWindow window = new ImportDownloadResWindow();
            window.ShowDialog();
        }
    }
}
