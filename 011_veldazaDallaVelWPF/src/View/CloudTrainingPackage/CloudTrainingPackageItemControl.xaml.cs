/*
 * Handles mouse input on the entries of a cloud training package listing. A single click on a
 * directory entry hands it to the page's shared view model. A double click or a context-menu
 * choice on a resource entry opens, downloads or reveals it. Opening branches on the entry: report
 * entries show a web preview, downloaded files open locally, MP4 files not yet started stream from
 * their URL, and anything else is queued for download. Downloads are built on a background task
 * and added to the shared download pool on the UI thread, and every handler logs exceptions
 * instead of letting them escape.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CloudTrainingPackage;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.ViewModel.CloudTrainingPackage;
using veldaza.Communication;
using veldaza.Transmission;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.CloudTrainingPackage
{
    /// <summary>
    /// CloudTrainingPackageItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloudTrainingPackageItemControl : UserControl
    {
        public CloudTrainingPackageItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A single press is enough here: unlike resource entries, directory entries react without
        /// waiting for a double click, and only when the border is bound to a directory item.
        /// </summary>
        private void Part_BorderDir_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Border border = sender as Border;
                if (border != null && border.DataContext != null)
                {
                    TrainingPackagesDirsOutput model = border.DataContext as TrainingPackagesDirsOutput;
                    if (model != null)
                    {
                        // Selection goes through the singleton view model, the same instance the
                        // page uses as its DataContext, so the page reflects the chosen directory.
                        PageCloudTrainingPackageViewModel.Instance.SelectedTrainingPackageItem(model);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }

        }

        private void Part_Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // ClickCount is 2 on the second press of a double click, so the first press of the
                // pair does nothing.
                if (e.ClickCount == 2)
                {
                    Border border = sender as Border;
                    if (border != null && border.DataContext != null)
                    {
                        TrainingPackagesResOutput model = border.DataContext as TrainingPackagesResOutput;
                        if (model != null)
                        {
                            OpenModel(model);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void menuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem != null && menuItem.DataContext != null)
                {
                    TrainingPackagesResOutput model = menuItem.DataContext as TrainingPackagesResOutput;
                    if (model != null)
                    {
                        // The action is chosen by the menu item's header text (open, download,
                        // re-download, open folder). Changing a header in the XAML without
                        // changing these labels makes that item fall into the default branch and
                        // do nothing. Download and re-download start the same download.
                        switch (menuItem.Header.ToString())
                        {
                            case "打开":
                                OpenModel(model);
                                break;
                            case "下载":
                            case "重新下载":
                                DownloadModel(model);
                                break;
                            case "打开文件夹":
                                OpenFolder(model);
                                break;
                            default:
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

        private void OpenModel(TrainingPackagesResOutput resMode)
        {
            // Report entries have no file; they open the work-order preview page in an in-app
            // browser dialog, with the report id appended to the web API address.
            if (resMode.PTDirResType == PTDirResType.PTReport)
            {
                string strUrl = TerminalPool.WebApiAddress2 + "/WorkOrder/WorkOrderPreview?isAPP=false&id=" + resMode.PTReportId ?? "";
                TestAndExerciseWebBrower.ShowWebBrowerDialog(strUrl, "工单预览");
            }
            else
            {
                #region 下载的资源，直接打开
                //资源是已经下载的
                if (resMode.IsDownloaded)
                {
                    //资源在数据库中是下载的，资源文件不存在，直接修改为未下载
                    if (!File.Exists(resMode.LocalPath))
                    {
                        resMode.LocalPath = "";
                        resMode.IsDownloaded = false;
                    }
                    else
                        CommonMethod.OpenPlayer(resMode.LocalPath);
                }
                else
                {
                    #region 非下载的
                    // 开始下载
                    if (!resMode.IsDownloadStarted)
                    {
                        #region 视频打开时不下载学习
                        // MP4 files are played straight from FileUrl instead of being downloaded;
                        // lower-casing the extension first means .MP4 matches as well.
                        if (resMode.FileType.ToLower() == ".mp4")
                        {
                            CommonMethod.PlayerVideo(resMode.FileUrl, resMode.Name);
                        }
                        #endregion
                        //未下载的直接启动下载
                        else
                        {
                            DownloadModel(resMode);
                        }
                    }
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        ///下载
        /// </summary>
        private void DownloadModel(TrainingPackagesResOutput model)
        {
            try
            {
                //先判断本地是否存在该资源
                var downLoadMode = CommonMethod.LocalFileIsExists(model.Hash, model.FileType, true, model.Id);
                // A local copy found for this hash and id is recorded on the model; the path
                // lookup, authorization and queueing below still run afterwards.
                if (downLoadMode != null)
                {
                    model.IsDownloaded = true;
                    model.LocalPath = downLoadMode.LocalPath;
                }
                //获取资源下载路径
                string path = CommonMethod.GetDownLoadPath();
                // An empty download path or a failed authorization check ends the call here with
                // nothing queued.
                if (String.IsNullOrEmpty(path))
                {
                    return;
                }
                //鉴权
                if (!CommonMethod.GetAuthValid(model.FileType, true))
                {
                    return;
                }

                // The task is created cold and started explicitly below; it is not awaited, so
                // DownloadModel returns before the item is queued, and errors inside it reach only
                // the inner catch.
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        #region 新建下载任务

                        TransMissionInfo Info = new TransMissionInfo();
                        // PTResourceId is nullable; without a value this throws, the inner catch
                        // logs it, and nothing is queued.
                        Info.Id = model.PTResourceId.Value;
                        Info.IsPublic = true;
                        Info.LocalPath = CommonMethod.GetSaveFileName(path, model.Name, model.FileType, Info.IsPublic);
                        Info.Name = model.Name;
                        Info.ResType = CommonMethod.GetResType(model.FileType);
                        Info.Url = model.FileUrl;
                        // The started flag is set before the download model exists, so OpenModel
                        // already skips this entry while the item is still being added.
                        model.IsDownloadStarted = true;
                        Info.OperationSystem = Globals.OperationSystem;
                        Info.SystemVersion = Globals.SoftVersion;
                        Info.ModuleName = "云立方实训包";
                        Info.ObjectName = model.Name;
                        // Invoke runs the block on the UI thread and holds the task until it
                        // finishes, so the item is in DownloadPool before the tooltip below is
                        // shown.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            model.DownloadModel = new DownloadModel<object>(Info, model.Id) { HashCode = model.Hash };
                            DownloadPool.Add(model.DownloadModel);
                        }));
                        #endregion
                        Globals.ShowToolTip(String.Format("资源：{0}，{1}", Info.Name, "已添加到下载列表。"));
                    }
                    catch (Exception exx)
                    {
                        log4net.ILog logErr = log4net.LogManager.GetLogger("Error");
                        logErr.Error(exx.Message, exx);
                    }

                });
                task.Start();
            }
            catch (Exception ex)
            {
                log4net.ILog logErr = log4net.LogManager.GetLogger("Error");
                logErr.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 打开文件夹
        /// </summary>
        /// <param name="resMode"></param>
        private void OpenFolder(TrainingPackagesResOutput resMode)
        {
            // Nothing happens if the local file no longer exists.
            if (System.IO.File.Exists(resMode.LocalPath))
            {
                System.Diagnostics.Process Pro = new System.Diagnostics.Process();
                Pro.StartInfo.FileName = "explorer";
                // Explorer's /select switch opens the containing folder with the file highlighted;
                // the path is quoted so spaces in it survive.
                Pro.StartInfo.Arguments = "/select,\"" + resMode.LocalPath + "\"";
                Pro.Start();
            }
        }
    }
}
