/*
 * Backs a WPF cloud-drive page: it loads folder listings from the server into a tree of FileInfo
 * entries, shows the open folder's entries in SelectedList, and turns user commands into server
 * calls and upload or download jobs. Navigate is the breadcrumb, and its last entry is the open
 * folder. Each folder's Children caches its listing, so going back to a folder redraws it from
 * memory. Listing work runs on a background Task under lockObj; starting a new fill sets isStop so
 * an older fill stops feeding SelectedList, and worker threads change SelectedList only through
 * Element's dispatcher. InitModel builds every row and wires its open, navigate, download, paste,
 * delete and open-folder events back to handlers here, while completion events from UploadPool and
 * DownloadPool update the rows on screen.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model.CourseSpace;
using veldaza.DallaVel.WPF.View.More;
using veldaza.UILibrary.Controls;
using veldaza.CloudCude.Evaluate;
using veldaza.Communication;
using veldaza.Communication.Services;
using veldaza.Transmission;
using Calnorex.BaiDuBCE;
using log4net;
using Microsoft.Practices.Prism.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ssk.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FileInfo = veldaza.DallaVel.Model.FileInfo;

namespace veldaza.DallaVel.WPF.ViewModel.CourseSpace
{
    /// <summary>
    /// 备课空间云盘
    /// </summary>
    public class PageCourseSpaceViewModel : BaseViewModel
    {
        /// <summary>
        /// Instance creates this on first read. A second, separate view model lives in
        /// _addResourcesInstance, so the two screens keep their own breadcrumb, cache and pool
        /// subscriptions.
        /// </summary>
        public static PageCourseSpaceViewModel _instance = null;

        public static PageCourseSpaceViewModel _addResourcesInstance = null;
        /// <summary>
        /// 检索内容
        /// </summary>
        private string _searchStr;

        /// <summary>
        /// 拖拽对话框是否显示
        /// </summary>
        private Visibility _isDragMaskVisibility = Visibility.Collapsed;

        /// <summary>
        /// DragOverCommand sets this to Visible, and DragLeaveCommand and DropCommand set it back
        /// to Collapsed, so the drop overlay shows only while something is dragged over the page.
        /// </summary>
        public Visibility IsDragMaskVisibility
        {
            get { return _isDragMaskVisibility; }
            set
            {
                _isDragMaskVisibility = value;
                NotifyPropertyChanged("IsDragMaskVisibility");
            }
        }

        /// <summary>
        /// 下载任务
        /// </summary>
        private Task task { get; set; }

        /// <summary>
        /// lock
        /// </summary>
        private object lockObj { get; set; } = new object();

        /// <summary>
        /// 停止请求数据库
        /// </summary>
        private bool isStop { get; set; } = false;

        /// <summary>
        /// Presentations whose links are being scanned on the current thread.
        /// </summary>
        [ThreadStatic]
        private static HashSet<string> _pptScanPaths;

        /// <summary>
        /// 检索类容
        /// </summary>
        public string SearchStr
        {
            get { return _searchStr; }
            set { _searchStr = value; NotifyPropertyChanged("SearchStr"); }
        }

        /// <summary>
        /// True only for the instance built by AddResourcesInstance. In that mode a cached refill
        /// in FillList clears IsChecked on every entry, so ticks made earlier do not survive when a
        /// folder is shown again.
        /// </summary>
        private bool IsCloudImport { get; set; }

        /// <summary>
        /// The first read builds the view model with import mode off. Assigning any value, even a
        /// non-null one, only drops the cached instance; the next read then constructs a fresh view
        /// model, which fetches the root listing again.
        /// </summary>
        public static PageCourseSpaceViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PageCourseSpaceViewModel();
                return _instance;
            }
            set
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Follows the same pattern as Instance, but builds the view model with IsCloudImport true;
        /// each of the two singletons subscribes its own pool handlers in Initialization.
        /// </summary>
        public static PageCourseSpaceViewModel AddResourcesInstance
        {
            get
            {
                if (_addResourcesInstance == null)
                    _addResourcesInstance = new PageCourseSpaceViewModel(true);
                return _addResourcesInstance;
            }
            set
            {
                _addResourcesInstance = null;
            }
        }

        int uploadCountSuccess { get; set; } = 0;

        /// <summary>
        /// 不能上传文件数
        /// </summary>
        int uploadCountError { get; set; } = 0;

        private VECTagServices vecTagServices = new VECTagServices();

        /// <summary>
        /// Holds either courseSpaceControl or searchCourseSpaceControl. Opening a folder or
        /// clicking a breadcrumb switches it back to the folder view, and the search command
        /// switches it to the results view.
        /// </summary>
        private ContentControl _showControl;

        public ContentControl ShowControl
        {
            get { return _showControl; }
            set
            {
                _showControl = value;
                NotifyPropertyChanged("ShowControl");
            }
        }

        /// <summary>
        /// Created on the thread that constructs the view model, so Element.Dispatcher belongs to
        /// that thread. Background fills and callbacks marshal SelectedList changes through it,
        /// which depends on the view model being constructed on the UI thread.
        /// </summary>
        public FrameworkElement Element = new FrameworkElement();
        private View.CourseSpace.CourseSpaceControl courseSpaceControl = new View.CourseSpace.CourseSpaceControl();//备课空间

        private View.CourseSpace.SearchCourseSpaceControl searchCourseSpaceControl = new View.CourseSpace.SearchCourseSpaceControl();//备课空间

        /// <summary>
        /// Holds the rows shown for the open folder or the search. FillList rebuilds it from the
        /// last breadcrumb's Children, and the other edit paths update both lists by hand to keep
        /// them in step.
        /// </summary>
        private ObservableCollection<FileInfo> _selectedList = null;

        public ObservableCollection<FileInfo> SelectedList
        {
            get
            {
                if (_selectedList == null)
                    _selectedList = new ObservableCollection<FileInfo>();
                return _selectedList;
            }
        }

        /// <summary>
        /// 已浏览路径
        /// </summary>
        private readonly ObservableCollection<FileInfo> _oldNavigate = new ObservableCollection<FileInfo>();

        /// <summary>
        /// 当前浏览路径
        /// </summary>
        private ObservableCollection<FileInfo> _navigate = null;

        /// <summary>
        /// Root of the cached tree, with Id 0. That Id is the parent id the first server listing
        /// asks for, FindParentModel starts its search here, and Initialization puts this entry
        /// first in Navigate.
        /// </summary>
        private readonly FileInfo _rootDir = new Model.FileInfoViewModel()
        {
            BaseModel = new CubeResourceModel() { Id = 0, Name = "我的云盘" }
        };

        /// <summary>
        /// Breadcrumb path from the root to the open folder. Code throughout reads
        /// Navigate[Navigate.Count - 1] as the current folder, so it must not be empty when
        /// commands run; GetParentId falls back to 0 in that case.
        /// </summary>
        public ObservableCollection<FileInfo> Navigate
        {
            get
            {
                if (_navigate == null)
                    _navigate = new ObservableCollection<FileInfo>();
                return _navigate;
            }
        }

        /// <summary>
        /// The two singletons differ only in the import flag. Initialization does everything else,
        /// including starting the first server fetch.
        /// </summary>
        public PageCourseSpaceViewModel(bool _isCloudImport = false)
        {
            IsCloudImport = _isCloudImport;
            Initialization();
        }

        private void Initialization()
        {
            try
            {
                // Each instance attaches its own handlers to the pools' completion events;
                // UnSubscribe detaches the download-completed and upload-completed ones.
                DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
                DownloadPool.ReMoveComPleted += DownloadPool_ReMoveComPleted;
                UploadPool.UploadCompleted += UploadPool_UploadCompleted;
                ((Model.FileInfoViewModel)_rootDir).EventOpenCommand += FileInfo_EventOpenCommand;
                ((Model.FileInfoViewModel)_rootDir).EventNavigateCommand += FileInfo_EventNavigateCommand;
                // The root starts as the only breadcrumb entry. Unlike rows built by InitModel, it
                // gets only the open and navigate handlers.
                Navigate.Add(_rootDir);
                ShowControl = courseSpaceControl;

                // This stop-then-restart pattern recurs wherever a fill starts. If the previous
                // task is still running, isStop asks it to stop adding rows, and the new task
                // waits on lockObj until the old fill has left. At construction task is still
                // null, so nothing is stopped here.
                if (task != null && !task.IsCompleted) { isStop = true; }
                task = new Task(() =>
                {
                    // Parent id 0 asks the server for the top-level listing, which fills the
                    // root's cached Children and the shown rows.
                    FillList(_rootDir.Children, 0);
                    // Reset after the fill so that a stop request aimed at this task does not
                    // carry over to the next one.
                    isStop = false;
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
        /// Wraps a server record in a FileInfoViewModel that is wired to this view model's
        /// handlers, and sets its icons and local download state. A Type of 0 makes a folder and
        /// any other value makes a resource. If anything throws, the error is logged and a blank
        /// model with no handlers and no base record is returned instead.
        /// </summary>
        private Model.FileInfoViewModel InitModel(CubeResourceModel baseModel, string LocalPath = "")
        {
            try
            {
                FileTypeInfo model;
                Model.FileInfoViewModel pListModel = new Model.FileInfoViewModel();
                pListModel.LocalPath = LocalPath;
                pListModel.EventOpenCommand += FileInfo_EventOpenCommand;
                pListModel.EventNavigateCommand += FileInfo_EventNavigateCommand;
                pListModel.EventDownloadCommand += FileInfo_EventDownloadCommand;
                pListModel.EventPasteCommand += FileInfo_EventPasteCommand;
                pListModel.EventDelCommand += FileInfo_EventDelCommand;
                pListModel.EventOpenFolderCommand += FileInfo_EventOpenFolderCommand;
                FileEnum fileEnum = baseModel.Type == 0 ? FileEnum.Folder : FileEnum.Resource;
                pListModel.FileEnum = fileEnum;
                pListModel.BaseModel = baseModel;
                if (fileEnum == FileEnum.Resource)
                {
                    pListModel.IsCheckedVisibility = Visibility.Visible;
                    // The lookup uses the lowercase extension, so "PNG" and "png" map to the same
                    // entry. An extension not in the list falls back to the Unknown type's icons.
                    if ((model = Globals.FileTypeList.Find(m => m.Extend == baseModel.FileType.ToLower())) == null)
                    {
                        model = Globals.FileTypeList.Find(m => m.fileTypeEnum == FileTypeEnum.Unknown);
                    }
                    pListModel.FileTypeEnum = model.fileTypeEnum;
                    pListModel.TileIcon = model.TileIcon;
                    pListModel.ListIcon = model.ListIcon;
                    if (pListModel.FileTypeEnum == FileTypeEnum.Image_Res)
                    {
                        // The thumbnail is produced asynchronously. The callback receives the
                        // model back as res and replaces both icons only when the thumbnail file
                        // exists, so a failed thumbnail leaves the type icon in place.
                        CommonMethod.GetImageResThumbnail(pListModel.Url, pListModel, (thumb, res) =>
                        {
                            if (!string.IsNullOrEmpty(thumb) && File.Exists(thumb))
                            {
                                Model.FileInfoViewModel fileModel = res as Model.FileInfoViewModel;
                                if (fileModel != null)
                                {
                                    fileModel.TileIcon = thumb;
                                    fileModel.ListIcon = thumb;
                                }
                            }
                        }, 53, 60);
                    }

                    // Looks for a copy already downloaded that matches hash, resource type, public
                    // flag and id. A hit sets LocalPath and IsDownloaded, so opening the entry
                    // plays the local file instead of downloading it.
                    DownloadModel<object> DownloadModel = CommonMethod.LocalFileIsExists(baseModel.Hash, baseModel.ResType, CommonMethod.GetIsPublic(baseModel.ResOwner), baseModel.Id);
                    if (DownloadModel != null)
                    {
                        pListModel.LocalPath = DownloadModel.LocalPath;
                        pListModel.IsDownloaded = true;
                    }
                }
                else
                {
                    // All folders share the folder icon. Their Children stay empty until the
                    // folder is opened and FillList fetches them.
                    model = Globals.FileTypeList.Find(m => m.fileEnum == FileEnum.Folder);
                    pListModel.TileIcon = model.TileIcon;
                    pListModel.ListIcon = model.ListIcon;
                }
                return pListModel;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            // Reached only after an exception has been logged.
            return new Model.FileInfoViewModel();
        }

        /// <summary>
        /// Fetches one folder's listing from the server and hands it to the other overload. The
        /// arguments sent are the parent id, the customer id and "0". A null reply leaves both the
        /// cache and the shown rows as they were.
        /// </summary>
        private void FillList(ObservableCollection<FileInfo> list, int parentId)
        {
            try
            {
                // The lock is taken before the network call and held through the nested overload,
                // which locks the same object again. Monitor locks are re-entrant on the same
                // thread, so this does not deadlock, and a competing fill waits until both calls
                // return.
                lock (lockObj)
                {
                    isStop = false;
                    var webList = GetDataList<IEnumerable<CubeResourceModel>>("GetCubeCourseDirtectoryContentByParentId", new string[] { parentId.ToString(), Globals.LoginUserInfo.CustomerId.ToString(), "0" });
                    if (webList != null)
                    {
                        // A stop set while the request was in flight means a newer fill is
                        // waiting, so this result is dropped without touching the cache or
                        // SelectedList.
                        if (isStop)
                            return;
                        FillList(list, webList);
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// This overload has two modes. With webList, it empties list (the folder's cached
        /// Children), then builds a model for each server item, appends it to list and shows it.
        /// With webList null, it shows the cached list again and re-reads each entry's download
        /// state from the local
        /// cache, which picks up downloads finished while another folder was open. It runs on a
        /// background task, so every SelectedList change goes through Element's dispatcher.
        /// </summary>
        private void FillList(ObservableCollection<FileInfo> list, IEnumerable<CubeResourceModel> webList = null)
        {
            try
            {
                lock (lockObj)
                {
                    // The fill holding the lock is the current one, so a stop meant for an
                    // earlier fill is cleared here.
                    isStop = false;
                    // The empty-list placeholder is hidden before rows load, and at the end it is
                    // shown again only if the list ended up empty.
                    IsNoDataVisibility = Visibility.Collapsed;
                    // Invoke blocks until the UI thread has cleared the rows, so the adds that
                    // follow never interleave with the clear.
                    Element.Dispatcher.Invoke(new Action(() =>
                    {
                        SelectedList.Clear();
                    }));
                    if (webList != null)
                    {
                        // The cached Children are rebuilt from scratch, so a refill replaces
                        // earlier results instead of appending to them.
                        list.Clear();
                        foreach (var item in webList)
                        {
                            var model = InitModel(item);
                            list.Add(model);
                            // After a stop, items still go into list so the cache stays complete,
                            // but they are no longer shown; the newer fill that set the stop
                            // redraws the rows from its own data.
                            if (!isStop)
                            {
                                Element.Dispatcher.Invoke(new Action(() =>
                                {
                                    SelectedList.Add(model);
                                }));
                                // Only the first rows are paced. With 30 items the loop sleeps 10
                                // ms after each one, about 300 ms in all, so the UI draws them one
                                // by one; from the 50th item on it runs without pauses.
                                if (list.Count < 50)
                                    System.Threading.Thread.Sleep(10);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Clearing the checks only in import mode means a folder revisited
                            // during an import starts with nothing ticked.
                            if (IsCloudImport)
                            {
                                list[i].IsChecked = false;
                            }
                            DownloadModel<object> DownloadModel = CommonMethod.LocalFileIsExists(list[i].BaseModel.Hash, list[i].BaseModel.ResType, CommonMethod.GetIsPublic(list[i].BaseModel.ResOwner), list[i].BaseModel.Id);
                            if (DownloadModel != null)
                            {
                                list[i].LocalPath = DownloadModel.LocalPath;
                                ((Model.FileInfoViewModel)list[i]).IsDownloaded = true;
                            }
                            // Unlike the server branch, a stop here ends the loop at once and
                            // leaves the remaining cached rows unshown.
                            if (isStop)
                                break;
                            Element.Dispatcher.Invoke(new Action(() =>
                            {
                                // The lambda reads the loop variable i. It still holds this
                                // iteration's value when the lambda runs, because Invoke waits for
                                // the lambda to finish before the loop moves on.
                                SelectedList.Add(list[i]);
                            }));
                            if (list.Count < 50)
                                System.Threading.Thread.Sleep(10);
                        }
                    }
                    if (!list.Any())
                    {
                        IsNoDataVisibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 刷新当前数据
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            // Reloads the open folder from the server into the last breadcrumb's Children, using
            // its Id; a fill still running is asked to stop first.
            if (task != null && !task.IsCompleted) { isStop = true; }
            task = new Task(() =>
            {
                FillList(Navigate[Navigate.Count - 1].Children, Navigate[Navigate.Count - 1].Id);
                isStop = false;
            });
            task.Start();
        }

        #region 回调函数

        /// <summary>
        /// 上传成功回调
        /// </summary>
        private void UploadPool_UploadCompleted(object sender, EventArgs e)
        {
            //刷新当前可用空间
            MainWindowNewViewModel.Instance.RefreshUserCurrentStorageSize();
            FileInfo fileInfo;
            // The pool passes the created server record as sender. Any other sender ends the
            // handler after the storage refresh above.
            var baseModel = sender as CubeResourceModel;
            if (baseModel == null) return;
            fileInfo = new FileInfo();
            fileInfo = InitModel(baseModel);
            // Searches the cached tree from the root; for example, ParentId 0 matches the root
            // itself. If the parent folder was never opened, its Children are not cached and
            // nothing is added; the entry appears when that folder is first fetched.
            FileInfo parentModel = FindParentModel(_rootDir, baseModel.ParentId);
            if (parentModel != null)
            {
                parentModel.Children.Add(fileInfo);
                // The row appears on screen only when the upload's parent is the open folder;
                // otherwise the entry only joins the cache.
                if (Navigate[Navigate.Count - 1].Id == baseModel.ParentId)
                {
                    Element.Dispatcher.Invoke(new Action(() =>
                    {
                        SelectedList.Add(fileInfo);
                    }));
                }
                DataListValidate();
            }
            // Several uploads can share a name, so the most recent completed one by StartTime
            // supplies the hash for this entry.
            var uploadModel = UploadPool.UploadCompleteList.OrderByDescending(m => m.StartTime).FirstOrDefault(model => model.Name == baseModel.Name);
            if (uploadModel != null)
            {
                fileInfo.HashCode = uploadModel.HashCode;
            }
            // The notice is shown whether or not the entry could be placed in the cached tree.
            Globals.ShowToolTip(string.Format("资源：{0}，上传完成。", baseModel.Name));
        }

        /// <summary>
        /// 下载成功回调
        /// </summary>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                var model = sender as DownloadModel<object>;
                // A sender that is not a download model throws into the catch below, which only
                // logs it.
                if (model == null) throw new ArgumentNullException();
                // Only rows currently shown are matched by Id. Entries in other cached folders
                // pick up the finished download when FillList redraws them from the cache.
                var fileInfo = SelectedList.FirstOrDefault(m => m.Id == model.Id) as Model.FileInfoViewModel;
                if (fileInfo != null)
                {
                    fileInfo.IsDownloaded = true;
                    fileInfo.LocalPath = model.LocalPath;
                    Globals.ShowToolTip(string.Format("资源：{0}，下载完成。", model.Name));
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 已下载完成，标志开始下载属性
        /// </summary>
        private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
        {
            var model = sender as DownloadModel<object>;
            foreach (var item in SelectedList)
            {
                var file = item as Model.FileInfoViewModel;
                // Clears the started flag on the matching shown row, so that opening it can start
                // a download or playback again. Rows not on screen keep their flag.
                if (file != null && file.Id == model.Id)
                {
                    file.IsDownloadStarted = false;
                    break;
                }
            }
        }
        #endregion

        private void FileInfo_EventOpenFolderCommand(object sender, EventArgs e)
        {
            var model = sender as Model.FileInfoViewModel;
            if (model == null) throw new ArgumentNullException();
            // Starting explorer with "/select," opens the containing folder with the file
            // highlighted. If the file has been moved or deleted, the entry reverts to not
            // downloaded, so the next open fetches it again.
            if (File.Exists(model.LocalPath))
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = "explorer";
                process.StartInfo.Arguments = "/select," + model.LocalPath;
                process.Start();
            }
            else
            {
                model.LocalPath = "";
                model.IsDownloaded = false;
            }
        }

        private void FileInfo_EventDelCommand(object sender, EventArgs e)
        {
            try
            {
                Model.FileInfoViewModel model = sender as Model.FileInfoViewModel;
                if (model == null)
                {
                    throw new ArgumentNullException();
                }
                // Goes through the same confirmation and server delete as the toolbar command.
                DeleteModel(model);
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void FileInfo_EventPasteCommand(object sender, EventArgs e)
        {
            try
            {
                Model.FileInfoViewModel model = sender as Model.FileInfoViewModel;
                if (model == null) throw new ArgumentNullException();
                // Pastes with the clicked entry's Id as parent, not the open folder. A folder whose
                // children are cached gets the new entry too; an uncached one fetches it on open.
                FileInfo fileInfo = PasteModel(model.Id, "粘贴_");
                if (fileInfo != null && model.Children.Count > 0)
                    model.Children.Add(fileInfo);
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void FileInfo_EventDownloadCommand(object sender, EventArgs e)
        {
            try
            {
                Model.FileInfoViewModel model = sender as Model.FileInfoViewModel;
                if (model == null) throw new ArgumentNullException();
                // A resource queues one file. A folder downloads its whole server subtree into a
                // matching local directory structure.
                if (model.FileEnum == FileEnum.Resource)
                {
                    DownloadModel(model);
                }
                else if (model.FileEnum == FileEnum.Folder)
                {
                    DownloadFolder(model);
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 路径导航
        /// </summary>
        private void FileInfo_EventNavigateCommand(object sender, EventArgs e)
        {
            try
            {

                var model = sender as Model.FileInfoViewModel;
                if (model == null) return;
                // Walks the breadcrumb from the end and moves every entry that is not the clicked
                // one into _oldNavigate, until the clicked entry is last. Example: with Root > A >
                // B > C and A clicked, C and then B move, so _oldNavigate lists B, C and the
                // breadcrumb becomes Root > A. If no entry matches, every entry moves and no fill
                // starts.
                for (int i = Navigate.Count - 1; i >= 0; i--)
                {
                    if (model.Key != Navigate[i].Key)
                    {
                        _oldNavigate.Insert(0, Navigate[i]);
                        Navigate.RemoveAt(i);
                    }
                    else
                    {
                        // Search-result breadcrumbs are recognised only by this name suffix, which
                        // the search command builds into their names.
                        if (model.BaseModel.Name.Contains("的搜索结果"))
                        {
                            ShowControl = searchCourseSpaceControl;
                        }
                        else
                        {
                            ShowControl = courseSpaceControl;
                        }
                        if (task != null && !task.IsCompleted) { isStop = true; }
                        task = new Task(() =>
                        {
                            // The clicked folder redraws from its cached Children without a server
                            // request, so changes made elsewhere show up only after Refresh.
                            FillList(model.Children);
                            isStop = false;
                        });
                        task.Start();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void FileInfo_EventOpenCommand(object sender, EventArgs e)
        {
            Model.FileInfoViewModel model = sender as Model.FileInfoViewModel;
            if (model == null) return;
            switch (model.FileEnum)
            {
                case FileEnum.Resource://预览
                    try
                    {
                        // A recorded download whose file is gone is reset and nothing opens;
                        // opening the entry again then downloads or streams it.
                        if (model.IsDownloaded)
                        {
                            if (!File.Exists(model.LocalPath))
                            {
                                model.LocalPath = "";
                                model.IsDownloaded = false;
                                return;
                            }
                            CommonMethod.OpenPlayer(model.LocalPath);
                        }
                        else
                        {
                            if (!model.IsDownloadStarted)
                            {
                                // MP4 resources stream from their Url instead of being downloaded
                                // first. Because Extend is lower-cased, ".MP4" streams too.
                                if (model.Extend.ToLower() == ".mp4")
                                {
                                    CommonMethod.PlayerVideo(model.Url, model.Name);
                                }
                                else
                                {
                                    DownloadModel(model);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                    break;
                case FileEnum.Folder://进入文件夹
                    try
                    {
                        // Opening a folder whose Id is already on the breadcrumb does nothing.
                        if (Navigate.FirstOrDefault(x => x.Id == model.Id) == null)
                        {
                            Navigate.Add(model);
                            // Entering a new folder discards the entries that earlier breadcrumb
                            // jumps left behind.
                            _oldNavigate.Clear();
                            ShowControl = courseSpaceControl;
                            // An empty Children list counts as not yet fetched, so a folder that
                            // really is empty asks the server again every time it is opened.
                            if (model.Children.Count == 0)
                            {
                                if (task != null && !task.IsCompleted) { isStop = true; }
                                task = new Task(() =>
                                {
                                    FillList(model.Children, model.Id);
                                    isStop = false;
                                });
                                task.Start();
                            }
                            else
                            {
                                if (task != null && !task.IsCompleted) { isStop = true; }
                                task = new Task(() =>
                                {
                                    FillList(model.Children);
                                    isStop = false;
                                });
                                task.Start();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                    break;
                default:
                    break;
            }
        }

        private ICommand _newFolderCommand = null;
        /// <summary>
        /// 新建文件夹
        /// </summary>
        public ICommand NewFolderCommand
        {
            get
            {
                if (_newFolderCommand == null)
                {
                    _newFolderCommand = new Control.RelayCommand(param =>
                    {
                        CreateFolder();
                    });
                }
                return _newFolderCommand;
            }
        }

        private ICommand _downloadModelCommand = null;
        /// <summary>
        /// 选择的资源下载
        /// </summary>
        public ICommand DownloadModelCommand
        {
            get
            {
                if (_downloadModelCommand == null)
                {
                    _downloadModelCommand = new Control.RelayCommand(param =>
                    {
                        try
                        {
                            // The command parameter is the row to download. A missing parameter,
                            // or one that is not a FileInfoViewModel, shows a hint instead.
                            Model.FileInfoViewModel model = param as Model.FileInfoViewModel;
                            if (model == null)
                            {
                                Globals.ShowToolTip("请选择要下载的资源。");
                                return;
                            }
                            if (model.FileEnum == FileEnum.Resource)
                            {
                                DownloadModel(model);
                            }
                            else if (model.FileEnum == FileEnum.Folder)
                            {
                                DownloadFolder(model);
                            }
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _downloadModelCommand;
            }
        }

        private ICommand _deleteCommand = null;
        /// <summary>
        /// 删除
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new Control.RelayCommand(param =>
                    {
                        try
                        {
                            // Only the first shown entry with IsSelected set is deleted, even when
                            // several are selected.
                            var model = SelectedList.FirstOrDefault(m => ((Model.FileInfoViewModel)m).IsSelected);
                            if (model == null) return;
                            DeleteModel(model);
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _deleteCommand;
            }
        }

        private ICommand _pasteCommand = null;
        /// <summary>
        /// 复制
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                if (_pasteCommand == null)
                {
                    _pasteCommand = new Control.RelayCommand(param =>
                    {
                        try
                        {
                            // Only users at level 1 are checked against the storage limit before a
                            // paste.
                            if (Globals.LoginUserInfo.UserLevel == 1)
                            {
                                if (MainWindowNewViewModel.Instance.StorageModel.IsBeyondStorage)
                                {
                                    Globals.ShowToolTip("当前存储空间已达到上限，建议删除不必要文件以保证您的正常使用");
                                    return;
                                }
                            }
                            // The clipboard is read here, before any Task starts; WPF clipboard
                            // access needs an STA thread, and a thread-pool task does not provide
                            // one.
                            IDataObject dataObject = Clipboard.GetDataObject();
                            //当前粘贴板的内容为课程所需资源(可以为文件夹，也可以是资源,外面的复制是资源包信息)
                            if (dataObject.GetDataPresent(typeof(List<Model.CoursePackage.ProjectResourceModel>)))
                            {
                                var list = dataObject.GetData(typeof(List<Model.CoursePackage.ProjectResourceModel>)) as List<Model.CoursePackage.ProjectResourceModel>;
                                if (list.Count() == 0) return;
                                Task.Factory.StartNew(() =>
                                {
                                    // Items whose resOrDirType is 0 get a notice and are skipped,
                                    // and the loop goes on with the rest. Every other item is
                                    // copied one server call at a time.
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        FileInfo fileInfo;
                                        //资源包
                                        if (list[i].resOrDirType == 0)
                                        {
                                            Globals.ShowToolTip("不能粘贴课程文件夹");
                                            continue;
                                        }
                                        else
                                        {
                                            // The server copies the package item into the open
                                            // folder. A null reply skips the item without a
                                            // notice.
                                            Model.CoursePackage.CopyPackageAndSpaceResInput input = new Model.CoursePackage.CopyPackageAndSpaceResInput()
                                            {
                                                PackageDirId = list[i].ParentId,
                                                SpaceDirId = Navigate[Navigate.Count - 1].Id,
                                                DirOrResId = list[i].Id,
                                                DirOrResType = list[i].resOrDirType
                                            };
                                            Model.CoursePackage.ProjectResourceModel resModel = Communication.TerminalPool.Read<Model.CoursePackage.ProjectResourceModel>(Communication.TerminalPool.CommandList["CopyPackageResToSpace"].SetValue(null, input).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", list[i].Name, "", ""));
                                            if (resModel == null)
                                                continue;
                                            // The returned package record is mapped onto a
                                            // cloud-drive record so InitModel can build a normal
                                            // row; a missing Size becomes 0, and the item's Id
                                            // also serves as VECResourcesId.
                                            CubeResourceModel baseModel = new CubeResourceModel();
                                            baseModel.Id = resModel.Id;
                                            baseModel.Name = resModel.Name;
                                            baseModel.FileName = resModel.Name;
                                            baseModel.ParentId = resModel.ParentId;
                                            baseModel.ResOwner = resModel.ResOwner;
                                            baseModel.ResType = resModel.ResType;
                                            baseModel.Size = resModel.Size == null ? 0 : (long)resModel.Size;
                                            baseModel.VECResourcesId = resModel.Id;
                                            baseModel.UpdateDate = resModel.UpdateDate;
                                            baseModel.Url = resModel.Url;
                                            baseModel.FileType = resModel.Type;
                                            baseModel.Type = resModel.resOrDirType;
                                            baseModel.Hash = resModel.HashCode;
                                            fileInfo = InitModel(baseModel);
                                            Element.Dispatcher.Invoke(new Action(() =>
                                            {
                                                SelectedList.Add(fileInfo);
                                            }));
                                            // The row goes into both the shown list and the open
                                            // folder's cache, so a later cached redraw keeps it.
                                            Navigate[Navigate.Count - 1].Children.Add(fileInfo);
                                            DataListValidate();
                                        }
                                    }
                                    //刷新当前可用空间
                                    MainWindowNewViewModel.Instance.RefreshUserCurrentStorageSize();
                                });
                            }
                            else
                            {
                                // Any other clipboard content is pasted into the open folder on
                                // the calling thread. A null result means the paste was refused or
                                // failed, and nothing changes.
                                FileInfo fileInfo = PasteModel(Navigate[Navigate.Count - 1].Id, "粘贴_");
                                if (fileInfo != null)
                                {
                                    //刷新当前可用空间
                                    MainWindowNewViewModel.Instance.RefreshUserCurrentStorageSize();
                                    SelectedList.Add(fileInfo);
                                    Navigate[Navigate.Count - 1].Children.Add(fileInfo);
                                    DataListValidate();

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _pasteCommand;
            }
        }

        private ICommand _addLocalCommand = null;
        /// <summary>
        /// 添加本地文件
        /// </summary>
        public ICommand AddLocalCommand
        {
            get
            {
                if (_addLocalCommand == null)
                {
                    _addLocalCommand = new Control.RelayCommand(param =>
                    {
                        try
                        {
                            // The parameter picks the mode: "File" opens a multi-select file
                            // picker and "Folder" opens a folder picker. Any other value does
                            // nothing.
                            if (param == null) { return; }
                            //添加资源
                            if (param.ToString() == "File")
                            {
                                System.Windows.Forms.OpenFileDialog OfDialog = new System.Windows.Forms.OpenFileDialog();
                                // The nine filter strings are joined with '|' into one Filter
                                // value, so each FileDialogFilter entry must itself be a complete
                                // description|pattern pair.
                                OfDialog.Filter = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}",
                                    FileDialogFilter.AllFilter,
                                    FileDialogFilter.PictureFilter,
                                    FileDialogFilter.VideoFilter,
                                    FileDialogFilter.Unity3dFilter,
                                    FileDialogFilter.WordFilter,
                                    FileDialogFilter.ExcelFilter,
                                    FileDialogFilter.PPtFilter,
                                    FileDialogFilter.PdfFilter,
                                    FileDialogFilter.FlashFilter);
                                OfDialog.Multiselect = true;
                                OfDialog.RestoreDirectory = true;
                                if (OfDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    // The refused-file counter is reset before the files are
                                    // processed. Afterwards a single warning reports how many .jgr
                                    // files AddLocalResource refused.
                                    uploadCountError = 0;
                                    Task.Factory.StartNew(() =>
                                    {
                                        // The wait indicator stays up while every chosen file is
                                        // checked and handed to the upload queue.
                                        IsWaitVisibility = Visibility.Visible;
                                        foreach (var path in OfDialog.FileNames)
                                        {
                                            AddLocalResource(path.ToString());
                                        }
                                        IsWaitVisibility = Visibility.Collapsed;
                                        if (uploadCountError > 0)
                                        {
                                            CustomerMssageBox.Warning(uploadCountError + "个资源由于版权保护不能上传，只能上传在这台电脑上授权的资源。");
                                        }
                                    });
                                }
                            }
                            //添加文件夹
                            else if (param.ToString() == "Folder")
                            {
                                System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                                folderDialog.Description = "请选择要上传的文件夹";
                                folderDialog.ShowNewFolderButton = false;
                                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    if (Directory.Exists(folderDialog.SelectedPath))
                                    {
                                        Task.Factory.StartNew(() =>
                                        {
                                            uploadCountError = 0;
                                            // The chosen folder's own name is made unique among
                                            // the shown folders. Its contents keep their names and
                                            // go under the new server folder.
                                            UpLoadDirectory(folderDialog.SelectedPath, GetName(Path.GetFileName(folderDialog.SelectedPath), "", FileEnum.Folder), Navigate[Navigate.Count - 1].Id);
                                            if (uploadCountError > 0)
                                            {
                                                CustomerMssageBox.Warning(uploadCountError + "个资源由于版权保护不能上传，只能上传在这台电脑上授权的资源。");
                                            }
                                        });
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _addLocalCommand;
            }
        }
        private ICommand _addCloudCommand = null;
        /// <summary>
        /// 导入云端资源
        /// </summary>
        public ICommand AddCloudCommand
        {
            get
            {
                if (_addCloudCommand == null)
                {
                    _addCloudCommand = new Control.RelayCommand(param =>
                    {
                        AddCloudResource();
                    });
                }
                return _addCloudCommand;
            }
        }

        /// <summary>
        /// 拖拽添加
        /// </summary>
        public ICommand DropCommand
        {
            get
            {
                // Each read of this property returns a new command object.
                return new DelegateCommand<Command.ExCommandParameter>(p =>
                {
                    try
                    {
                        var ee = p.EventArgs as DragEventArgs;
                        if (ee == null) return;
                        IsDragMaskVisibility = Visibility.Collapsed;
                        // Dropped paths may mix folders and files. Folders upload with their whole
                        // tree, files go through the same checks as picked files, and paths that
                        // are neither are skipped.
                        if (ee.Data.GetDataPresent(DataFormats.FileDrop))
                        {
                            Array array = (Array)ee.Data.GetData(DataFormats.FileDrop);
                            if (array != null)
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    IsWaitVisibility = Visibility.Visible;
                                    uploadCountError = 0;
                                    foreach (string item in array)
                                    {
                                        if (Directory.Exists(item))
                                        {
                                            UpLoadDirectory(item, GetName(Path.GetFileName(item), "", FileEnum.Folder), Navigate[Navigate.Count - 1].Id);
                                        }
                                        else if (File.Exists(item))
                                        {
                                            AddLocalResource(item);//item存储本地文件路径及名称
                                        }
                                    }
                                    IsWaitVisibility = Visibility.Collapsed;
                                    if (uploadCountError > 0)
                                    {
                                        CustomerMssageBox.Warning(uploadCountError + "个资源由于版权保护不能上传，只能上传在这台电脑上授权的资源。");
                                    }
                                });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                }, p =>
                {
                    return true;
                });
            }
        }

        /// <summary>
        /// 拖拽经过
        /// </summary>
        public ICommand DragOverCommand
        {
            get
            {
                return new DelegateCommand<Command.ExCommandParameter>(p =>
                {
                    try
                    {
                        var ee = p.EventArgs as DragEventArgs;
                        if (ee == null) return;
                        IsDragMaskVisibility = Visibility.Visible;
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                }, p =>
                {
                    return true;
                });
            }
        }

        /// <summary>
        /// 拖拽离开
        /// </summary>
        public ICommand DragLeaveCommand
        {
            get
            {
                return new DelegateCommand<Command.ExCommandParameter>(p =>
                {
                    try
                    {
                        var ee = p.EventArgs as DragEventArgs;
                        if (ee == null) return;
                        IsDragMaskVisibility = Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                }, p =>
                {
                    return true;
                });
            }
        }

        private ICommand _searchCourseSpaceCommand = null;
        /// <summary>
        /// 检索
        /// </summary>
        public ICommand SearchCourseSpaceCommand
        {
            get
            {
                if (_searchCourseSpaceCommand == null)
                {
                    _searchCourseSpaceCommand = new Control.RelayCommand(param =>
                    {
                        // "0" searches from the root. When a folder below the root is open, its Id
                        // limits the search; for example, Root > A with A's Id 12 searches with
                        // "12".
                        string packageId = "0";
                        if (param == null || string.IsNullOrEmpty(param.ToString()))
                        {
                            Globals.ShowToolTip("请输入需要查找的关键字！");
                        }
                        else
                        {
                            #region 设置导航
                            if (Navigate.Count > 1)
                            {
                                packageId = Navigate[Navigate.Count - 1].Id.ToString();
                            }
                            #endregion
                            if (task != null && !task.IsCompleted)
                            { isStop = true; }
                            task = new Task(() =>
                            {
                                // The arguments sent are the scope id, null and the query text.
                                var webList = GetDataList<IEnumerable<CubeResourceModel>>("SearchVECResources", new string[] { packageId, null, param.ToString() });
                                if (webList != null)
                                {
                                    // A new breadcrumb entry holds the results. Its Id is the
                                    // scope folder's, its name embeds the query, and it gets only
                                    // the navigate handler.
                                    FileInfo _srootDir = new Model.FileInfoViewModel()
                                    {
                                        BaseModel = new CubeResourceModel() { Id = Convert.ToInt32(packageId), Name = string.Format("\"{0}\"的搜索结果", param.ToString()) }
                                    };
                                    ((Model.FileInfoViewModel)_srootDir).EventNavigateCommand += FileInfo_EventNavigateCommand;
                                    Element.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // Only one search breadcrumb is kept: an earlier one is
                                        // removed before the new one is appended, so repeated
                                        // searches do not stack result entries.
                                        if (Navigate.FirstOrDefault(n => n.BaseModel.Name.Contains("的搜索结果")) != null)
                                        {
                                            Navigate.Remove(Navigate.First(n => n.BaseModel.Name.Contains("的搜索结果")));
                                        }
                                        Navigate.Add(_srootDir);
                                        ShowControl = searchCourseSpaceControl;
                                    }));
                                    if (webList != null)
                                    {
                                        // Results go into this entry's Children, so jumping back
                                        // to it later redraws them from the cache.
                                        FillList(_srootDir.Children, webList);
                                    }
                                }
                                isStop = false;
                            });
                            task.Start();
                        }
                    });
                }
                return _searchCourseSpaceCommand;
            }
        }


        private ICommand _keyBoardDeleteCommand = null;
        /// <summary>
        /// 	键盘操作	删除文件
        /// </summary>
        public ICommand KeyBoardDeleteCommand
        {
            get
            {
                if (_keyBoardDeleteCommand == null)
                {
                    _keyBoardDeleteCommand = new Control.RelayCommand(param =>
                    {
                        try
                        {
                            // Uses the same selection rule as DeleteCommand: the first shown row
                            // with IsSelected set.
                            var model = SelectedList.FirstOrDefault(m => ((Model.FileInfoViewModel)m).IsSelected);
                            if (model == null) return;
                            DeleteModel(model);
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _keyBoardDeleteCommand;
            }
        }

        #region 实现方法

        /// <summary>
        /// Recreates a local directory tree on the server. It creates the folder record
        /// synchronously, then recurses into subdirectories, then queues each file for upload under
        /// the new folder's id. Example: uploading C:\A with subfolder B and file x.txt creates A
        /// under parentID, then B under A, then queues x.txt with A as parent. If the server
        /// returns no positive id, the whole subtree is skipped.
        /// </summary>
        private void UpLoadDirectory(string directoryPath, string directoryName, int parentID, Model.FileInfoViewModel parentModel = null)
        {
            try
            {
                if (!System.IO.Directory.Exists(directoryPath))
                {
                    return;
                }
                CubeResourceModel folder = new CubeResourceModel()
                {
                    CreateDate = DateTime.Now,
                    CustomerId = Globals.LoginUserInfo.CustomerId,
                    Deleted = false,
                    EnterpriseId = Globals.LoginUserInfo.EnterpriseId,
                    Id = 0,
                    Order = 0,
                    ParentId = parentID,
                    Published = false,
                    Size = 0,
                    Type = 0,
                    UpdateDate = DateTime.Now,
                }; folder.Name = directoryName;
                // The insert returns the new folder's id; only a positive id counts as created.
                var folderId = Communication.TerminalPool.Read<int>(Communication.TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, folder).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", "文件夹_" + folder.Name, "", ""));
                if (folderId > 0)
                {
                    folder.Id = folderId;
                    Model.FileInfoViewModel fileInfo = null;
                    fileInfo = InitModel(folder);
                    fileInfo.BaseModel = folder;
                    fileInfo.FileEnum = FileEnum.Folder;
                    fileInfo.IsSelected = true;
                    // In nested calls the new folder joins its parent's cached Children, so the
                    // tree in memory matches what was created on the server.
                    parentModel?.Children.Add(fileInfo);
                    // Only a folder created directly inside the open folder becomes a visible row;
                    // deeper folders exist only in the cache.
                    if (parentID == Navigate[Navigate.Count - 1].Id)
                    {
                        Navigate[Navigate.Count - 1].Children.Add(fileInfo);
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            SelectedList.Add(fileInfo);
                        }));
                    }
                    foreach (string directory in System.IO.Directory.GetDirectories(directoryPath))
                    {
                        // Nested names are used as they are; only the top folder name that callers
                        // pass in goes through GetName.
                        UpLoadDirectory(directory, Path.GetFileName(directory), folder.Id, fileInfo);
                    }
                    foreach (string file in System.IO.Directory.GetFiles(directoryPath))
                    {
                        AddLocalResource(file, folder.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Checks one local file and, if it is accepted, queues it in UploadPool together with the
        /// server insert command for its record. A parentID of -1 means the open folder. A
        /// presentation first pulls in the files it links to, and a .jgr file must pass an
        /// authorization check and a trailer check, or it is counted in uploadCountError.
        /// </summary>
        private void AddLocalResource(string path, int parentID = -1)
        {
            // The test looks at the whole path, not just the file name, and rejects a path that
            // contains no '.' at all.
            if (!path.Contains("."))
            {
                Globals.ShowToolTip("无效的文件名称，无法上传，请检查文件的扩展名。");
                return;
            }
            if (Globals.LoginUserInfo.UserLevel == 1)
            {
                // A level 1 user is stopped when storage is already full, or when this file's size
                // in MB exceeds the remaining space.
                if (MainWindowNewViewModel.Instance.StorageModel.IsBeyondStorage || CommonMethod.GetFileLengthMB(path) > MainWindowNewViewModel.Instance.StorageModel.SurplusStorageSize)
                {
                    Globals.ShowToolTip("存储空间不足");
                    return;
                }
            }
            switch (Path.GetExtension(path).ToLower())
            {
                case ".ppt":
                case ".pptx":
                    // [ThreadStatic] gives each thread its own set but runs no initializer on
                    // those threads, so each thread creates its set on first use.
                    if (_pptScanPaths == null)
                        _pptScanPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    // A presentation already being scanned further up this chain is queued by
                    // that outer call.
                    if (!_pptScanPaths.Add(path))
                        return;
                    try
                    {
                        Command.PPTHelper pptHelper = new Command.PPTHelper();
                        // Each hyperlink target goes back through this method with the same
                        // parent, and the presentation itself is queued after the switch. Example:
                        // A.pptx links to B.pptx, which links back to A; this queues B and then A,
                        // because the inner call for A finds A already in the set and returns.
                        var ppthyperlist = pptHelper.GetHyperList(path);
                        if (ppthyperlist.Count() > 0)
                        {
                            foreach (var item in ppthyperlist)
                            {
                                AddLocalResource(item.Url, parentID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                    finally
                    {
                        // Removing the path after the scan lets the same presentation be queued
                        // again later, from another drop or from a different chain of links.
                        _pptScanPaths.Remove(path);
                    }
                    break;
                case ".jgr":
                    // Without valid authorization every .jgr file is refused and counted.
                    if (!Globals.AuthValid)
                    {
                        uploadCountError++;
                        return;
                    }
                    using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
                    {
                        // Reads the last 8 bytes and compares them, as UTF-16 text, with two
                        // marker constants. A file that ends in neither marker skips the further
                        // check and is accepted.
                        fs.Position = fs.Length - 8;
                        byte[] bufferString = new byte[8];
                        fs.Read(bufferString, 0, 8);
                        if (Encoding.Unicode.GetString(bufferString) == Encoding.Unicode.GetString(ResLibrary.Control.SouceLoad.BUFFER_NE) || Encoding.Unicode.GetString(bufferString) == Encoding.Unicode.GetString(ResLibrary.Control.SouceLoad.BUFFER_ND))
                        {
                            byte[] pwdBuffer = new byte[32];
                            fs.Position = fs.Length - 17;
                            byte[] bChar = new byte[9];
                            fs.Read(bChar, 0, 9);
                            string keyChar = Encoding.Default.GetString(bChar);

                            // The first character of 9 bytes read near the end of the file decides
                            // which of two tail offsets holds a 32-byte block. That block must
                            // equal NEW_SECURITY as UTF-16 text, or the file is refused and
                            // counted.
                            if (keyChar.StartsWith("@"))
                            {
                                fs.Position = fs.Length - 49;
                                fs.Read(pwdBuffer, 0, 32);
                            }
                            else
                            {
                                fs.Position = fs.Length - 40;
                                fs.Read(pwdBuffer, 0, 32);
                            }
                            string pwdString = Encoding.Unicode.GetString(pwdBuffer);
                            string portString = Encoding.Unicode.GetString(ResLibrary.Control.SouceLoad.NEW_SECURITY);
                            if (pwdString != portString)
                            {
                                uploadCountError++;
                                return;
                            }
                        }
                    }
                    break;
            }

            try
            {
                // The name is made unique among shown entries with the same extension, and the
                // file's MD5 hash and size go into the record.
                string name = Path.GetFileNameWithoutExtension(path);
                string extend = Path.GetExtension(path);
                CubeResourceModel model = new CubeResourceModel()
                {
                    Id = 0,
                    Name = GetName(name, extend, FileEnum.Resource),
                    Description = "",
                    CreateDate = DateTime.Now,
                    UpdateDate = DateTime.Now,
                    Published = true,
                    Deleted = false,
                    ParentId = parentID == -1 ? GetParentId() : parentID,
                    Order = 0,
                    EnterpriseId = Globals.LoginUserInfo.EnterpriseId,
                    CustomerId = Globals.LoginUserInfo.CustomerId,
                    Icon = "",
                    Type = 1,
                    FileName = Path.GetFileName(path),
                    FileType = Path.GetExtension(path).ToLower(),
                    Url = "",
                    Size = CommonMethod.GetFileLength(path),
                    CubeResourceRecordId = 0,
                    ResOwner = Globals.ResOwner,
                    ResType = CommonMethod.GetResType(path),
                    Hash = HashUtils.GetMD5HashFromFile(path),
                };
                TransMissionInfo Info = new TransMissionInfo(0, model.Name, path, "", CommonMethod.GetResType(path), CommonMethod.GetIsPublic(Globals.ResOwner));
                UploadModel<object> uploadModelTemp = new UploadModel<object>(Info);
                // The server insert is not sent here; it travels with the upload model as its post
                // command.
                uploadModelTemp.PostCommands = new CommandInfo[] { Communication.TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, model).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", "上传_" + name + extend, "", "") };
                UploadPool.Add(uploadModelTemp);
                Globals.ShowToolTip(string.Format("该资源：{0}，加入上传队列。", model.Name));
            }
            catch (Exception ex)
            {
                // Hash errors carry a fixed prefix, which is stripped so the tooltip shows only
                // the underlying message.
                var msg = ex.Message.Replace("GetMD5HashFromFile() fail,error:", "");
                Globals.ShowToolTip(msg);
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void UploadFileJgrValidate(string[] files)
        {
            bool isJgr = false;
            foreach (var item in files)
            {
                if (Path.GetExtension(item).ToLower() == "jgr")
                {
                    isJgr = true;
                    break;
                }
            }
            if (isJgr)
            {
                if (!Globals.AuthValid)
                {
                    Authorization authorization = new View.More.Authorization();
                    authorization.Owner = Globals.mainWindowNew;
                    authorization.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Detaches the download-completed and upload-completed handlers that Initialization
        /// attached.
        /// </summary>
        public void UnSubscribe()
        {
            DownloadPool.DownloadCompleted -= DownloadPool_DownloadCompleted;
            UploadPool.UploadCompleted -= UploadPool_UploadCompleted;
        }

        #region 导入云端

        /// <summary>
        /// 导入云端资源
        /// </summary>
        private void AddCloudResource()
        {
            try
            {
                // Importing requires one of three client codes in the enterprise's authorization
                // list; without any of them an info box refuses the import.
                if (!Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00011") && !Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00012") && !Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00013"))
                {
                    CustomerMssageBox.Info("没有权限导入");
                    return;
                }
                if (Globals.LoginUserInfo.UserLevel == 1)
                {
                    if (MainWindowNewViewModel.Instance.StorageModel.IsBeyondStorage)
                    {
                        Globals.ShowToolTip("当前存储空间已达到上限，建议删除不必要文件以保证您的正常使用");
                        return;
                    }
                }
                var window = new View.CourseSpace.AddCloudResource(1);
                if (window.ShowDialog() == true)
                {
                    // The chosen cloud items and the open folder's id are captured on the UI
                    // thread before the background import starts.
                    CloudResOrDirsImportSpaceInput cloudResOrDirImportModel = new CloudResOrDirsImportSpaceInput();
                    cloudResOrDirImportModel.CloudResOrDirs = window.CheckCloudResOrDir;
                    cloudResOrDirImportModel.ParentDirId = GetParentId();
                    Task.Factory.StartNew(() =>
                    {
                        IsWaitVisibility = Visibility.Visible;
                        // The server imports every chosen item in one call and returns the created
                        // records. Each record becomes a row in the open folder and in its cache.
                        var list = Communication.TerminalPool.Read<IEnumerable<CubeResourceModel>>(Communication.TerminalPool.CommandList["CloudResOrDirsImportSpace"].SetValue(null, cloudResOrDirImportModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", "云端导入_" + cloudResOrDirImportModel.CloudResOrDirs.Count + "个资源", "", ""));
                        IsWaitVisibility = Visibility.Collapsed;
                        if (list != null)
                        {
                            foreach (var item in list)
                            {
                                var model = InitModel(item);
                                Navigate[Navigate.Count - 1].Children.Add(model);
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    SelectedList.Add(model);
                                }));
                            }
                            DataListValidate();
                            //刷新当前可用空间
                            MainWindowNewViewModel.Instance.RefreshUserCurrentStorageSize();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        #endregion

        /// <summary>
        /// Returns name, or name with the first free "(n)" suffix, so that it does not clash with a
        /// shown entry of the same kind. Folders are compared only with folders, and resources only
        /// with resources of the same extension. Example: with "Doc" and "Doc(1)" shown as .txt,
        /// "Doc" with .txt gives "Doc(2)", while "Doc" with .pdf stays "Doc". An error returns an
        /// empty string.
        /// </summary>
        private string GetName(string name, string extend, FileEnum fileEnum)
        {
            try
            {
                string newName = name;
                int i = 1;
                IList<FileInfo> models = null;
                if (fileEnum == FileEnum.Folder)
                {
                    models = SelectedList.Where(x => x.FileEnum == FileEnum.Folder).ToList();
                }
                else
                {
                    models = SelectedList.Where(x => x.FileEnum == FileEnum.Resource && x.Extend == extend).ToList();
                }
                while (models.FirstOrDefault(x => x.Name == newName) != null)
                {
                    // The suffix is always added to the original name and never stacked, so the
                    // sequence runs Doc(1), Doc(2) and so on.
                    newName = name + string.Format("({0})", i);
                    i++;
                }
                return newName;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return "";
        }

        private void CreateFolder()
        {
            try
            {
                // The default folder name gets a numeric suffix if a shown folder already uses it.
                CubeResourceModel model = new CubeResourceModel()
                {
                    CreateDate = DateTime.Now,
                    CustomerId = Globals.LoginUserInfo.CustomerId,
                    Deleted = false,
                    EnterpriseId = Globals.LoginUserInfo.EnterpriseId,
                    Id = 0,
                    Order = 0,
                    ParentId = Navigate[Navigate.Count - 1].Id,
                    Published = false,
                    Size = 0,
                    Type = 0,
                    UpdateDate = DateTime.Now,
                }; model.Name = GetName("新建文件夹", "", FileEnum.Folder);
                IsWaitVisibility = Visibility.Visible;
                // The insert is sent asynchronously, and its callback can run off the UI thread,
                // which is why the row is added through the dispatcher.
                Communication.TerminalPool.AsyncRead<int>(Communication.TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, model).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", "文件夹_" + model.Name, "", ""), new AsyncCallback((iar) =>
                {
                    try
                    {
                        // The result comes back by casting to the delegate that AsyncRead invoked
                        // and calling EndInvoke, which also rethrows any error from the call into
                        // the catch below.
                        var result = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                        var methodInvoker = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                        var id = methodInvoker.EndInvoke(iar);
                        if (id > 0)
                        {
                            // InitModel runs before the id is set, but it keeps the same record
                            // object as BaseModel, so the id assignment on the next line still
                            // reaches the row.
                            var fileModel = InitModel(model);
                            model.Id = id;
                            fileModel.BaseModel = model;
                            fileModel.FileEnum = FileEnum.Folder;
                            fileModel.IsSelected = true;
                            fileModel.IsEditor = true;
                            Navigate[Navigate.Count - 1].Children.Add(fileModel);
                            Element.Dispatcher.Invoke(new Action(() =>
                            {
                                SelectedList.Add(fileModel);
                            }));
                            DataListValidate();
                        }
                        // The wait indicator is hidden on every outcome, including an id of 0 or
                        // less, which adds nothing.
                        IsWaitVisibility = Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                        IsWaitVisibility = Visibility.Collapsed;
                    }
                }));
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        public void DeleteModel(FileInfo model)
        {
            // After the user confirms, resources and folders use different server commands. A
            // resource's id gets "&type=1" appended, so id 57 is sent as "57&type=1".
            if (CustomerMssageBox.Question("是否确定删除?"))
            {
                switch (model.FileEnum)
                {
                    case FileEnum.Resource:
                        RemoveResource(model, "DeleteCubeResource", "&type=1");
                        break;
                    case FileEnum.Folder:
                        RemoveResource(model, "DeleteDirectory");
                        break;
                    default:
                        break;
                }
            }
        }

        private void RemoveResource(FileInfo model, string key, string args = "")
        {
            try
            {
                string[] strParams = null;
                // The id and the extra arguments form a single string parameter.
                strParams = new string[] { model.Id + args };

                IsWaitVisibility = Visibility.Visible;
                Communication.TerminalPool.AsyncRead<int>(Communication.TerminalPool.CommandList[key].SetValue(strParams).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", model.Name, "", "").SetResourceID(model.Id), new AsyncCallback((iar) =>
                {
                    try
                    {
                        var result = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                        var methodInvokers = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                        var id = methodInvokers.EndInvoke(iar);
                        IsWaitVisibility = Visibility.Collapsed;
                        // Only a result of 1 removes the row and its cached copy; any other result
                        // leaves both in place.
                        if (id == 1)
                        {
                            //刷新当前可用空间
                            MainWindowNewViewModel.Instance.RefreshUserCurrentStorageSize();
                            Element.Dispatcher.Invoke(new Action(() =>
                            {
                                SelectedList.Remove(model);
                            }));
                            Navigate[Navigate.Count - 1].Children.Remove(model);
                            DataListValidate();
                        }
                    }
                    catch (Exception ex)
                    {
                        IsWaitVisibility = Visibility.Collapsed;
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void DownloadModel(Model.FileInfoViewModel model)
        {
            try
            {
                // A local copy found here only refreshes the row's state; the method still goes on
                // to queue a download.
                bool IsPublic = CommonMethod.GetIsPublic(model.BaseModel.ResOwner);
                var DownloadModel = CommonMethod.LocalFileIsExists(model.BaseModel.Hash, model.Extend, IsPublic, model.BaseModel.Id);
                if (DownloadModel != null)
                {
                    model.IsDownloaded = true;
                    model.LocalPath = DownloadModel.LocalPath;
                }
                // An empty download root ends the call, and so does a failed authorization check
                // for this extension and owner.
                string path = CommonMethod.GetDownLoadPath();
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }
                if (!CommonMethod.GetAuthValid(model.Extend, IsPublic))
                {
                    return;
                }
                Task task = new Task(new Action(() =>
                {
                    try
                    {
                        IsWaitVisibility = Visibility.Visible;
                        // The server returns the resource's ancestor folder names. Reading them
                        // from last to first builds the local path from the top down; for example,
                        // ["Unit1", "Course"] under D:\Down gives D:\Down\Course\Unit1.
                        List<string> relativepath = Communication.TerminalPool.Read<List<string>>(Communication.TerminalPool.CommandList["GetCubeCourseDirtectoryResParents"].SetValue(new[] { model.Id.ToString(), "0" }));
                        IsWaitVisibility = Visibility.Collapsed;
                        if (relativepath != null)
                        {
                            string rootPath = path;
                            for (int i = relativepath.Count - 1; i >= 0; i--)
                            {
                                path += "\\" + relativepath[i];
                                // Each appended name must keep the path inside the download root.
                                // A name such as ".." would resolve outside it and ends the
                                // download without a notice.
                                if (!IsInsideFolder(rootPath, path))
                                {
                                    return;
                                }
                                if (!System.IO.Directory.Exists(path))
                                {
                                    System.IO.Directory.CreateDirectory(path);
                                }
                            }
                        }
                        TransMissionInfo Info = new TransMissionInfo();
                        Info.Id = model.Id;
                        Info.IsPublic = CommonMethod.GetIsPublic(model.BaseModel.ResOwner);
                        // GetSaveFileName picks the file name, and the result must still lie
                        // inside the target folder.
                        Info.LocalPath = CommonMethod.GetSaveFileName(path, model.Name, model.Extend, Info.IsPublic);
                        if (!IsInsideFolder(path, Info.LocalPath))
                        {
                            return;
                        }
                        Info.Name = model.Name;
                        Info.ResType = CommonMethod.GetResType(model.FileTypeEnum);
                        Info.Url = model.Url;
                        // Set before queueing, so opening the entry again while the job is pending
                        // does not start another one.
                        model.IsDownloadStarted = true;
                        Info.OperationSystem = Globals.OperationSystem;
                        Info.SystemVersion = Globals.SoftVersion;
                        Info.ModuleName = "备课空间";
                        Info.ObjectName = model.Name;
                        // The download job is created and added on the UI thread, and the row
                        // keeps a reference to it in DownloadModel.
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            DownloadModel<object> downloadModelTemp = new DownloadModel<object>(Info, model.BaseModel.Id) { HashCode = model.BaseModel.Hash };
                            model.DownloadModel = downloadModelTemp;
                            DownloadPool.Add(downloadModelTemp);
                        }));
                        Globals.ShowToolTip(string.Format("资源：{0}，已添加到下载列表。", Info.Name));
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                }));
                task.Start();
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void DownloadFolder(Model.FileInfoViewModel model)
        {
            string path = CommonMethod.GetDownLoadPath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                IsWaitVisibility = Visibility.Visible;
                // The same ancestor list as for a single resource, here requested with "1" as the
                // second argument. Names are appended from last to first under the download root.
                var relativepath = Communication.TerminalPool.Read<IList<string>>(Communication.TerminalPool.CommandList["GetCubeCourseDirtectoryResParents"].SetValue(new[] { model.Id.ToString(), "1" }));
                string rootPath = path;
                if (relativepath != null)
                {
                    //获取文件夹路径
                    for (int i = relativepath.Count - 1; i >= 0; i--)
                    {
                        path += "\\" + relativepath[i];
                        if (!IsInsideFolder(rootPath, path))
                        {
                            IsWaitVisibility = Visibility.Collapsed;
                            CustomerMssageBox.Info("文件夹存在特殊符号，无法下载");
                            return;
                        }
                        // If creating an ancestor directory fails, a notice is shown and no more
                        // names are added, but the download carries on from the path built so far;
                        // if creating the folder itself fails, the download ends.
                        if (!Directory.Exists(path))
                        {
                            try
                            {
                                Directory.CreateDirectory(path);
                            }
                            catch (Exception)
                            {
                                CustomerMssageBox.Info("文件夹存在特殊符号，无法下载");
                                break;
                            }
                        }
                    }
                }
                path = path + "\\" + model.Name;
                if (!IsInsideFolder(rootPath, path))
                {
                    IsWaitVisibility = Visibility.Collapsed;
                    CustomerMssageBox.Info("文件夹存在特殊符号，无法下载");
                    return;
                }
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception)
                    {
                        IsWaitVisibility = Visibility.Collapsed;
                        CustomerMssageBox.Info("文件夹存在特殊符号，无法下载");
                        return;
                    }
                }
                // One call returns the whole subtree, with its nested folders and resources.
                var content = Communication.TerminalPool.Read<CubeCourseDirtectoryContent>(Communication.TerminalPool.CommandList["GetCubeCourseDirtectoryRecursionContentByParentId"].SetValue(new[] { model.Id.ToString(), Globals.LoginUserInfo.CustomerId.ToString(), "0" }));
                IsWaitVisibility = Visibility.Collapsed;
                if (content != null)
                {
                    // When the subtree contains flagged resources and authorization is not valid,
                    // the authorization dialog opens modally on the UI thread. If authorization is
                    // still not valid afterwards, nothing is downloaded.
                    if (content.IsContainsCalnorexRes)
                    {
                        if (!Globals.AuthValid)
                        {
                            Element.Dispatcher.Invoke(new Action(() =>
                            {
                                Authorization authorization = new View.More.Authorization();
                                authorization.Owner = Globals.mainWindowNew;
                                authorization.ShowDialog();
                            }));

                            if (!Globals.AuthValid)
                            {
                                return;
                            }
                        }
                    }
                    DownloadChildCreateFolder(content.CubeCourseDirtectoryContents, content.VECResources, path);
                }
            });
        }

        /// <summary>
        /// Walks the fetched subtree depth first: each level queues its own resources, then creates
        /// each subfolder under the current path and descends into it. A subfolder whose name would
        /// lead out of the parent folder is skipped together with its contents.
        /// </summary>
        private void DownloadChildCreateFolder(List<CubeCourseDirtectoryContent> directoryList, List<VECResourcesDto> resList, string path)
        {
            foreach (var item in resList)
            {
                DownloadModel(item, path);
            }
            foreach (var item in directoryList)
            {
                string CreateFolderpath = path + "\\" + item.Name;
                if (!IsInsideFolder(path, CreateFolderpath))
                {
                    continue;
                }
                if (!Directory.Exists(CreateFolderpath))
                {
                    Directory.CreateDirectory(CreateFolderpath);
                }
                DownloadChildCreateFolder(item.CubeCourseDirtectoryContents, item.VECResources, CreateFolderpath);
            }
        }

        /// <summary>
        /// Queues one resource of a folder download into path. Unlike the single-file version, it
        /// skips resources already in the local cache and does not touch any row state.
        /// </summary>
        private void DownloadModel(VECResourcesDto model, string path)
        {
            try
            {
                bool IsPublic = CommonMethod.GetIsPublic(model.ResOwner);
                var DownloadModel = CommonMethod.LocalFileIsExists(model.Hash, model.Type, IsPublic, model.ID);
                if (DownloadModel != null)
                {
                    return;
                }
                TransMissionInfo Info = new TransMissionInfo();
                Info.Id = model.ID;
                Info.IsPublic = CommonMethod.GetIsPublic(model.ResOwner);
                Info.LocalPath = CommonMethod.GetSaveFileName(path, model.Name, model.Type, Info.IsPublic);
                if (!IsInsideFolder(path, Info.LocalPath))
                {
                    return;
                }
                Info.Name = model.Name;
                Info.ResType = CommonMethod.GetResType(model.Type);
                Info.Url = model.Url;
                Info.OperationSystem = Globals.OperationSystem;
                Info.SystemVersion = Globals.SoftVersion;
                Info.ModuleName = "备课空间";
                Info.ObjectName = model.Name;
                Element.Dispatcher.Invoke(new Action(() =>
                {
                    DownloadPool.Add(new DownloadModel<object>(Info, model.ID) { HashCode = model.Hash });
                }));
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Makes both paths absolute and gives each exactly one trailing separator, then runs a
        /// case-insensitive prefix test. The separator keeps sibling names apart: base C:\D and
        /// path C:\D2\x become "C:\D\" and "C:\D2\x\", so the test fails. C:\D\..\E resolves to
        /// C:\E and also fails, while C:\D itself passes. A path that GetFullPath rejects returns
        /// false.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string path)
        {
            try
            {
                string root = Path.GetFullPath(basePath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the open folder's id, or 0, the root's id, when the breadcrumb is empty and the
        /// index throws.
        /// </summary>
        private int GetParentId()
        {
            try
            {
                return Navigate[Navigate.Count - 1].Id;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return 0;
        }

        /// <summary>
        /// Depth-first search of the cached tree for the folder with this id. It searches only
        /// folders whose Children were already fetched, and null means the folder is not cached.
        /// </summary>
        private FileInfo FindParentModel(FileInfo fileInfo, int parentId)
        {
            FileInfo findModel = null;

            if (fileInfo.Id == parentId)
                return fileInfo;

            foreach (var item in fileInfo.Children)
            {
                if (item.Id == parentId)
                    return item;
                findModel = FindParentModel(item, parentId);
                if (findModel != null)
                    return findModel;
            }
            return findModel;
        }

        /// <summary>
        /// Checks a proposed new name: it rejects the listed characters, and any name that a shown
        /// entry of either kind already uses.
        /// </summary>
        public bool UpdateModeling(string name)
        {
            try
            {
                // The forbidden characters are passed as one comma-separated string.
                if (CommonMethod.IsErrorStr(name, @"/,\,:,*,?,"",<,>,|,;"))
                {
                    Globals.ShowToolTip("不能包含非法字符/\\:*?\"<>| ");
                    return false;
                }
                var findModel = SelectedList.FirstOrDefault(m => m.Name == name);
                if (findModel != null)
                {
                    Globals.ShowToolTip("存在相同的名称");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return false;
        }

        /// <summary>
        /// Sends the edited record as it is; the resource id is attached only for resources, and 0
        /// for folders. A result of 1 refreshes the row's tooltip.
        /// </summary>
        public void UpdateModel(Model.FileInfoViewModel model)
        {
            try
            {
                string typeStr = model.FileEnum == FileEnum.Folder ? "文件夹_" : "资源_";
                Communication.TerminalPool.AsyncRead<int>(Communication.TerminalPool.CommandList["SpaceUpdateCubeResource"].SetValue(null, model.BaseModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", typeStr + model.Name, "", "").SetResourceID(model.FileEnum == FileEnum.Resource ? model.Id : 0), new AsyncCallback((iar) =>
                {
                    try
                    {
                        var result = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                        var methodInvoker = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                        var resultValue = methodInvoker.EndInvoke(iar);
                        if (resultValue == 1)
                        {
                            model.UpdateToolTip();
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Shows the empty-list placeholder exactly when no rows are shown; it is called after adds
        /// and removes made outside FillList.
        /// </summary>
        private void DataListValidate()
        {
            if (SelectedList != null && SelectedList.Any())
            {
                IsNoDataVisibility = Visibility.Collapsed;
            }
            else
            {
                IsNoDataVisibility = Visibility.Visible;
            }
        }

        private FileTypeInfo GetFileTypeInfo(string extend)
        {
            try
            {
                FileTypeInfo model = null;
                // Same lookup as in InitModel: the lowercase extension, falling back to the
                // Unknown type. It returns null only after an exception.
                if ((model = Globals.FileTypeList.Find(m => m.Extend == extend.ToLower())) == null)
                {
                    model = Globals.FileTypeList.Find(m => m.fileTypeEnum == FileTypeEnum.Unknown);
                }
                return model;

            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return null;
        }
        /// <summary>
        /// Pastes a copied row into parentId. A resource becomes a new record that reuses the
        /// source's Url, hash and server paths and is inserted with one write. A folder is copied
        /// on the server by AsyncCopyResource, which returns the copy's id. Either way InitModel
        /// builds the returned row locally, and null means nothing was created.
        /// </summary>
        private FileInfo PasteFileInfoModel(Model.FileInfoViewModel model, int parentId, string action)
        {
            FileInfo fileInfoModel = null;
            if (model != null)
            {
                try
                {
                    CubeResourceModel baseModel = new CubeResourceModel();
                    baseModel.Name = GetName(model.Name, model.Extend, model.FileEnum);
                    baseModel.Type = model.FileEnum == FileEnum.Resource ? 1 : 0;
                    baseModel.FileType = model.Extend;
                    baseModel.EnterpriseId = Globals.LoginUserInfo.EnterpriseId;
                    baseModel.FileName = model.BaseModel.FileName;
                    baseModel.Url = model.Url;
                    baseModel.Size = model.BaseModel.Size;
                    baseModel.ParentId = parentId;
                    baseModel.UpdateDate = DateTime.Now;
                    baseModel.CreateDate = DateTime.Now;
                    baseModel.CustomerId = Globals.LoginUserInfo.CustomerId;
                    baseModel.ResType = GetFileTypeInfo(model.Extend).ResType;
                    baseModel.ServerPath = model.BaseModel.ServerPath;
                    baseModel.HttpPath = model.BaseModel.HttpPath;
                    baseModel.UpdateTime = model.BaseModel.UpdateTime;
                    baseModel.VECResourcesId = model.BaseModel.VECResourcesId;
                    baseModel.ResOwner = model.BaseModel.ResOwner;
                    baseModel.Hash = model.BaseModel.Hash;
                    switch (baseModel.Type)
                    {
                        case 1:
                            baseModel.Id = Communication.TerminalPool.Write<int>(Communication.TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, baseModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", action + baseModel.Name, "", "").SetResourceID(model.Id));
                            if (baseModel.Id > 0)
                            {
                                fileInfoModel = new FileInfo();
                                fileInfoModel = InitModel(baseModel);
                            }
                            break;
                        case 0:
                            var copyResourceId = Communication.TerminalPool.Read<int>(Communication.TerminalPool.CommandList["AsyncCopyResource"].SetValue(new[] { model.Id.ToString(), parentId.ToString(), Globals.LoginUserInfo.EnterpriseId.ToString(), baseModel.Name }).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", action + baseModel.Name, "", ""));
                            if (copyResourceId > 0)
                            {
                                fileInfoModel = new FileInfo();
                                // A folder copy's Children start empty, so its contents are
                                // fetched when it is first opened.
                                fileInfoModel = InitModel(baseModel);
                                fileInfoModel.BaseModel.Id = copyResourceId;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);
                }
            }
            return fileInfoModel;
        }

        /// <summary>
        /// Takes the same two paths as PasteFileInfoModel, for a ResourceOrFolderModel on the
        /// clipboard. Here the source Id is stored as VECResourcesId, and no server paths are
        /// carried over.
        /// </summary>
        private FileInfo PasteResOrFolderModel(Model.ResourceOrFolderModel model, int parentId, string action)
        {
            FileInfo fileInfoModel = null;
            if (model != null)
            {
                try
                {
                    CubeResourceModel baseModel = new CubeResourceModel();
                    baseModel.Name = GetName(model.Name, model.Extend, model.FileEnum);
                    baseModel.Type = model.FileEnum == FileEnum.Resource ? 1 : 0;
                    baseModel.FileType = model.Extend;
                    baseModel.EnterpriseId = Globals.LoginUserInfo.EnterpriseId;
                    baseModel.FileName = model.FileName;
                    baseModel.Url = model.Url;
                    baseModel.Size = model.Size;
                    baseModel.ParentId = parentId;
                    baseModel.UpdateDate = DateTime.Now;
                    baseModel.CreateDate = DateTime.Now;
                    baseModel.CustomerId = Globals.LoginUserInfo.CustomerId;
                    baseModel.ResType = GetFileTypeInfo(model.Extend).ResType;
                    baseModel.VECResourcesId = model.Id;
                    baseModel.ResOwner = model.ResOwner;
                    baseModel.Hash = model.Hash;
                    switch (baseModel.Type)
                    {
                        case 1:
                            baseModel.Id = Communication.TerminalPool.Write<int>(Communication.TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, baseModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", action + baseModel.Name, "", "").SetResourceID(model.Id));
                            if (baseModel.Id > 0)
                            {
                                fileInfoModel = new FileInfo();
                                fileInfoModel = InitModel(baseModel);
                            }
                            break;
                        case 0:
                            var copyResourceId = Communication.TerminalPool.Read<int>(Communication.TerminalPool.CommandList["AsyncCopyResource"].SetValue(new[] { model.Id.ToString(), parentId.ToString(), Globals.LoginUserInfo.EnterpriseId.ToString(), baseModel.Name }).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", action + baseModel.Name, "", ""));
                            if (copyResourceId > 0)
                            {
                                fileInfoModel = new FileInfo();
                                fileInfoModel = InitModel(baseModel);
                                fileInfoModel.BaseModel.Id = copyResourceId;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);
                }
            }
            return fileInfoModel;
        }
        /// <summary>
        /// Reads the clipboard and pastes the first format present into parentId, checking a
        /// ResourceOrFolderModel, then a FileInfoViewModel, then a ResInfo. Any other content, and
        /// any refusal or failure, returns null.
        /// </summary>
        private FileInfo PasteModel(int parentId, string action)
        {
            IDataObject dataObject;
            try
            {
                dataObject = Clipboard.GetDataObject();
                if (dataObject.GetDataPresent(typeof(Model.ResourceOrFolderModel)))
                {
                    Model.ResourceOrFolderModel model = dataObject.GetData(typeof(Model.ResourceOrFolderModel)) as Model.ResourceOrFolderModel;
                    // A copied folder that is on the current breadcrumb cannot be pasted here,
                    // because the target would lie inside it. Example: with Root > A > B open,
                    // copying A and pasting into B is refused.
                    if (model.FileEnum == FileEnum.Folder && Navigate.FirstOrDefault(m => m.Id == model.Id) != null)
                    {
                        Globals.ShowToolTip("目标文件夹是源文件夹的子文件夹，不允许复制。");
                        return null;
                    }
                    else
                    {
                        return PasteResOrFolderModel(model, parentId, action);
                    }
                }
                else if (dataObject.GetDataPresent(typeof(Model.FileInfoViewModel)))
                {
                    Model.FileInfoViewModel model = dataObject.GetData(typeof(Model.FileInfoViewModel)) as Model.FileInfoViewModel;
                    if (model.FileEnum == FileEnum.Folder && Navigate.FirstOrDefault(m => m.Id == model.Id) != null)
                    {
                        Globals.ShowToolTip("目标文件夹是源文件夹的子文件夹，不允许复制。");
                        return null;
                    }
                    else
                    {
                        return PasteFileInfoModel(model, parentId, action);
                    }
                }
                else if (dataObject.GetDataPresent(typeof(ResInfo)))
                {
                    ResInfo model = dataObject.GetData(typeof(ResInfo)) as ResInfo;
                    if (model == null) { return null; }
                    CubeResourceModel baseModel = null;
                    // Library resources are added only when the server allows them to be
                    // downloaded; otherwise a notice is shown and null is returned.
                    bool isCanBeDownload = Communication.TerminalPool.Read<bool>(Communication.TerminalPool.CommandList["IsCanBeDownload"].SetValue(new[] { model.Id.ToString() }));
                    if (isCanBeDownload)
                    {
                        // The record takes its size, extension and resource type from the local
                        // file named by LocalName, and its owner depends on IsPublic.
                        baseModel = new CubeResourceModel(0, GetName(model.Name, model.Extend, FileEnum.Resource), "", DateTime.Now, DateTime.Now, true, false, parentId, 0, Globals.LoginUserInfo.EnterpriseId, Globals.LoginUserInfo.CustomerId, "", 1, Path.GetFileName(model.LocalName), Path.GetExtension(model.LocalName), model.URL, CommonMethod.GetFileLength(model.LocalName), 0, model.IsPublic ? "CALNOREX" : Globals.ResOwner, CommonMethod.GetResType(model.LocalName));
                        var id = Communication.TerminalPool.Read<int>(Communication.TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, baseModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的云盘", action + baseModel.FileName, "", "").SetResourceID(model.Id));
                        if (id == 0)
                        {
                            Globals.ShowToolTip("添加资源失败");
                        }
                        baseModel.Id = id;
                        baseModel.Hash = model.Hash;
                    }
                    else
                    {
                        Globals.ShowToolTip("您没有权限");
                    }
                    if (baseModel == null) { return null; }
                    FileInfo fileInfo = new FileInfo();
                    fileInfo = InitModel(baseModel);
                    return fileInfo;
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return null;
        }
        #endregion
    }
}
