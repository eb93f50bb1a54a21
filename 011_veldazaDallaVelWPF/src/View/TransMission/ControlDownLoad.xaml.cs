/*
 * Lists active downloads from the shared DownloadPool and lets the user start, pause or cancel
 * them all. The pool's DoanLoadState event can carry a caption string for the start/pause button,
 * and that caption is also the state the click handler tests. Double-clicking an item toggles only
 * that download through the pool's PlayPauseCommand.
 */
using veldaza.Transmission;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.TransMission
{
    /// <summary>
    /// ControlDownLoad.xaml 的交互逻辑
    /// </summary>
    public partial class ControlDownLoad : UserControl
    {
        public ControlDownLoad()
        {
            InitializeComponent();
            DownloadPool.DoanLoadState += DownloadPool_DoanLoadState;

            // The list is bound only here; if DownloadList is null at this point, the list stays
            // unbound.
            if (DownloadPool.DownloadList != null)
            {
                listBox.ItemsSource = DownloadPool.DownloadList;
            }


        }

        private void DownloadPool_DoanLoadState(object sender, EventArgs e)
        {
            // Only string senders are used, and the string becomes the button's caption.
            if (sender is string)
            {
                // Invoke runs the update on the UI thread, so the handler still works when the
                // pool raises the event from another thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    btnPlayOrPause.Content = (string)sender;

                }), new object[0]);

            }
        }

        private void btnPlayOrPause_Click(object sender, RoutedEventArgs e)
        {

            // The caption is the only state. Its exact text decides whether this click marks every
            // item as started and calls GetStart, or marks every item as stopped.
            if (btnPlayOrPause.Content.ToString() == "全部开始")
            {
                btnPlayOrPause.Content = "全部暂停";
                foreach (var model in DownloadPool.DownloadList)
                {
                    model.Status = DownloadStatus.Start;

                }
                DownloadPool.GetStart();

            }
            else
            {
                btnPlayOrPause.Content = "全部开始";
                foreach (var model in DownloadPool.DownloadList)
                {
                    model.Status = DownloadStatus.Stop;

                }
            }
        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (DownloadPool.DownloadList.Count > 0)
            {
                if (UILibrary.Controls.CustomerMssageBox.Question("确定取消全部下载任务？"))
                {

                    // Decrementing i after each Remove keeps the loop at index 0, so items are
                    // taken from the front until Count is 0, provided Remove takes the item out of
                    // DownloadList.
                    for (int i = 0; i < DownloadPool.DownloadList.Count; i++)
                    {
                        DownloadPool.Remove(DownloadPool.DownloadList[i]);
                        i--;
                    }

                }
            }

        }

        private void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount of 2 is a double-click; items whose DataContext is not a
            // DownloadModel<object> are ignored.
            if (e.ClickCount == 2)
            {
                var border = sender as Border;
                DownloadModel<object> model = border.DataContext as DownloadModel<object>;
                if (model != null)
                {
                    DownloadPool.PlayPauseCommand.Execute(model);
                }
            }
        }
    }
}
