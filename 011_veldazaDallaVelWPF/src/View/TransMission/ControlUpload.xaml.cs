/*
 * Code-behind for a control that lists the upload queue held in UploadPool's static _UploadList.
 * It lets the user start or pause all uploads, remove them all, or toggle a single upload by
 * double-clicking it. The pool's UploadState event feeds the start/pause button's caption. That
 * caption also serves as the only record of whether everything is running or paused.
 */
using System.Windows.Controls;
using System.Windows.Input;
using veldaza.Transmission;
using System;
using veldaza.DallaVel.WPF.Control;
using veldaza.UILibrary.Controls;
using veldaza.Communication;
using ThoughtWorks.QRCode.Codec;
using ssk;
using System.Windows;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.View.SchoolCourseLibrary;
using System.Collections.Generic;
using veldaza.DallaVel.WPF.ViewModel.TransMission;
using System.Web;

namespace veldaza.DallaVel.WPF.View.TransMission
{
    /// <summary>
    /// ControlUpload.xaml 的交互逻辑
    /// </summary>
    public partial class ControlUpload : UserControl
    {
        /// <summary>
        /// 控件上传
        /// </summary>
        public ControlUpload()
        {
            InitializeComponent();
            // The pool raises UploadState with the new caption text passed as sender rather than
            // in the event args.
            UploadPool.UploadState += UploadPool_UploadState;
            // The listbox is bound only if the pool's list already exists when the control is
            // built; otherwise it stays unbound.
            if (UploadPool._UploadList!=null)
                this.listBox.ItemsSource = UploadPool._UploadList;

        }

        /// <summary>
        /// 开始上传状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UploadPool_UploadState(object sender, EventArgs e)
        {
            // Only string senders are used as captions; any other sender is ignored.
            if (sender is string)
            {
                // Dispatcher.Invoke runs the update on the control's UI thread and blocks the
                // raising thread until it finishes, so the event can come from any thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    btnPlayOrPause.Content = sender as string;
                }));
            }
        }

        /// <summary>
        /// 全部暂停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPlayOrPause_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The caption doubles as state: the start caption means uploads are paused, so this
            // branch resets every item and calls GetStart with null.
            if (btnPlayOrPause.Content.ToString() == "全部开始")
            {
                btnPlayOrPause.Content = "全部暂停";
                foreach (UploadModel<object> item in UploadPool._UploadList)
                {
                    item.UploadStatus
                        = veldaza.Transmission.UploadStatus.等待上传;
                }
                UploadPool.GetStart(null);
            }
            else
            {
                btnPlayOrPause.Content = "全部开始";
                foreach (UploadModel<object> item in UploadPool._UploadList)
                {
                    // Each item is stopped on its own; no call is made on the pool itself.
                    item.Stop();
                }
            }
        }
        /// <summary>
        /// 删除全部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (UploadPool._UploadList.Count > 0)
            {
                if (CustomerMssageBox.Question("确定取消全部下载任务？"))
                {
                    // Remove shrinks the list, so i-- brings i back to 0 and the first item is
                    // removed each time; with 3 items, i goes 0, -1, 0 three times until Count is
                    // 0.
                    for (int i = 0; i < UploadPool._UploadList.Count; i++)
                    {
                        UploadPool.Remove(UploadPool._UploadList[i]);
                        i--;
                    }
                    // Cache is called once, after all removals.
                    UploadPool.Cache();
                }
            }
        }
        /// <summary>
        /// 双击播放与暂停 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount is 2 on the second click of a double click; single clicks do nothing
            // here.
            if (e.ClickCount == 2)
            {
                System.Windows.Controls.Border border = sender as System.Windows.Controls.Border;
                // The border's DataContext is the bound list item; anything that is not an
                // UploadModel<object> gives null and is ignored.
                UploadModel<object> model = border.DataContext as UploadModel<object>;
                if (model != null)
                {
                    // Paused, failed or completed items are restarted through PlayCommand; any
                    // other status is paused.
                    if ((model.UploadStatus == UploadStatus.已暂停 ||
                    model.UploadStatus == UploadStatus.已失败 ||
                    model.UploadStatus == UploadStatus.已完成) || model.UploadStatus == veldaza.Transmission.UploadStatus.已完成)
                    {
                        UploadPool.PlayCommand.Execute(model);
                    }
                    else
                    {
                        UploadPool.PauseCommand.Execute(model);
                    }
                }
            }

        }
    }
}
