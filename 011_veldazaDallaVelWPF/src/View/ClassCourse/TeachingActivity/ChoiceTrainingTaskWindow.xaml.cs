/*
 * Runs a dialog for choosing a training package and one of its directories, and lets the user
 * open, download or locate that directory's resources. Selection state lives in the shared
 * ChoiceTrainingTaskViewModel singleton, so each window instance sees and changes the same package
 * and directory. The window subscribes to the static DownloadPool events when it is built and
 * unsubscribes on Closing; those events update flags on resources of the currently selected
 * directory. Double-clicks and context-menu items route to OpenModel, DownloadModel or OpenFolder.
 * DownloadModel checks the local store, download path and authorisation, then builds the transfer
 * description on a background task and adds it to the pool on the UI thread.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CloudTrainingPackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.Communication;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    public partial class ChoiceTrainingTaskWindow
    {
        /// <summary>
        /// Binds to the shared view model instance, so a selection survives across window
        /// instances. DownloadPool is static, so its event handlers keep this window reachable
        /// until Closing removes them.
        /// </summary>
        public ChoiceTrainingTaskWindow()
        {
            InitializeComponent();
            this.DataContext = ChoiceTrainingTaskViewModel.Instance;
            this.Closing += ChoiceTrainingTaskWindow_Closing;
            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
            DownloadPool.ReMoveComPleted += DownloadPool_ReMoveComPleted;
        }

        /// <summary>
        /// Detaches the handlers added in the constructor; without this, a closed window would keep
        /// reacting to download events.
        /// </summary>
        private void ChoiceTrainingTaskWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DownloadPool.DownloadCompleted -= DownloadPool_DownloadCompleted;
            DownloadPool.ReMoveComPleted -= DownloadPool_ReMoveComPleted;
        }

        /// <summary>
        /// Chains to this() so bindings and event handlers exist before preselection. The directory
        /// search reads SelectedPackage after the package step. If packageID matches nothing, the
        /// search runs in whichever package was already selected, or is skipped when none is.
        /// </summary>
        public ChoiceTrainingTaskWindow(int packageID, int packageDirID) : this()
        {
            var package = ChoiceTrainingTaskViewModel.Instance.TrainingPackageList.FirstOrDefault(p => p.Id == packageID);
            if (package != null)
            {
                package.IsSelected = true;
                ChoiceTrainingTaskViewModel.Instance.SelectedPackage = package;
            }

            var packageDir = ChoiceTrainingTaskViewModel.Instance.SelectedPackage?.ptPackageDirs.FirstOrDefault(p => p.PTPackDirId == packageDirID);
            if (packageDir != null)
            {
                packageDir.IsSelected = true;
                ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir = packageDir;
            }
        }

        /// <summary>
        /// Setting DialogResult to true closes the dialog with success. That happens only when both
        /// a package and a directory are chosen; otherwise an info message shows and the window
        /// stays open.
        /// </summary>
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            if (ChoiceTrainingTaskViewModel.Instance.SelectedPackage != null && ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir != null)
            {
                this.DialogResult = true;
            }
            else
            {
                CustomerMssageBox.Info("请选择项目");
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false to the caller.
        /// </summary>
        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Finds the finished download by comparing the model's Id with each PTResourceId in the
        /// selected directory. A match is marked downloaded and given the local path. Downloads of
        /// resources outside that directory find no match and change nothing.
        /// </summary>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                var dm = sender as DownloadModel<object>;

                if (dm != null)
                {
                    var curRes = ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir.PTDirRess.FirstOrDefault(d => d.PTResourceId == dm.Id);
                    if (curRes != null)
                    {
                        curRes.IsDownloaded = true;
                        curRes.LocalPath = dm.LocalPath;
                        Globals.ShowToolTip($"资源：{dm.Name}，下载完成。");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// When a download leaves the pool, clears IsDownloadStarted on the first resource whose Id
        /// equals the model's Id. OpenModel then treats that resource as not yet started again.
        /// </summary>
        private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
        {
            try
            {
                var dm = sender as DownloadModel<object>;

                if (dm != null)
                {
                    foreach (var dirRes in ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir.PTDirRess)
                    {
                        if (dirRes != null && dirRes.Id == dm.Id)
                        {
                            dirRes.IsDownloadStarted = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Only a double click (ClickCount 2) opens the resource bound to the border; single clicks
        /// pass through untouched.
        /// </summary>
        private void Part_Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount == 2)
                {
                    if (sender is Border border && border.DataContext != null)
                    {
                        var p = border.DataContext as TrainingPackagesResOutput;
                        if (p != null)
                        {
                            OpenModel(p);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Dispatches on the menu header text; any header not listed does nothing. Both the
        /// download and re-download entries go to DownloadModel.
        /// </summary>
        private void menuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is MenuItem menu && menu.DataContext != null)
                {
                    var p = menu.DataContext as TrainingPackagesResOutput;
                    if (p != null)
                    {
                        switch (menu.Header.ToString())
                        {
                            case "打开":
                                this.OpenModel(p);
                                break;

                            case "下载":
                            case "重新下载":
                                this.DownloadModel(p);
                                break;

                            case "打开文件夹":
                                this.OpenFolder(p);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Checks run in this order. A report opens a web preview and never downloads. A downloaded
        /// resource opens its local file; if that file is gone, the flags are cleared so the next
        /// open fetches again. A resource with no download started streams from FileUrl when its
        /// type is .mp4 and is queued for download otherwise. One already downloading is left
        /// alone.
        /// </summary>
        private void OpenModel(TrainingPackagesResOutput resMode)
        {
            if (resMode.PTDirResType ==PTDirResType.PTReport)
            {
                var url = $"{TerminalPool.WebApiAddress2}/WorkOrder/WorkOrderPreview?isAPP=false&id={resMode.PTReportId}" ?? "";
                TestAndExerciseWebBrower.ShowWebBrowerDialog(url, "工单预览");
                return;
            }
            if (resMode.IsDownloaded)
            {
                if (File.Exists(resMode.LocalPath))
                {
                    CommonMethod.OpenPlayer(resMode.LocalPath);
                }
                else
                {
                    resMode.LocalPath = "";
                    resMode.IsDownloaded = false;
                }
            }
            else
            {
                if (!resMode.IsDownloadStarted)
                {
                    if (resMode.FileType.ToLower() == ".mp4")
                    {
                        CommonMethod.PlayerVideo(resMode.FileUrl, resMode.Name);
                    }
                    else
                    {
                        DownloadModel(resMode);
                    }
                }
            }
        }

        /// <summary>
        /// A copy found in the local store by hash, type and id marks the model downloaded and
        /// supplies its path, but the method still goes on to queue a download. It returns early
        /// when no download path is available or the authorisation check for the file type fails.
        /// </summary>
        private void DownloadModel(TrainingPackagesResOutput model)
        {
            try
            {
                var existsModel = CommonMethod.LocalFileIsExists(model.Hash, model.FileType, true, model.Id);
                if (existsModel != null)
                {
                    model.IsDownloaded = true;
                    model.LocalPath = existsModel.LocalPath;
                }


                var path = CommonMethod.GetDownLoadPath();

                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                if (!CommonMethod.GetAuthValid(model.FileType, true))
                {
                    return;
                }

                Task task = new Task(() =>
                {
                    try
                    {
                        TransMissionInfo Info = new TransMissionInfo();
                        // Value throws if PTResourceId is null; the inner catch logs that and
                        // nothing is queued.
                        Info.Id = model.PTResourceId.Value;
                        Info.IsPublic = true;
                        Info.LocalPath = CommonMethod.GetSaveFileName(path, model.Name, model.FileType, Info.IsPublic);
                        Info.Name = model.Name;
                        Info.ResType = CommonMethod.GetResType(model.FileType);
                        Info.Url = model.FileUrl;
                        model.IsDownloadStarted = true;
                        Info.OperationSystem = Globals.OperationSystem;
                        Info.SystemVersion = Globals.SoftVersion;
                        Info.ModuleName = "云立方实训包"; 
                        Info.ObjectName = model.Name;
                        // Creating the DownloadModel and adding it to the pool are marshalled to
                        // the UI thread with a blocking Invoke, so the tooltip after it shows only
                        // once the add has run.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            model.DownloadModel = new DownloadModel<object>(Info, model.Id)
                            {
                                HashCode = model.Hash
                            };
                            DownloadPool.Add(model.DownloadModel);

                        }));
                        Globals.ShowToolTip($"资源：{Info.Name}，已添加到下载列表。");

                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                });

                task.Start();
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Starts Explorer with /select, which opens the containing folder with the file
        /// highlighted. The path is quoted so spaces survive. A missing file does nothing.
        /// </summary>
        private void OpenFolder(TrainingPackagesResOutput resMode)
        {
            if (File.Exists(resMode.LocalPath))
            {
                var p = new Process();
                p.StartInfo.FileName = "explorer";
                p.StartInfo.Arguments = "/select,\"" + resMode.LocalPath + "\"";
                p.Start();
            }
        }
    }
}
