/*
 * Imports resources that were exported to a folder into the local download folder. The user picks
 * a source folder and a destination folder, which defaults to Globals.LocalFilePath. The import
 * button checks an AuthCode file and a downloadcompletelist file in the source folder. A
 * background task then copies each listed file, rewrites the security data of .jgr files for this
 * machine, and inserts each model into DownloadPool.DownloadCompleteList. UI work goes through the
 * Dispatcher, and isExport marks a running import so CloseWindow can ask before closing.
 */
using System;
using System.Collections.ObjectModel;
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
using SouceLoad = veldaza.ResLibrary.Control.SouceLoad;
using MediaType = veldaza.ResLibrary.MediaType;

namespace veldaza.DallaVel.WPF.View.TransMission
{
    /// <summary>
    /// ImportDownloadResWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImportDownloadResWindow : veldaza.UILibrary.Controls.CustomerWindow
    {
        private ObservableCollection<DownloadModel<object>> downloadCompleteList { get; set; }

        /// <summary>
        /// Set only by btnExportLocalPath_Click; while it is still null, Directory.Exists returns
        /// false and the import stops at its first check.
        /// </summary>
        private string sourcePath { get; set; }
        private string ejiaoDestPath { get; set; }

        /// <summary>
        /// True from the start of the background copy until it ends or faults; CloseWindow reads it
        /// to decide whether to ask for confirmation.
        /// </summary>
        private bool isExport { get; set; }
        public ImportDownloadResWindow()
        {
            InitializeComponent();
            // The destination starts as the global local file path and is shown in the text box
            // until the user picks another folder.
            ejiaoDestPath = Globals.LocalFilePath;
            tBoxEjiaoFilePath.Text = ejiaoDestPath;
        }

        #region 按钮事件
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
                sourcePath = ofd.SelectedPath;
                tBoxFilePath.Text = ofd.SelectedPath;

            }
        }
        /// <summary>
        /// e教本地存储路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEjiaoExportLocalPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog ofd = new System.Windows.Forms.FolderBrowserDialog();
            ofd.Description = "请选择文件夹路径";

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ejiaoDestPath = ofd.SelectedPath;
                tBoxEjiaoFilePath.Text = ofd.SelectedPath;

            }
        }
        #endregion
        #region 导入项目

        /// <summary>
        /// 导入资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            #region 验证
            if (!Directory.Exists(sourcePath))
            {
                CustomerMssageBox.Info("请选择导入文件路径");
                return;
            }


            if (!Directory.Exists(ejiaoDestPath))
            {
                CustomerMssageBox.Info("请选择e教下载路径");
                return;
            }
            // Both marker files are looked up directly inside the chosen source folder by
            // appending a backslash and a fixed name.
            string secFilePath = sourcePath + "\\AuthCode";
            if (!File.Exists(secFilePath))
            {
                CustomerMssageBox.Info("缺少加密文件，无法导入");
                return;
            }
            // The file holds a binary-serialized string split on '÷'. Part 0 is the exporting auth
            // code and part 1 the user name, so "A÷B" gives code "A" and user "B". Fewer than two
            // parts is rejected.
            var secAuth = ssk.Serializer.Binary.BinaryDeserialize(File.ReadAllBytes(secFilePath)) as string;
            var AuthCodes = secAuth.Split(new char[] { '÷' });
            if (AuthCodes.Length < 2)
            {
                CustomerMssageBox.Info("加密文件解析失败");
                return;
            }

            var AuthCode = AuthCodes[0];
            var useName = AuthCodes[1];
            // Only the logged-in user whose name matches the exported user name may import.
            if (Globals.LoginUserInfo.UserName != useName)
            {
                CustomerMssageBox.Info("用户不匹配，请用同一用户导入导出");
                return;
            }

            if (!Globals.AuthValid)
            {
                CustomerMssageBox.Info("该电脑未授权，请先去授权在进行操作");
                return;
            }
            string path = sourcePath + "\\downloadcompletelist";
            if (!File.Exists(path))
            {
                CustomerMssageBox.Info("暂无下载的资源。");
                return;
            }

            // Models are ordered by StartTime ascending. Because each one is later inserted at
            // index 0, the most recently started ends up first in the pool list.
            var downList = (veldaza.CloudCude.Evaluate.OwnTypesBinder.Deserialize<object>(File.ReadAllBytes(path)) as ObservableCollection<DownloadModel<object>>).
                OrderBy(model => model.StartTime);

            if (downList.Count() == 0)
            {
                CustomerMssageBox.Info("暂无下载的资源。");
                return;
            }
            #endregion
            loading.Visibility = Visibility.Visible;
            isExport = true;
            // The copy loop runs off the UI thread; downList and AuthCode are captured by the
            // closure.
            Task.Factory.StartNew(() =>
            {
                int index = 0;
                foreach (var model in downList)
                {
                    index++;
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tBlockMessage.Text = string.Format("共{0}个资源、正在处理第{1}个资源", downList.Count(), index);
                    }));

                    #region 文件存在判断处理
                    // Source and destination share the same file name, Name followed by FileType.
                    // A missing source file is skipped and its model is not added.
                    string sourceFile = sourcePath + "\\" + model.Name + model.FileType;
                    if (!File.Exists(sourceFile))
                    {
                        continue;
                    }

                    string destFile = ejiaoDestPath + "\\" + model.Name + model.FileType;
                    // An existing destination file is never overwritten here; its model is also
                    // skipped, so repeated imports do not duplicate entries.
                    if (File.Exists(destFile))
                    {
                        continue;
                    }
                    File.Copy(sourceFile, destFile, true);
                    model.LocalPath = destFile;
                    if (Path.GetExtension(model.LocalPath) == ".jgr")
                    {
                        // NEW_SECURITY is first set to the exporting machine's code so GetType can
                        // read the copied file. A non-default media type means the file was read
                        // with that code.
                        SouceLoad.NEW_SECURITY = System.Text.Encoding.Default.GetBytes(AuthCode);
                        var type = SouceLoad.GetType(model.LocalPath).Stype;
                        if (type != default(MediaType))
                        {
                            // With the local code in place, the stream goes to SouceLoad.Encrypt,
                            // and then NEW_SECURITY followed by BUFFER_NE is appended at the end
                            // of the file.
                            SouceLoad.NEW_SECURITY = System.Text.Encoding.Default.GetBytes(Globals.AuthCode);
                            FileStream writer_sec = new FileStream(model.LocalPath, FileMode.OpenOrCreate);
                            SouceLoad.Encrypt(writer_sec, true);
                            byte[] secBuffer = SouceLoad.NEW_SECURITY.Concat(SouceLoad.BUFFER_NE).ToArray();
                            writer_sec.Position = writer_sec.Length;
                            writer_sec.Write(secBuffer, 0, secBuffer.Length);
                            writer_sec.Close();
                        }
                        // Resets the shared static to the local code even when the type check
                        // failed, so later SouceLoad users do not keep the exporting code.
                        SouceLoad.NEW_SECURITY = System.Text.Encoding.Default.GetBytes(Globals.AuthCode);
                    }

                    #endregion
                    // Invoke is synchronous, so each insert into the pool's collection happens on
                    // the UI thread before the next file is processed.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        DownloadPool.DownloadCompleteList.Insert(0, model);
                    }));
                }

                // The pool is cached once, after every model is inserted, and the window closes
                // only after that.
                this.Dispatcher.Invoke(new Action(() => DownloadPool.Cache()));
                isExport = false;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));

                Globals.ShowToolTip("导入成功");
            }).ContinueWith(t =>
            {
                // Runs only when the task faulted. Cache is still called so models inserted before
                // the failure are kept, and the loading overlay is hidden.
                var error = t.Exception.GetBaseException();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DownloadPool.Cache();
                    isExport = false;
                    loading.Visibility = Visibility.Collapsed;
                    CustomerMssageBox.Info("导入失败：" + error.Message);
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
            // While an import is running, the window closes only after the user confirms;
            // otherwise it closes at once.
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
