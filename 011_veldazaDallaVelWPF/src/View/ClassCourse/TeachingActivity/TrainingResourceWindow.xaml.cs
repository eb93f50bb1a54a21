/*
 * Shows the resource package of one training task. The constructor fetches the package details
 * from the server on a background task, then fills in the directory name and intro, the view
 * counts per resource type, each resource's download state and a per-student table of which
 * resource types each student has viewed. PTTaskResList is the shared state: the loader sets it,
 * the handlers for the static DownloadPool completed and removed events update its items, and the
 * double-click and context-menu actions read it. It stays null until the server result arrives. A
 * double-click or a menu item sends a resource to OpenModel, DownloadModel or OpenFolder.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CloudTrainingPackage;
using veldaza.DallaVel.WPF.Model.TrainingTask;
using veldaza.Communication;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// TrainingResourceWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingResourceWindow : CustomerWindow
    {
        #region 属性

        /// <summary>
        /// 实训任务Id
        /// </summary>
        private int ptTaksId { get; set; }

        //实训资源
        private List<PTTaskResViewDto> PTTaskResList { get; set; }
        #endregion

        #region 方法

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_ptTaksId">实训任务Id</param>
        public TrainingResourceWindow(int _ptTaksId)
        {
            InitializeComponent();
            ptTaksId = _ptTaksId;
            // These are static pool events, so the handlers fire for every download in the pool
            // and keep only the ones whose id matches a resource in this window.
            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
            DownloadPool.ReMoveComPleted += DownloadPool_ReMoveComPleted;
            loading.Visibility = System.Windows.Visibility.Visible;
            // The server read blocks, so it runs off the UI thread, and every control update below
            // is sent back through Dispatcher.Invoke.
            Task.Factory.StartNew(() => 
            {
                //获取资源详情
                var result = TerminalPool.Read<ResultResponseModel<GetPTTaskResDetailOutput>>(TerminalPool.CommandList["GetPTTaskResDetail"].SetValue(new[] { ptTaksId.ToString() }));

                Dispatcher.Invoke(new Action(() =>
                {
                    loading.Visibility = System.Windows.Visibility.Collapsed;
                    // On a null response or a null Result, only the loading indicator is hidden
                    // and the lists stay empty.
                    if (result != null && result.Result != null)
                    {
                        this.tbDirName.Text = result.Result.PTPackDirName;
                        this.tbDirIntro.Text = result.Result.PTPackDirIntro;

                        //资源
                        this.PTTaskResList = result.Result.PTTaskRess;
                        this.resListBox.ItemsSource = this.PTTaskResList;
                        foreach (var resModel in this.PTTaskResList)
                        {
                            #region 设置资源状态

                            // Work-order resources get no view count and no download state here,
                            // because OpenModel shows them as a web preview instead of a file.
                            if (resModel.PTDirResType == PTDirResType.PTReport)
                            {
                                //不显示工单
                            }
                            else
                            {
                                // Each match overwrites the text block, so if two resources share
                                // a type, the count shown is that of the last one in the list.
                                if (resModel.PTDirResType == PTDirResType.SkillVideo)
                                {
                                    this.tBlockVideoCount.Text = resModel.ViewCount.ToString();
                                }
                                else if (resModel.PTDirResType == PTDirResType.GuideManual)
                                {
                                    this.tBlockGuideManualCount.Text = resModel.ViewCount.ToString();
                                }
                                else if (resModel.PTDirResType == PTDirResType.WorkPage)
                                {
                                    this.tBlockWorkPageCount.Text = resModel.ViewCount.ToString();
                                }

                                //本地是否存在
                                var localFile = CommonMethod.LocalFileIsExists(resModel.Hash, resModel.FileType, true, (int)resModel.PTResourceId);
                                // A local copy, found by hash, file type and resource id, marks
                                // the resource as downloaded with its path, so it can be opened
                                // right away.
                                if (localFile != null)
                                {
                                    resModel.LocalPath = localFile.LocalPath;
                                    resModel.IsDownloaded = true;
                                }
                                else
                                {
                                    //是否加入下载
                                    var downloadModel = DownloadPool.DownloadList.FirstOrDefault(d => d.Id == resModel.PTResourceId);
                                    // If the pool already has a download with this resource id,
                                    // the existing DownloadModel is linked so its progress shows
                                    // and no second download is queued.
                                    if (downloadModel != null)
                                    {
                                        resModel.IsDownloadStarted = true;
                                        resModel.DownloadModel = downloadModel;
                                    }
                                    else
                                    {
                                        resModel.LocalPath = "";
                                        resModel.IsDownloaded = false;
                                    }
                                }
                            }

                            #endregion
                        }

                        // The student table is rebuilt from scratch on each load and replaces any
                        // list the response carried.
                        result.Result.PTTaskStuResViews = new List<PTTaskStuResView>();
                        //分组
                        var stuResList = result.Result.PTTaskStuViewDatas.GroupBy(g => g.UserId);
                        foreach (var res in stuResList)
                        {
                            PTTaskStuResView view = new PTTaskStuResView();
                            view.UserId = res.Key;
                            foreach (PTTaskStuViewData resDto in res)
                            {
                                // UserName and PTResourceId are overwritten on each row, so the
                                // view keeps the values of the student's last row.
                                view.UserName = resDto.UserName;
                                view.PTResourceId = resDto.PTResourceId;

                                var _resRMode = PTTaskResList.FirstOrDefault(r => r.PTResourceId == resDto.PTResourceId);
                                // Rows whose resource is not in PTTaskResList, or whose type is
                                // not video, manual or work page, set no flag, so that column
                                // keeps its default.
                                if (_resRMode != null)
                                {
                                    if (_resRMode.PTDirResType == PTDirResType.SkillVideo)
                                    {
                                        view.SkillVideoView = resDto.IsView;
                                    }
                                    if (_resRMode.PTDirResType == PTDirResType.GuideManual)
                                    {
                                        view.GuideManualView = resDto.IsView;
                                    }
                                    if (_resRMode.PTDirResType == PTDirResType.WorkPage)
                                    {
                                        view.WorkPageView = resDto.IsView;
                                    }
                                }
                            }
                            result.Result.PTTaskStuResViews.Add(view);
                        }

                        this.stuResViewListBox.ItemsSource = result.Result.PTTaskStuResViews;
                    }
                }), new object[] { });
            });
        }

        #region 下载模块

        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a DownloadModel<object> is ignored.
                var downLoadModel = sender as DownloadModel<object>;
                if (downLoadModel != null)
                {
                    // The completed download is matched to a resource by comparing its Id with
                    // PTResourceId. The ?. leaves resMode null if the server list has not arrived
                    // yet.
                    var resMode = this.PTTaskResList?.FirstOrDefault(d => d.PTResourceId == downLoadModel.Id);
                    if (resMode != null)
                    {
                        resMode.IsDownloaded = true;
                        resMode.LocalPath = downLoadModel.LocalPath;

                        Globals.ShowToolTip($"资源：{downLoadModel.Name}，下载完成。");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
        {
            try
            {
                var downLoadModel = sender as DownloadModel<object>;
                if (downLoadModel != null)
                {
                    // Here the match is on the resource's Id property, not PTResourceId, and the
                    // loop stops at the first match.
                    foreach (var d in this.PTTaskResList)
                    {
                        if (d != null)
                        {
                            if (d.Id == downLoadModel.Id)
                            {
                                d.IsDownloadStarted = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 资源双击，直接打开资源
        /// </summary>
        private void Part_Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A single click falls through, so only the second click of a double-click opens
                // the resource.
                if (e.ClickCount == 2) // 传统双击
                {
                    var border = sender as Border;
                    if (border != null)
                    {
                        if (border.DataContext != null)
                        {
                            PTTaskResViewDto resMode = border.DataContext as PTTaskResViewDto;
                            if (resMode != null)
                            {
                                OpenModel(resMode);
                            }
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
        /// 资源目录操作菜单
        /// </summary>
        private void menuItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var menuItem = sender as System.Windows.Controls.MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.DataContext != null)
                    {
                        PTTaskResViewDto resMode = menuItem.DataContext as PTTaskResViewDto;
                        if (resMode != null)
                        {
                            // The action is chosen by the menu item's header text, so the XAML
                            // headers must match these strings exactly. Both download headers take
                            // the same path.
                            switch (menuItem.Header.ToString())
                            {
                                //打开
                                case "打开":
                                    OpenModel(resMode);
                                    break;
                                case "下载":
                                case "重新下载":
                                    //下载
                                    DownloadModel(resMode);
                                    break;
                                //打开文件夹
                                case "打开文件夹":
                                    OpenFolder(resMode);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// 打开文件（mp4在线播放（工单除外），其他文件本地打开）
        /// </summary>
        /// <param name="resMode"></param>
        private void OpenModel(PTTaskResViewDto resMode)
        {
            //pc端工单预览
            if (resMode.PTDirResType == PTDirResType.PTReport)
            {
                // The preview URL is built from the second web API address and the work-order id,
                // and is shown in an in-app browser dialog, not from a local file.
                string url = TerminalPool.WebApiAddress2 + "/WorkOrder/WorkOrderPreview?isAPP=false&id=" + resMode.PTReportId ?? "";
                //本地打开工单
                TestAndExerciseWebBrower.ShowWebBrowerDialog(url, "工单预览");
                return;
            }
            //判断本地有没有
            if (resMode.IsDownloaded)
            {
                // If the file recorded as downloaded is gone, the flags are reset and nothing
                // opens on this click, so the resource is treated as not downloaded from then on.
                if (!File.Exists(resMode.LocalPath))
                {
                    resMode.LocalPath = "";
                    resMode.IsDownloaded = false;
                }
                else
                {
                    CommonMethod.OpenPlayer(resMode.LocalPath);
                }
            }
            else
            {
                //是否已经开始下载
                if (!resMode.IsDownloadStarted)
                {
                    // The file type is compared in lower case with its leading dot, so ".MP4" also
                    // streams online from FileUrl. Every other type is queued for download.
                    if (resMode.FileType.ToLower() == ".mp4")
                    {
                        //在线播放视频
                        CommonMethod.PlayerVideo(resMode.FileUrl, resMode.Name);
                    }
                    else
                    {
                        //下载文件
                        DownloadModel(resMode);
                    }
                }
            }
        }

        #region 仿真资源方法
        /// <summary>
        /// 下载资源
        /// </summary>
        /// <param name="model"></param>
        private void DownloadModel(PTTaskResViewDto model)
        {
            try
            {
                //是否已经存在
                var localFileModel = CommonMethod.LocalFileIsExists(model.Hash, model.FileType, true, model.Id);
                // A local copy found here only sets the flags. The method does not return, so the
                // folder and permission checks still run.
                if (localFileModel != null)
                {
                    model.IsDownloaded = true;
                    model.LocalPath = localFileModel.LocalPath;
                }

                //是否选择了下载文件夹
                var downPath = CommonMethod.GetDownLoadPath();
                // An empty download folder ends the method silently, without queueing anything.
                if (string.IsNullOrEmpty(downPath))
                {
                    return;
                }

                //权限
                if (!CommonMethod.GetAuthValid(model.FileType, true))
                {
                    return;
                }

                // The transfer description is built on a worker task, so the clicking thread
                // returns at once. Exceptions inside the task are logged by its own catch, not by
                // the outer one.
                Task task = new Task(() =>
                {
                    try
                    {
                        TransMissionInfo Info = new TransMissionInfo();
                        // Value throws if PTResourceId is null, and that exception is caught and
                        // logged by the inner catch.
                        Info.Id = model.PTResourceId.Value;
                        Info.IsPublic = true;
                        // The save path combines the chosen folder, the resource name and its file
                        // type, and is marked as public.
                        Info.LocalPath = CommonMethod.GetSaveFileName(downPath, model.Name, model.FileType, Info.IsPublic);
                        Info.Name = model.Name;
                        Info.ResType = CommonMethod.GetResType(model.FileType);
                        Info.Url = model.FileUrl;
                        // Setting IsDownloadStarted before the pool add makes OpenModel ignore
                        // further double-clicks while the download is being queued.
                        model.IsDownloadStarted = true;
                        Info.OperationSystem = Globals.OperationSystem;
                        Info.SystemVersion = Globals.SoftVersion;
                        Info.ModuleName = "云立方实训包";
                        Info.ObjectName = model.Name;

                        // The DownloadModel is created and added to the pool on the application's
                        // UI dispatcher, because the pool list and the bound model are UI-facing.
                        // The resource keeps a link to it for progress display.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            var downLoadModel = new DownloadModel<object>(Info, model.Id);
                            downLoadModel.HashCode = model.Hash;
                            model.DownloadModel = downLoadModel;

                            DownloadPool.Add(downLoadModel);
                        }), new object[] { });

                        // The notice is raised only after Invoke returns, that is, after the
                        // download has been added to the pool.
                        Globals.ShowToolTip($"资源：{model.Name}，已添加到下载列表。");
                    }
                    catch (Exception ex)
                    {
                        log4net.ILog log = log4net.LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                });
                task.Start();
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// 打开所在目录
        /// </summary>
        private void OpenFolder(PTTaskResViewDto resMode)
        {
            // Nothing happens unless the recorded file exists. Explorer's select switch opens the
            // containing folder with the file highlighted.
            if (File.Exists(resMode.LocalPath))
            {
                Process process = new Process();
                process.StartInfo.FileName = "explorer";
                process.StartInfo.Arguments = "/select," + resMode.LocalPath;
                process.Start();
            }
        }
        #endregion
        #endregion
    }
}
