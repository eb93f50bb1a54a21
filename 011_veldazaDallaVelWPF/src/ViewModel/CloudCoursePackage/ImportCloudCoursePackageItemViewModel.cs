/*
 * Drives a cloud course package browser inside an import dialog. It loads a package's folder tree
 * and the resources of the selected folder from the server, keeps a breadcrumb in NavigateList,
 * and lets the user open, copy or queue resources for download. IntializeData must run first: it
 * seeds the breadcrumb with a root entry and a package entry, then fills CoursePackageDirectory on
 * a background task, which FindDirectoryParent later reads to rebuild breadcrumbs. Folder changes
 * from the tree, the breadcrumb and the resource list all go through GetDirectoryResources, which
 * tags each load with a version so that rows from an earlier load are dropped. The constructor
 * subscribes to static DownloadPool events that update row download state, and UnSubscribe
 * detaches them.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.Common;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CloudCoursePackage;
using veldaza.Communication;
using veldaza.Transmission;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage
{
    public class ImportCloudCoursePackageItemViewModel : BaseViewModel
    {
        #region 字段
        /// <summary>
        /// Backing field for Instance. It is public, so code can replace the shared instance
        /// directly as well as through the setter.
        /// </summary>
        public static ImportCloudCoursePackageItemViewModel _instance;
        private GetCourseAllDirectorysOutput _coursePackageDirectory;
        /// <summary>
        /// ID of the folder whose resources are shown, or the package ID right after IntializeData.
        /// The commands compare against it so that picking the folder already shown does not reload
        /// it.
        /// </summary>
        private int SelectedNavigateID { get; set; }
        /// <summary>
        /// Raised on each resource load so that results of an earlier load are not shown.
        /// </summary>
        private int _resourceLoadVersion;
        #endregion

        #region 属性
        /// <summary>
        /// Shared instance, created by the getter on first read when none is set. Each construction
        /// subscribes to the DownloadPool events, so every instance built here stays subscribed
        /// until UnSubscribe is called.
        /// </summary>
        public static ImportCloudCoursePackageItemViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ImportCloudCoursePackageItemViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Breadcrumb entries. After IntializeData, index 0 is the root entry and index 1 is the
        /// package. Entries from index 2 on are folders, and they are the only ones the navigation
        /// code removes.
        /// </summary>
        private ObservableCollection<NavigateModel> _navigateList = new ObservableCollection<NavigateModel>();
        public ObservableCollection<NavigateModel> NavigateList
        {
            get
            {
                return this._navigateList;
            }
        }

        /// <summary>
        /// Rows shown for the current folder. GetDirectoryResources clears this list on the calling
        /// thread and refills it through the dispatcher.
        /// </summary>
        private ObservableCollection<ResourceOrFolderModel> _resourceOrFolderModelList = new ObservableCollection<ResourceOrFolderModel>();
        public ObservableCollection<ResourceOrFolderModel> ResourceOrFolderModelList
        {
            get
            {
                return _resourceOrFolderModelList;
            }
            set
            {
                _resourceOrFolderModelList = value;
            }
        }

        /// <summary>
        /// Working path from the package's top-level folder down to the selected folder.
        /// FindDirectoryParent builds it, and RefreshNavigate then copies it into NavigateList
        /// after the first two entries.
        /// </summary>
        private List<NavigateModel> SelectedDirectoryNavigateList { get; set; } = new List<NavigateModel>();

        /// <summary>What the import dialog imports (1 resources, 2 a task's resources); 0 on the cloud course package tab.</summary>
        protected virtual int ImportType
        {
            // Read from the shared import view model on every access, so it reflects that
            // instance's value at call time. A value of 2 switches the resource endpoint and hides
            // checkboxes, and a value of 1 makes DownloadModel return without queuing anything.
            get { return ImportCloudCoursePackageViewModel.ImportResourceInstance.ImportType; }
        }

        /// <summary>
        /// Flat list of the package's folders as returned by the server. Its Children are searched
        /// by Id and ParentId to build the tree and to walk breadcrumbs upward. It stays null until
        /// the background load in IntializeData finishes.
        /// </summary>
        public GetCourseAllDirectorysOutput CoursePackageDirectory
        {
            get
            {
                return _coursePackageDirectory;
            }
            set
            {
                _coursePackageDirectory = value;
                RaisePropertyChanged("CoursePackageDirectory");
            }
        }
        #region 云立方课程文件夹
        /// <summary>
        /// Root collection of the folder tree. It holds the folders whose ParentId equals the
        /// package ID, and FindDownward attaches each one's subfolders.
        /// </summary>
        private ObservableCollection<CourseDirectoryDto> _coursePackageDirectoryList = new ObservableCollection<CourseDirectoryDto>();
        public ObservableCollection<CourseDirectoryDto> CoursePackageDirectoryList
        {
            get
            {
                return _coursePackageDirectoryList;
            }
            set
            {
                _coursePackageDirectoryList = value;
            }
        }
        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// DownloadPool's events are static, so subscribing here keeps a reference to this instance
        /// until UnSubscribe removes the handlers.
        /// </summary>
        public ImportCloudCoursePackageItemViewModel()
        {
            //订阅下载完成事件
            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
            //订阅
            DownloadPool.ReMoveComPleted += DownloadPool_ReMoveComPleted;
        }
        #endregion

        #region 公共类
        /// <summary>
        /// 初始化课程包数据
        /// </summary>
        /// <param name="coursePackageID"></param>
        /// <param name="name"></param>
        public void IntializeData(int coursePackageID,string name)
        {
            // Resets the tree and breadcrumb so that a second package does not inherit the first
            // package's folders.
            CoursePackageDirectoryList.Clear();
            NavigateList.Clear();
            // Root breadcrumb entry with ID 0. NavigateCommand treats ID 0 as a return to the
            // package list, not as a folder to load.
            NavigateList.Add(new NavigateModel()
            {
                ID = 0,
                Name = "云立方课程包",
                NavigateCommand = NavigateCommand
            });
            NavigateList.Add(new NavigateModel()
            {
                ID = coursePackageID,
                Name = name,
                NavigateCommand = NavigateCommand
            });
            // Starts the selection at the package itself, so clicking the package breadcrumb
            // straight away does not reload it.
            SelectedNavigateID = coursePackageID;
            try
            {
                // The folder tree loads in the background, in parallel with the resource load
                // below, and is not awaited. FindDirectoryParent depends on
                // CoursePackageDirectory, which is set only once this task has its result.
                Task.Factory.StartNew(() =>
                {
                    //获取课程包的所有文件夹信息
                    GetCourseAllDirectorysOutput item = GetDataList<GetCourseAllDirectorysOutput>("GetCourseAllDirectorys", new[] { coursePackageID.ToString() });
                    // A null result leaves CoursePackageDirectory unchanged and the tree empty.
                    if (item != null)
                    {
                        CoursePackageDirectory = item;
                        // Every folder gets the tree's selection command, but only those whose
                        // ParentId equals the package ID become roots. For example, with package
                        // 10, folder A (parent 10) and folder B (parent A), only A is added here.
                        foreach (CourseDirectoryDto directoryDto in CoursePackageDirectory.Children)
                        {
                            directoryDto.SelectedDirectoryCommand = SelectedDirectoryCommand;
                            if (directoryDto.ParentId == coursePackageID)
                            {
                                // The collection is bound to the UI, so each add is marshalled to
                                // the dispatcher with a blocking Invoke.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    CoursePackageDirectoryList.Add(directoryDto);
                                }));
                            }
                        }
                        // Hangs the descendants under each root. In the example above, B goes into
                        // A.Children.
                        foreach (CourseDirectoryDto coursePackageDirectory in CoursePackageDirectoryList)
                        {
                            FindDownward(CoursePackageDirectory.Children, coursePackageDirectory);
                        }
                    }
                });

                // Loads the package's own top-level resources immediately, without waiting for the
                // folder tree.
                GetDirectoryResources(coursePackageID);
            }
            catch (Exception e)
            {
                // Only exceptions raised while starting the task or in GetDirectoryResources'
                // synchronous part reach this block. Exceptions thrown inside the task stay with
                // the task.
                ILog Logger = LogManager.GetLogger("Error");
                Logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Builds the tree depth-first. It selects every entry whose ParentId equals
        /// directoryItem.Id, appends each to its Children on the UI thread, then recurses into each
        /// one. Example: A (id 5), B (parent 5) and C (parent B's id) give B under A, then C under
        /// B. The recursion stops at folders that have no children.
        /// </summary>
        private void FindDownward(List<CourseDirectoryDto> directoryList, CourseDirectoryDto directoryItem)
        {
            var ParentProducts = from d in directoryList where d.ParentId == directoryItem.Id select d;
            // Materialised once so that both loops use the same evaluated result.
            List<CourseDirectoryDto> childrens = ParentProducts.ToList();
            foreach (var child in childrens)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    directoryItem.Children.Add(child);
                }));
            }
            foreach (var product in childrens)
                FindDownward(directoryList, product);
        }

        /// <summary>
        /// 加载资源列表
        /// </summary>
        private void GetDirectoryResources(int parentID)
        {
            // Cleared synchronously before the fetch starts, so the previous folder's rows
            // disappear at once.
            ResourceOrFolderModelList.Clear();
            // Claims a new load version. Example: opening folder 7 takes version 3, then opening
            // folder 8 takes version 4. Rows that arrive late from folder 7 fail the check below
            // and are dropped.
            int loadVersion = ++_resourceLoadVersion;
            // Hidden while loading. It is shown again only when a finished load returns an empty
            // list.
            this.IsNoDataVisibility = Visibility.Collapsed;//隐藏
            Task.Factory.StartNew(() =>
            {
                // GetCubeSchoolResource is the default endpoint, and the task-specific one is used
                // when ImportType is 2. Both receive the folder ID followed by "0" and "false".
                string url = "GetCubeSchoolResource";
                if (ImportType == 2)
                {
                    url = "GetCubeSchoolResourceForTask";
                }
                List<ResourceOrFolderModel> list = GetDataList<List<ResourceOrFolderModel>>(url,
            new[] { parentID.ToString(), "0", "false" });
                if (list != null)
                {
                    // An empty, non-null list shows the no-data marker. A null result leaves the
                    // marker hidden and the list empty.
                    if (!list.Any())
                    {
                        this.IsNoDataVisibility = Visibility.Visible;//显示
                    }
                    foreach (ResourceOrFolderModel item in list)
                    {
                        // InitModel runs on the background thread before the row is added to the
                        // bound list.
                        InitModel(item);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // The version is checked inside each dispatcher call, so a newer load
                            // that starts while this one is adding rows stops it partway.
                            if (loadVersion == _resourceLoadVersion)
                            {
                                ResourceOrFolderModelList.Add(item);
                            }
                        }));
                    }
                }
            });
        }

        /// <summary>
        /// Prepares one row for display. It decides whether the row's checkbox shows, attaches the
        /// shared row commands and picks icons from Globals.FileTypeList. For images it starts a
        /// thumbnail fetch. It marks the row as downloaded or downloading by checking for a local
        /// copy first and DownloadPool.DownloadList second. Any exception is logged and leaves the
        /// row partly initialised.
        /// </summary>
        private void InitModel(ResourceOrFolderModel resOrFolderModel)
        {
            try
            {
                //判断是否是导入导出功能进入，如果是只允许选资源
                if (ImportType == 2)
                {
                    //作业管理导入资源默认选中文件夹就好，文件就不让选择
                    resOrFolderModel.IsCheckedVisibility = Visibility.Collapsed;
                }
                else if (Globals.mainWindowNew.selectNavigation == SelectNavigationButtonEnum.MyCourse)
                {
                    // Under MyCourse navigation only files can be ticked, and under CourseSpace
                    // every row can. With any other navigation, and ImportType not 2, the model
                    // keeps its own visibility value.
                    if (resOrFolderModel.FileEnum == FileEnum.Folder)
                    {
                        resOrFolderModel.IsCheckedVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        resOrFolderModel.IsCheckedVisibility = Visibility.Visible;
                    }
                }
                else if (Globals.mainWindowNew.selectNavigation == SelectNavigationButtonEnum.CourseSpace)
                {
                    resOrFolderModel.IsCheckedVisibility = Visibility.Visible;
                }

                // The commands are single instances owned by this view model, so every row's
                // actions are handled by the same handlers.
                resOrFolderModel.OpenCommand = OpenCommand;
                resOrFolderModel.DownloadCommand = DownloadCommand;
                resOrFolderModel.OpenFolderCommand = OpenFolderCommand;
                if (resOrFolderModel.FileEnum == FileEnum.File)
                {
                    // Looks up the lowercased extension in FileTypeList, so "PDF" matches an entry
                    // whose Extend is "pdf". An unknown extension falls back to the entry whose
                    // fileTypeEnum is xxx. If neither entry exists, the next line throws and the
                    // catch below logs it.
                    var tempFileTypeInfo = Globals.FileTypeList.Find(model => model.Extend == resOrFolderModel.FileType.ToLower());
                    if (tempFileTypeInfo == null)
                    {
                        tempFileTypeInfo = Globals.FileTypeList.Find(model => model.fileTypeEnum == FileTypeEnum.xxx);
                    }
                    resOrFolderModel.FileTypeEnum = tempFileTypeInfo.fileTypeEnum;
                    resOrFolderModel.ListIcon = tempFileTypeInfo.ListIcon;
                    resOrFolderModel.TileIcon = tempFileTypeInfo.TileIcon;
                    if (resOrFolderModel.FileTypeEnum == FileTypeEnum.Image)
                    {
                        // The thumbnail callback receives a path and the row passed in. The tile
                        // icon is replaced only when the path is non-empty and the file exists.
                        CommonMethod.GetImageResThumbnail(resOrFolderModel.Url, resOrFolderModel, (thumb, res) =>
                        {
                            if (!string.IsNullOrEmpty(thumb) && File.Exists(thumb))
                            {
                                var model = res as ResourceOrFolderModel;
                                if (model != null)
                                {
                                    model.TileIcon = thumb;
                                }
                            }
                        }, 53, 60);
                    }
                    // A local copy found by hash, type, encryption flag and ID marks the row as
                    // downloaded. The download queue is checked only when no local copy exists, so
                    // a queued entry never overrides a finished file.
                    var localModel = CommonMethod.LocalFileIsExists(resOrFolderModel.Hash, resOrFolderModel.ResType, resOrFolderModel.IsDownLoadEncrypt, resOrFolderModel.Id);
                    if (localModel != null)
                    {
                        resOrFolderModel.LocalPath = localModel.LocalPath;
                        resOrFolderModel.IsDownloaded = true;
                    }
                    else
                    {
                        var downloadModel = DownloadPool.DownloadList.FirstOrDefault(d => d.Id == resOrFolderModel.Id);
                        if (downloadModel != null)
                        {
                            resOrFolderModel.IsDownloadStarted = true;
                            resOrFolderModel.DownloadModel = downloadModel;
                        }
                    }
                }
                else
                {
                    // Folders take the icons of the FileTypeList entry whose fileEnum is Folder.
                    var tempFileTypeInfo = Globals.FileTypeList.Find(model => model.fileEnum == FileEnum.Folder);
                    resOrFolderModel.ListIcon = tempFileTypeInfo.ListIcon;
                    resOrFolderModel.TileIcon = tempFileTypeInfo.TileIcon;
                }
            }
            catch (Exception e)
            {
                ILog Logger = LogManager.GetLogger("Error");
                Logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                // The sender is the finished download item. Rows are matched by Id in the current
                // folder's list only, so a download belonging to a folder that is no longer shown
                // updates nothing here and shows no tooltip.
                DownloadModel<object> downLoadModel = sender as DownloadModel<object>;
                if (downLoadModel != null)
                {
                    var temp = ResourceOrFolderModelList.FirstOrDefault(m => m.Id == downLoadModel.Id);
                    if (temp != null)
                    {
                        temp.IsDownloaded = true;
                        temp.LocalPath = downLoadModel.LocalPath;
                        Globals.ShowToolTip(string.Format("资源：{0}，下载完成。", downLoadModel.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                ILog Logger = LogManager.GetLogger("Error");
                Logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 下载取消或完成，移除学校文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
        {
            try
            {
                // Clears the in-progress flag on the first row with the same Id, which lets
                // OpenCommand start that download again. IsDownloaded is not changed here.
                DownloadModel<object> downModel = sender as DownloadModel<object>;
                if (downModel!=null)
                {
                    foreach (ResourceOrFolderModel model in ResourceOrFolderModelList)
                    {
                        if (model != null && model.Id == downModel.Id)
                        {
                            model.IsDownloadStarted = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ILog Logger = LogManager.GetLogger("Error");
                Logger.Error(ex.Message, ex);
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 导航跳转命令
        /// </summary>
        RelayCommand _navigateCommand = null;
        public ICommand NavigateCommand
        {
            get
            {
                if (_navigateCommand == null)
                {
                    _navigateCommand = new RelayCommand(
                        param =>
                        {
                            if (param == null)
                                return;
                            if (param is NavigateModel item)
                            {
                                // ID 0 is the root entry added by IntializeData.
                                if (item.ID == 0)
                                {
                                    ShowPackageList();
                                }
                                else
                                {
                                    if (item.ID != SelectedNavigateID)
                                    {
                                        SelectedNavigateID = item.ID;
                                        // Removes entries from the end until the clicked one is
                                        // reached, never going below index 2. Example: with root,
                                        // package (10), A (5) and B (6), clicking A removes B and
                                        // stops at A. Clicking the package removes B and A, and
                                        // the loop then ends before reaching the package.
                                        for (int i = NavigateList.Count - 1; i >= 2; i--)
                                        {
                                            if (NavigateList[i].ID == item.ID)
                                                break;
                                            NavigateList.RemoveAt(i);
                                        }
                                        GetDirectoryResources(item.ID);
                                    }
                                }
                            }

                        });
                }


                return _navigateCommand;
            }
        }

        /// <summary>
        /// 选中文件夹命令
        /// </summary>
        RelayCommand _selectedDirectoryCommand = null;
        public ICommand SelectedDirectoryCommand
        {
            get
            {
                if (_selectedDirectoryCommand == null)
                {
                    _selectedDirectoryCommand = new RelayCommand(
                        param =>
                        {
                            if (param == null)
                                return;
                            if (param is CourseDirectoryDto item)
                            {
                                // A tree click loads the folder, then rebuilds the breadcrumb from
                                // the package's top-level folder down to this folder, replacing
                                // the entries from index 2 on.
                                if (item.Id != SelectedNavigateID)
                                {
                                    GetDirectoryResources(item.Id);
                                    SelectedNavigateID = item.Id;
                                    SelectedDirectoryNavigateList.Clear();
                                    SelectedDirectoryNavigateList.Add(new NavigateModel()
                                    {
                                        ID = item.Id,
                                        Name = item.Name,
                                        NavigateCommand = NavigateCommand
                                    });
                                    // FindDirectoryParent inserts each ancestor at the front, so
                                    // the list ends up ordered top-down with the clicked folder
                                    // last.
                                    FindDirectoryParent(item.ParentId);
                                    RefreshNavigate();
                                }
                            }

                        });
                }


                return _selectedDirectoryCommand;
            }
        }

        /// <summary>
        /// 资源打开命令
        /// </summary>
        RelayCommand _openCommand = null;
        public ICommand OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new RelayCommand(
                        param =>
                        {
                            if (param == null)
                                return;
                            try
                            {
                                if (param is ResourceOrFolderModel model)
                                {
                                    // Opening a folder row rebuilds the breadcrumb the same way a
                                    // tree click does. There is no SelectedNavigateID check here,
                                    // so opening the folder already shown reloads it.
                                    if (model.FileEnum == FileEnum.Folder)
                                    {
                                        GetDirectoryResources(model.Id);
                                        SelectedNavigateID = model.Id;
                                        SelectedDirectoryNavigateList.Clear();
                                        SelectedDirectoryNavigateList.Add(new NavigateModel()
                                        {
                                            ID = model.Id,
                                            Name = model.Name,
                                            NavigateCommand = NavigateCommand
                                        });
                                        FindDirectoryParent(model.ParentId);
                                        RefreshNavigate();
                                    }
                                    else if (model.FileEnum == FileEnum.File)
                                    {
                                        if (model.IsDownloaded)
                                        {
                                            // If a file marked as downloaded has lost its local
                                            // copy, the row is reset to not downloaded and nothing
                                            // opens. The next open then goes down the download
                                            // branch instead.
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
                                            // A file already in the queue is left alone, so
                                            // opening it repeatedly does not queue it again.
                                            if (!model.IsDownloadStarted)
                                            {
                                                DownloadModel(model);
                                            }
                                        }
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                ILog Logger = LogManager.GetLogger("Error");
                                Logger.Error(e.Message, e);
                            }
                        });
                }

                return _openCommand;
            }
        }

        /// <summary>
        /// 复制命令
        /// </summary>
        RelayCommand _copyCommand = null;
        public ICommand CopyCommand
        {
            get
            {
                if (_copyCommand == null)
                {
                    _copyCommand = new RelayCommand(
                        param =>
                        {
                            if (param == null)
                                return;
                            // Puts a reduced copy of the row on the clipboard, with FileType taken
                            // from Extend. Passing false means the data is not kept on the
                            // clipboard after the application exits.
                            if (param is ResourceOrFolderModel model)
                            {
                                ResourceOrFolderModel tempModel = new ResourceOrFolderModel()
                                {
                                    Id = model.Id,
                                    Name = model.Name,
                                    ParentId = model.ParentId,
                                    Type = model.Type,
                                    FileType = model.Extend,
                                    FileName = model.FileName,
                                    Url = model.Url,
                                    Size = model.Size,
                                    ResType = model.ResType,
                                    ResOwner = model.ResOwner,
                                    Hash = model.Hash
                                };
                                System.Windows.Clipboard.SetDataObject(tempModel, false);
                            }
                            else if (param is CourseDirectoryDto directoryModel)
                            {
                                // A tree folder is copied as a ResourceOrFolderModel that has only
                                // Id, Name and ParentId, with Type set to Folder.
                                ResourceOrFolderModel tempModel = new ResourceOrFolderModel()
                                {
                                    Id = directoryModel.Id,
                                    Name = directoryModel.Name,
                                    ParentId = directoryModel.ParentId,
                                    Type = ResourceClass.Folder
                                };
                                System.Windows.Clipboard.SetDataObject(tempModel, false);
                            }
                        });
                }

                return _copyCommand;
            }
        }

        /// <summary>
        /// 下载命令
        /// </summary>
        RelayCommand _downloadCommand = null;
        public ICommand DownloadCommand
        {
            get
            {
                if (_downloadCommand == null)
                {
                    _downloadCommand = new RelayCommand(
                        param =>
                        {
                            if (param == null)
                                return;
                            if (param is ResourceOrFolderModel model)
                            {
                                // Folders are ignored. Files go straight to DownloadModel, which
                                // applies its own ImportType, path and authorisation checks.
                                // Unlike OpenCommand, this command does not check
                                // IsDownloadStarted.
                                if (model.FileEnum == FileEnum.File)
                                {
                                    DownloadModel(model);
                                }
                            }
                        });
                }

                return _downloadCommand;
            }
        }

        /// <summary>
        /// 打开文件夹命令
        /// </summary>
        RelayCommand _openFolderCommand = null;
        public ICommand OpenFolderCommand
        {
            get
            {
                if (_openFolderCommand == null)
                {
                    _openFolderCommand = new RelayCommand(
                        param =>
                        {
                            if (param == null)
                                return;
                            if (param is ResourceOrFolderModel model)
                            {
                                // Explorer opens with the file selected, but only while the file
                                // still exists at LocalPath. The path is quoted so that spaces in
                                // it stay part of the argument.
                                if (File.Exists(model.LocalPath))
                                {
                                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                                    process.StartInfo.FileName = "explorer";
                                    process.StartInfo.Arguments = "/select,\"" + model.LocalPath + "\"";
                                    process.Start();
                                }
                            }
                        });
                }

                return _openFolderCommand;
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 设置导航上级
        /// </summary>
        void FindDirectoryParent(int parentID)
        {
            // Walks upward by ParentId through the flat folder list, inserting each ancestor at
            // the front. Example: selecting B (6, parent 5) inserts A (5, parent 10), then stops
            // when no folder has ID 10, which leaves [A, B]. The walk ends at the first ParentId
            // that matches no entry in CoursePackageDirectory.Children.
            var parentDirectory = CoursePackageDirectory.Children.FirstOrDefault(c => c.Id == parentID);
            if (parentDirectory != null)
            {
                SelectedDirectoryNavigateList.Insert(0, new NavigateModel()
                {
                    ID = parentDirectory.Id,
                    Name = parentDirectory.Name,
                    NavigateCommand = NavigateCommand
                });
                FindDirectoryParent(parentDirectory.ParentId);
            }
        }

        /// <summary>
        /// 刷新导航路径
        /// </summary>
        private void RefreshNavigate()
        {
            // Keeps the root and package entries at indexes 0 and 1, and replaces everything after
            // them with the new path.
            for (int i = NavigateList.Count - 1; i >= 2; i--)
            {
                NavigateList.RemoveAt(i);
            }
            foreach (NavigateModel newModel in SelectedDirectoryNavigateList)
            {
                NavigateList.Add(newModel);
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
        }

        /// <summary>The breadcrumb's root: back to the list of packages.</summary>
        protected virtual void ShowPackageList()
        {
            // Returning to the root switches the shared import view model's shown control to its
            // package list control. Derived types can override this to go elsewhere.
            ImportCloudCoursePackageViewModel.ImportResourceInstance.ShowSchoolCourseControl = ImportCloudCoursePackageViewModel.ImportResourceInstance.CloudCoursePackageControl;
        }

        /// <summary>
        /// 下载资源
        /// </summary>
        /// <param name="model"></param>
        private void DownloadModel(ResourceOrFolderModel model)
        {
            try
            {
                //校本资源导入，不需要下载
                if (ImportType == 1)
                {
                    return;
                }
                // IsDownLoadEncrypt serves as the public flag for the local lookup, the
                // authorisation check and the transfer.
                bool isPublic = model.IsDownLoadEncrypt;
                var localModel = CommonMethod.LocalFileIsExists(model.Hash, model.Extend, isPublic, model.Id);
                // A local copy marks the row as downloaded, but the method still goes on to ask
                // for a path and queue a download.
                if (localModel != null)
                {
                    model.IsDownloaded = true;
                    model.LocalPath = localModel.LocalPath;
                }
                //选择下载路径 
                string path = CommonMethod.GetDownLoadPath();
                // When no path comes back, nothing is queued.
                if (string.IsNullOrEmpty(path))
                    return;
                // When authorisation for this extension and public flag fails, the method ends
                // without queuing.
                var authValid = CommonMethod.GetAuthValid(model.Extend, isPublic);
                if (!authValid)
                {
                    return;
                }
                // Queuing runs on a separate task. IsDownloadStarted is set there, and the
                // DownloadModel is created and added to DownloadPool on the dispatcher.
                Task tk = new Task(() =>
                {
                    try
                    {
                        TransMissionInfo Info = new TransMissionInfo();
                        Info.Id = model.Id;
                        Info.IsPublic = isPublic;
                        // The save file name is built from the chosen folder, the resource name,
                        // its extension and the public flag.
                        Info.LocalPath = CommonMethod.GetSaveFileName(path, model.Name, model.Extend, Info.IsPublic);
                        Info.Name = model.Name;
                        Info.ResType = CommonMethod.GetResType(model.FileTypeEnum);
                        Info.Url = model.Url;
                        // A TrialStatus of 1 marks the transfer as a trial, and TrialEndTime is
                        // passed as its end time.
                        Info.IsTrial = model.TrialStatus == 1;
                        Info.EndDateTime = model.TrialEndTime;

                        model.IsDownloadStarted = true;

                        Info.OperationSystem = Globals.OperationSystem;
                        Info.SystemVersion = Globals.SoftVersion;
                        Info.ModuleName = "云立方课程包";
                        Info.ObjectName = model.Name;

                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // The row keeps this download item, and the pool's later completion
                            // and removal events are matched back to rows by its Id.
                            model.DownloadModel = new DownloadModel<object>(Info, model.Id) { HashCode = model.Hash };
                            DownloadPool.Add(model.DownloadModel);
                        }));
                        Globals.ShowToolTip(string.Format("资源：{0}，已添加到下载列表。", Info.Name));
                    }
                    catch (Exception e)
                    {
                        ILog Logger = LogManager.GetLogger("Error");
                        Logger.Error(e.Message, e);
                    }
                });
                tk.Start();
            }
            catch (Exception e)
            {
                ILog Logger = LogManager.GetLogger("Error");
                Logger.Error(e.Message, e);
            }
        }


        /// <summary>
        /// 注销
        /// </summary>
        public void UnSubscribe()
        {
            // Detaches the static event handlers. Without this call the pool keeps this instance
            // alive and keeps updating its rows.
            DownloadPool.DownloadCompleted -= DownloadPool_DownloadCompleted;
            DownloadPool.ReMoveComPleted -= DownloadPool_ReMoveComPleted;
        }

        #endregion
    }
}
