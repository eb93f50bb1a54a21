/*
 * Window that exports downloaded resources to a folder the user picks. Export reads the
 * binary-serialized download list from the app's cache folder. On a background task it copies each
 * file that still exists and points each copied model at its new path. It then writes that list
 * and an auth code file next to the copies. The isExport flag, set for the length of the task,
 * makes closing the window ask for confirmation.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using veldaza.Communication;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using ssk;

namespace veldaza.DallaVel.WPF.View.TransMission
{
    /// <summary>
    /// ExportDownloadResWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExportDownloadResWindow : veldaza.UILibrary.Controls.CustomerWindow
    {
        /// <summary>
        /// Holds only the models whose file was copied, each with LocalPath rewritten to the
        /// exported copy; it is serialized into the export folder.
        /// </summary>
        private ObservableCollection<DownloadModel<object>> downloadCompleteList { get; set; }

        /// <summary>
        /// Set only by the folder dialog, so it stays null until a folder is chosen.
        /// </summary>
        private string selectPath { get; set; }

        /// <summary>
        /// True while the background copy runs; CloseWindow reads it and cleared on both success
        /// and failure.
        /// </summary>
        private bool isExport { get; set; }
        public ExportDownloadResWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 本地存储路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportLocalPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
            ofd.Description = "请选择文件夹路径";

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                selectPath = ofd.SelectedPath;
                tBoxFilePath.Text = ofd.SelectedPath;

            }
        }

        #region 导出项目

        /// <summary>
        /// 导出资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Directory.Exists returns false for null, so both a folder that was never chosen and
            // a deleted folder stop here.
            if (!Directory.Exists(selectPath))
            {
                CustomerMssageBox.Info("请选择保存文件路径");
                return;
            }
            // Cache path is ApplicationData\AppFolder\Cache, with both folder names read from
            // appSettings.
            string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + ConfigurationManager.AppSettings["AppFolder"] + "\\" + ConfigurationManager.AppSettings["Cache"];
            string path = folderPath + "\\" + "downloadcompletelist";
            if (!File.Exists(path))
            {
                CustomerMssageBox.Info("暂无下载的资源。");
                return;
            }

            downloadCompleteList = new ObservableCollection<DownloadModel<object>>();
            // OrderByDescending sorts newest StartTime first and is deferred, so each later
            // Count() and the foreach re-run it over the deserialized collection.
            var downList = (ssk.Serializer.Binary.BinaryDeserialize(File.ReadAllBytes(path)) as ObservableCollection<DownloadModel<object>>).
             OrderByDescending(model => model.StartTime);

            if (downList.Count() == 0)
            {
                CustomerMssageBox.Info("暂无下载的资源。");
                return;
            }
            loading.Visibility = Visibility.Visible;
            isExport = true;
            // Copying runs on a thread-pool task; every UI change from it goes through the
            // Dispatcher.
            Task.Factory.StartNew(() =>
            {
                int index = 0;
                foreach (var model in downList)
                {
                    index++;
                    // BeginInvoke queues the update without waiting, and the lambda reads index
                    // when it runs, not when it was queued.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tBlockMessage.Text = string.Format("共下载{0}个资源、正在复制第{1}个资源", downList.Count(), index);
                    }));
                    // Entries whose local file no longer exists are skipped and left out of the
                    // exported list.
                    if (!File.Exists(model.LocalPath))
                    {
                        continue;
                    }
                    // Name plus FileType, e.g. "lesson" and ".mp4", gives selectPath\lesson.mp4;
                    // an existing file of that name is kept, not overwritten, but is still
                    // recorded.
                    string destFile = selectPath + "\\" + model.Name + model.FileType;
                    if (!File.Exists(destFile))
                    {
                        File.Copy(model.LocalPath, destFile);
                    }
                    model.LocalPath = destFile;
                    downloadCompleteList.Add(model);
                }
                var downloadBytes = ssk.Serializer.Binary.BinarySerialize(downloadCompleteList);
                // The list is written under the same file name the cache uses.
                File.WriteAllBytes(selectPath + "\\downloadcompletelist", downloadBytes);


                // The auth code and user name are joined by '÷' into one string and
                // binary-serialized.
                var authCodeBytes = ssk.Serializer.Binary.BinarySerialize(Globals.AuthCode + "÷" + Globals.LoginUserInfo.UserName);
                File.WriteAllBytes(selectPath + "\\AuthCode", authCodeBytes);
                isExport = false;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));

                // This runs on the worker thread, after the close has only been queued.
                Globals.ShowToolTip("导出成功");
            }).ContinueWith(t =>
            {
                // OnlyOnFaulted means this runs only when the task threw; GetBaseException unwraps
                // the AggregateException to the innermost error.
                var error = t.Exception.GetBaseException();
                isExport = false;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loading.Visibility = Visibility.Collapsed;
                    CustomerMssageBox.Info("导出失败：" + error.Message);
                }));
            }, TaskContinuationOptions.OnlyOnFaulted);

        }
        #endregion

        #region 取消
        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 窗体关闭
        /// <summary>
        /// 关闭窗体
        /// </summary>
        protected override void CloseWindow()
        {
            // Closing during export needs confirmation; the close does not stop the background
            // task.
            if (isExport)
            {
                if (CustomerMssageBox.Question("是否确认退出？"))
                {
                    this.Close();
                }
            }
            else
            {
                this.Close();
            }
        }
        #endregion
    }
}
