/*
 * Mirrors the download history view for finished uploads. It binds UploadPool.UploadCompleteList,
 * clears it after confirmation and then calls UploadPool.Cache. An item's local file opens from a
 * button, a double-click or a menu item, all through one shared OpenFile.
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
    /// ControlUploadComplete.xaml 的交互逻辑
    /// </summary>
    public partial class ControlUploadComplete : UserControl
    {
        public ControlUploadComplete()
        {
            InitializeComponent();
            if (UploadPool.UploadCompleteList != null)
            {
                listBox.ItemsSource = UploadPool.UploadCompleteList;
            }

        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Skips the question when there is nothing to clear; Cache runs after Clear, so the
            // empty list is what gets cached.
            if (UploadPool.UploadCompleteList.Count > 0)
            {
                if (CustomerMssageBox.Question("确定要清空全部上传记录吗？"))
                {
                    UploadPool.UploadCompleteList.Clear();
                    UploadPool.Cache();
                }
            }
        }

        private void btnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            UploadModel<object> model = button.DataContext as UploadModel<object>;
            OpenFile(model);
        }

        private void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click (ClickCount 2) opens the file; a single click does nothing here.
            if (e.ClickCount == 2)
            {
                var border = sender as Border;
                UploadModel<object> model = border.DataContext as UploadModel<object>;
                OpenFile(model);
            }
        }

        /// <summary>
        /// Ignores a null model, opens an existing LocalPath with its associated program, shows a
        /// message when the file is gone, and logs any launch exception.
        /// </summary>
        private void OpenFile(UploadModel<object> model)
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
            UploadModel<object> model = menuItem.DataContext as UploadModel<object>;
            OpenFile(model);
        }
    }
}
