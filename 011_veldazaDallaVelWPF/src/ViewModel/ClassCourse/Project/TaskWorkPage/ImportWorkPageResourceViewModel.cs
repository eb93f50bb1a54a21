/*
 * Drives a WPF dialog that lets the user browse a server-side resource tree, search it, download
 * files and then confirm one downloaded document. FillList(int) asks TerminalPool for a folder's
 * children or for keyword results. InitModel wraps each result as a FileInfoViewModel and stores
 * it in the Children of the node being loaded. FillList(collection) then copies the items into
 * SelectedList, which is what the list shows. Navigate and _OldNavigate act as the breadcrumb path
 * and the forward stack, and every navigation event keeps both in step. DownloadModel queues
 * transfers in DownloadPool, and DownloadPool_DownloadCompleted later marks the matching visible
 * item as downloaded.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.View;
using veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage;
using veldaza.Communication;
using veldaza.Transmission;
using log4net;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// View model for the ImportWorkPageResource dialog. Instances are created only through
    /// GetWindowsResImportViewModel, because the constructor is private.
    /// </summary>
    public class ImportWorkPageResourceViewModel : abstractBaseInfo
    {
        

        #region 构造
        /// <summary>
        /// The dialog whose listbox visibility and ControlToolTip text this view model drives
        /// directly, besides binding.
        /// </summary>
        ImportWorkPageResource window = null;
        /// <summary>
        /// 搜索资源ID，默认为根目录
        /// </summary>
        string _searchParentID = "0";
        /// <summary>
        /// A FrameworkElement captures the dispatcher of the thread that creates it. Background
        /// tasks use element.Dispatcher to run collection and control updates on that thread.
        /// </summary>
        FrameworkElement element = new FrameworkElement();
        /// <summary>
        /// Rebuilt by every Search() with Id -1, and appended to the breadcrumb once results
        /// arrive.
        /// </summary>
        FileInfo _SearchRootDir = null;//搜索结果目录
        /// <summary>
        /// The root node has Id 0, which matches the parentId that FillList(int) treats as "load
        /// the root".
        /// </summary>
        FileInfo _RootDir = new FileInfoViewModel() { BaseModel = new CubeResourceModel() { Id = 0, Name = "我的云盘" } }; //资源库根节点
        /// <summary>
        /// Forward stack. Index 0 is the entry that NavigateNextCommand restores next.
        /// </summary>
        ObservableCollection<FileInfo> _OldNavigate = new ObservableCollection<FileInfo>();
        /// <summary>
        /// Breadcrumb path. It starts with _RootDir, and its last entry is the folder currently
        /// shown.
        /// </summary>
        ObservableCollection<FileInfo> _navigate = new ObservableCollection<FileInfo>();

        /// <summary>
        /// Items currently shown. They are the same instances held in the current node's Children,
        /// so flag changes on one show up in the other.
        /// </summary>
        ObservableCollection<FileInfo> _SelectedList = new ObservableCollection<FileInfo>();
        Visibility _isWaitVisibility = Visibility.Collapsed;
        private string _SearchText;

        /// <summary>
        /// Set by FileInfo_EventOpenCommand for any opened item. FillList(int) stores fetched
        /// children here when parentId is neither 0 nor -1.
        /// </summary>
        FileInfoViewModel currentDirModel;

        /// <summary>
        /// Hooks the global download-completed event and the root's open and navigate events, puts
        /// the root on the breadcrumb, and loads the root's children on a pool thread so
        /// construction does not wait for the server.
        /// </summary>
        private ImportWorkPageResourceViewModel(ImportWorkPageResource window)
        {
            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
            (_RootDir as FileInfoViewModel).EventOpenCommand += FileInfo_EventOpenCommand;
            (_RootDir as FileInfoViewModel).EventNavigateCommand += FileInfo_EventNavigateCommand;
            this.window = window;
            _navigate.Add(_RootDir);
            Task.Factory.StartNew(() =>
            {
                FillList(0);
            });
        }
        /// <summary>
        /// 获取下级列表
        /// </summary>
        /// <param name="parentId">为0时加载根节点，为-1时搜索</param>
        void FillList(int parentId)
        {
            // Hides the list while it is being rebuilt; the inner finally shows it again.
            element.Dispatcher.Invoke(new Action(() => { window.listbox.Visibility=Visibility.Hidden; }));
            IsWaitVisibility = Visibility.Visible;
            string CommandKey = string.Empty;//命令名称
            string[] CommandParam = null;//命令参数
            // Case -1 runs a keyword search scoped by _searchParentID. Any other value lists the
            // children of that folder id.
            if (parentId == -1)
            {
                CommandKey = "GetCubeResourceByKeywordForTask";
                // At the root, null is passed instead of "0", so the search is not limited to a
                // parent folder.
                CommandParam = new string[] { SearchText, _searchParentID == "0" ? null : _searchParentID, "" };
            }
            else
            {
                CommandKey = "GetCubeResourceForTask";
                CommandParam = new string[] { parentId.ToString(), "", "" };
            }
            try
            {
                try
                {
                    // Blocking server round trip. resultList is null when the call yields nothing
                    // usable, and the else branch below handles that.
                    IEnumerable<CubeResourceModel> resultList = TerminalPool.Read<IEnumerable<CubeResourceModel>>(TerminalPool.CommandList[CommandKey].SetValue(CommandParam));
                    IsWaitVisibility = Visibility.Collapsed;
                    if (resultList != null)
                    {
                        ObservableCollection<FileInfo> CurrentDir = new ObservableCollection<FileInfo>();
                        // Case 0 replaces the root's Children outright, so any cached subtree
                        // under the old collection is dropped.
                        if (parentId == 0)
                        {
                            _RootDir.Children = CurrentDir;//把根节点的孩子给结果列表，但根节点不会显示在列表中
                        }
                        else if (parentId == -1)
                        {
                            //搜索情况下，创建搜索结果根目录，并添加到导航路径中
                            _SearchRootDir.Children = CurrentDir;//把根节点的孩子给结果列表
                            //清除当前的搜索历史记录
                            if (Navigate.FirstOrDefault(n => n.BaseModel.Name.Contains("的搜索结果")) != null)
                            {
                                // Only one search-result node stays on the breadcrumb. It is
                                // matched by the name suffix that Search() builds.
                                Navigate.Remove(Navigate.First(n => n.BaseModel.Name.Contains("的搜索结果")));
                            }
                            Navigate.Add(_SearchRootDir);
                        }
                        else
                        {
                            // For an ordinary folder, its Children cache now holds the new items,
                            // so later back, forward or breadcrumb visits replay them without a
                            // server call.
                            currentDirModel.Children = CurrentDir;//选中节点的孩子
                        }
                        // Converts the web models and fills both CurrentDir and SelectedList.
                        FillList(CurrentDir, resultList);//填充数据
                    }
                    else
                    {
                        //error
                        element.Dispatcher.Invoke(new Action(() =>
                        {
                            // Drops the last breadcrumb entry. When FileInfo_EventOpenCommand
                            // triggered the load, this is the folder it just added.
                            Navigate.RemoveAt(Navigate.Count - 1);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);
                }
                finally
                {
                    // Shows the list again whether the load succeeded, returned null or threw.
                    element.Dispatcher.Invoke(new Action(() => { window.listbox.Visibility = Visibility.Visible; }));
                }
            }
            catch (Exception ex)
            {
                // Reached when the inner finally or its catch throws. Visibility is then set
                // without going through the dispatcher.
                window.listbox.Visibility = Visibility.Visible;
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 填充小组资源列表
        /// </summary>
        /// <param name="list"></param>
        void FillList(ObservableCollection<FileInfo> list, IEnumerable<CubeResourceModel> webList = null)
        {
            // Two modes. With webList, each web model becomes a new FileInfoViewModel that is
            // added to list and to SelectedList. Without it, the cached items already in list are
            // copied into SelectedList.
            try
            {
                // SelectedList is cleared first, so it always mirrors exactly one folder.
                element.Dispatcher.Invoke(new Action(() => { _SelectedList.Clear(); }));
                if (webList != null)
                {
                    //根据Web返回值填充列表
                    foreach (CubeResourceModel model in webList)
                    {
                        // Each item is added to the node's cache here and to the visible list
                        // below, as the same instance.
                        FileInfoViewModel fileModel = InitModel(model);
                        list.Add(fileModel);
                        element.Dispatcher.Invoke(new Action(() =>
                        {
                            // One Invoke per item lets the list fill in gradually instead of in
                            // one batch.
                            SelectedList.Add(fileModel);
                        }));
                    }
                }
                else
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        element.Dispatcher.Invoke(new Action(() =>
                        {
                            // Dispatcher.Invoke is synchronous, so list[i] is read before the loop
                            // advances i.
                            SelectedList.Add(list[i]);
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string SearchText { get { return _SearchText; } set { _SearchText = value;NotifyPropertyChanged(nameof(SearchText)); } }

        /// <summary>
        /// 当前资源路径
        /// </summary>
        public ObservableCollection<FileInfo> Navigate
        {
            get { return _navigate; }
        }

        /// <summary>
        /// 资源总数
        /// </summary>
        public ObservableCollection<FileInfo> SelectedList { get { return _SelectedList; } set { _SelectedList = value;NotifyPropertyChanged(nameof(SelectedList)); } }

        /// <summary>
        /// 是否正在加载
        /// </summary>
        public Visibility IsWaitVisibility { get { return _isWaitVisibility; } set { _isWaitVisibility = value;NotifyPropertyChanged(nameof(IsWaitVisibility)); } }

        #endregion

        #region 资源库加载
        /// <summary>
        /// 导航：退后
        /// </summary>
        ICommand _navigateBackCommand = null;
        public ICommand NavigateBackCommand
        {
            get
            {
                if (_navigateBackCommand == null)
                {
                    // While search results are shown, Back leaves search mode instead of stepping
                    // up the path.
                    _navigateBackCommand = new RelayCommand(param =>
                    {
                        try
                        {
                            if (isSearch)
                            {
                                ClearSearch();
                                return;
                            }
                            // The first breadcrumb entry is never removed, so Back at the root
                            // does nothing.
                            if (Navigate.Count > 1)
                            {
                                // The folder being left goes to the front of the forward stack so
                                // that Next returns to it first.
                                _OldNavigate.Insert(0, Navigate[Navigate.Count - 1]);
                                Navigate.RemoveAt(Navigate.Count - 1);
                                new Task(() =>
                                {
                                    // Refills from the parent's cached Children. No server call is
                                    // made.
                                    FillList(Navigate[Navigate.Count - 1].Children);//文件夹跳转
                                }).Start();
                            }
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _navigateBackCommand;
            }
        }
        /// <summary>
        ///  导航:前进
        /// </summary>
        ICommand _navigateNextCommand = null;
        public ICommand NavigateNextCommand
        {
            get
            {
                if (_navigateNextCommand == null)
                {
                    _navigateNextCommand = new RelayCommand(param =>
                    {
                        try
                        {
                            // Forward navigation is ignored while in search mode.
                            if (isSearch) return;
                            if (_OldNavigate.Count > 0)
                            {
                                // Takes the front of the forward stack, which is the most recently
                                // left folder.
                                Navigate.Add(_OldNavigate[0]);
                                _OldNavigate.RemoveAt(0);
                                new Task(() =>
                                {
                                    FillList(Navigate[Navigate.Count - 1].Children);//文件夹跳转
                                }).Start();
                            }
                        }
                        catch (Exception ex)
                        {
                            ILog log = LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    });
                }
                return _navigateNextCommand;
            }
        }
        private int _tooltipCount = 0;
        /// <summary>
        /// Each read increments the counter, so the first read gives 1, the next 2, and so on. The
        /// empty-search warning therefore never repeats the exact same text.
        /// </summary>
        private int ToolTipCount { get { return _tooltipCount += 1; } }

        #region 搜索框
        /// <summary>
        /// 搜索框
        /// </summary>
        RelayCommand _searchCommand = null;
        public ICommand SearchCommand
        {
            get
            {
                if (_searchCommand == null)
                {
                    _searchCommand = new RelayCommand(param =>
                    {
                        // Null, empty and whitespace-only keywords are rejected with a warning and
                        // no server call.
                        if (string.IsNullOrWhiteSpace(SearchText))
                        {
                            window.ControlToolTip.Text = ToolTipCount + ",请输入您要查询的关键字!";
                            return;
                        }
                        else
                            Search();
                    });
                }
                return _searchCommand;
            }
        }
        /// <summary>
        /// 是否是搜索
        /// </summary>
        bool isSearch = false;
        /// <summary>
        /// 搜索
        /// </summary>
        void Search()
        {
            // Switches Back and Next into search behaviour until ClearSearch resets the flag.
            isSearch = true;
            // Id -1 marks the search node. The name is the quoted keyword followed by the suffix
            // FillList(-1) uses to find and replace an earlier search node.
            _SearchRootDir = new FileInfoViewModel() { BaseModel = new CubeResourceModel() { Id = -1, Name = "\"" + SearchText + "\"" + "的搜索结果" } };
            (_SearchRootDir as FileInfoViewModel).EventOpenCommand += FileInfo_EventOpenCommand;
            (_SearchRootDir as FileInfoViewModel).EventNavigateCommand += FileInfo_EventNavigateCommand;
            // Runs synchronously on the calling thread, unlike the constructor's initial load.
            FillList(-1);//搜索
        }
        /// <summary>
        /// 清空搜索记录
        /// </summary>
        void ClearSearch()
        {
            // Leaves search mode, empties the visible list and the forward stack, and blanks the
            // search box.
            isSearch = false;
            element.Dispatcher.Invoke(new Action(() => { _SelectedList.Clear(); }));
            _OldNavigate.Clear();
            SearchText = "";
            // The root's children are rebuilt from rootDirChildren, and that field is then set to
            // null.
            _RootDir.Children = new ObservableCollection<FileInfo>(rootDirChildren);
            rootDirChildren = null;
            for (int i = 0; i < _RootDir.Children.Count; i++)
            {
                element.Dispatcher.Invoke(new Action(() =>
                {
                    SelectedList.Add(_RootDir.Children[i]);
                }));
                // Pauses 10 ms after each item. With 50 root items, the loop takes about half a
                // second on the calling thread.
                Thread.Sleep(10);
            }
        }
        #endregion

        #endregion

        #region 实体转换

        /// <summary>
        /// 实体转换
        /// </summary>
        /// <param name="baseModel"></param>
        /// <returns></returns>
        FileInfoViewModel InitModel(CubeResourceModel baseModel, string LocalPath = "")
        {
            try
            {
                // Every item gets the open, navigate and download handlers, so actions on any item
                // in the tree come back to this view model.
                FileInfoViewModel model = new FileInfoViewModel();
                model.LocalPath = LocalPath;
                model.EventOpenCommand += FileInfo_EventOpenCommand;
                model.EventNavigateCommand += FileInfo_EventNavigateCommand;
                model.EventDownloadCommand += FileInfo_EventDownloadCommand;
                // Type 0 means folder. Any other value is treated as a file.
                FileEnum fileEnum = baseModel.Type == 0 ? FileEnum.Dir : FileEnum.File;
                model.FileEnum = fileEnum;
                model.BaseModel = baseModel;
                FileTypeInfo Type;
                if (fileEnum == FileEnum.File)
                {
                    //文件
                    if ((Type = Globals.FileTypeList.Find(m => m.Extend == baseModel.FileType)) == null)
                    {
                        // Extensions missing from Globals.FileTypeList fall back to the entry
                        // marked unknow for icons and type.
                        Type = Globals.FileTypeList.Find(m => m.fileTypeEnum == FileTypeEnum.unknow);
                    }
                    model.FileTypeEnum = Type.fileTypeEnum;
                    model.TileIcon = Type.TileIcon;
                    model.ListIcon = Type.ListIcon;
                    //判断本地文件是否已存储
                    DownloadModel<object> trans = CommonMethod.LocalFileIsExists(baseModel.Hash, model.Extend, CommonMethod.GetIsPublic(baseModel.ResOwner), baseModel.Id);
                    // Files already held locally are flagged as downloaded with their path, which
                    // ConfirmCommand requires.
                    if (trans != null)
                    {
                        model.LocalPath = trans.LocalPath;
                        model.IsDownloaded = true;
                    }
                }
                else
                {
                    Type = Globals.FileTypeList.Find(m => m.fileEnum == FileEnum.Dir);
                    model.TileIcon = Type.TileIcon;
                    model.ListIcon = Type.ListIcon;
                }
                return model;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            // On any conversion error, an empty FileInfoViewModel with no event handlers is
            // returned instead of null.
            return new FileInfoViewModel();
        }
        #endregion

        #region 事件响应

        /// <summary>
        /// 响应：双击
        /// </summary>
        private void FileInfo_EventOpenCommand(object sender, EventArgs e)
        {
            // Handles a double-click. Files are opened or downloaded, and folders are entered.
            FileInfoViewModel model = sender as FileInfoViewModel;
            if (model == null) return;
            // Recorded for files as well as folders. FillList(int) later uses it as the node that
            // receives fetched children.
            currentDirModel = model;
            switch (model.FileEnum)
            {
                case FileEnum.File:
                    try
                    {
                        DownloadModel<object> trans;
                        if ((trans = LocalFileIsExists(model)) != null)
                        {
                            //打开本地文件
                            model.LocalPath = trans.LocalPath;
                            // Opens the local copy with the shell's default handler for its file
                            // type.
                            System.Diagnostics.Process.Start(model.LocalPath);
                        }
                        else
                        {
                            //文件不存在，下载再打开
                            DownloadModel(model);
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                    break;
                case FileEnum.Dir:
                    try
                    {
                        // Scopes later searches to this folder.
                        _searchParentID = model.BaseModel.Id.ToString();
                        Navigate.Add(model);//添加到导航路径中
                        // Entering a new folder discards the forward history, as in a browser.
                        _OldNavigate.Clear();//清除已退后路径
                        // An empty Children cache triggers a server load, so a folder that really
                        // is empty is fetched again on every visit. A non-empty cache is replayed
                        // on a pool thread.
                        if (model.Children.Count == 0)
                            FillList(model.Id);//文件夹跳转
                        else
                            new Task(() =>
                            {
                                FillList(model.Children);//文件夹跳转
                            }).Start();
                    }
                    catch (Exception ex)
                    {
                        ILog log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                    break;
            }
        }


        /// <summary>
        /// 实体复制
        /// </summary>
        /// <param name="ParentId"></param>
        /// <returns></returns>
        FileInfo PasteModel(int ParentId)
        {
            try
            {
                // Accepts two clipboard formats: a FileInfoViewModel copied from this tree, or a
                // ResInfo from the resource library.
                var UDbject = Clipboard.GetDataObject();
                if (UDbject.GetDataPresent(typeof(FileInfoViewModel)))
                {
                    FileInfoViewModel model = UDbject.GetData(typeof(FileInfoViewModel)) as FileInfoViewModel;
                    // Refuses to paste a folder that is on the current breadcrumb path, since the
                    // target would be that folder or one of its descendants.
                    if (model.FileEnum == FileEnum.Dir && _navigate.FirstOrDefault(m => m.Id == model.Id) != null)
                    {
                        window.ControlToolTip.Text = "目标文件夹是源文件夹的子文件夹，不允许复制。";
                        return null;
                    }
                    return PasteFileInfoModel(model, ParentId);
                }
                if (UDbject.GetDataPresent(typeof(ResInfo)))
                {
                    ResInfo resinfo = UDbject.GetData(typeof(ResInfo)) as ResInfo;
                    // The ResInfo branch always targets the last breadcrumb folder and does not
                    // use ParentId.
                    CubeResourceModel webModel = TerminalPool.Read<CubeResourceModel>(TerminalPool.CommandList["AddCourseResFromLibrary"].SetValue(new string[] {
                        _navigate[_navigate.Count-1].Id.ToString(),resinfo.Id.ToString()}));
                    var newModel = new FileInfo();
                    newModel = InitModel(webModel);
                    return newModel;
                }

            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            // Returns null if neither format is present or an error occurs.
            return null;
        }


        /// <summary>
        /// 实体复制
        /// </summary>
        /// <param name="model"></param>
        /// <param name="ParentId"></param>
        FileInfo PasteFileInfoModel(FileInfoViewModel model, int ParentId)
        {
            // Builds a new server record from the copied item, under a name made unique by
            // GetName, and returns its view model, or null on failure.
            FileInfo f = null;
            if (model != null)
            {
                try
                {
                    CubeResourceModel webModel = new CubeResourceModel();
                    webModel.Name = GetName(model.Name);
                    // Type 1 is a file and 0 is a folder, the inverse of the test in InitModel.
                    webModel.Type = model.FileEnum == FileEnum.File ? 1 : 0;
                    webModel.FileType = model.Extend;
                    webModel.EnterpriseId = Globals.LoginUserInfo.EnterpriseId;
                    webModel.FileName = model.BaseModel.FileName;
                    webModel.Url = model.Url;
                    webModel.Size = model.BaseModel.Size;
                    webModel.ParentId = ParentId;
                    webModel.UpdateDate = DateTime.Now;
                    webModel.CreateDate = DateTime.Now;
                    webModel.CustomerId = Globals.LoginUserInfo.CustomerId;
                    webModel.ResType = GetFileTypeInfo(model.Extend).ResType;
                    webModel.ServerPath = model.BaseModel.ServerPath;
                    webModel.HttpPath = model.BaseModel.HttpPath;
                    webModel.UpdateTime = model.BaseModel.UpdateTime;
                    webModel.VECResourcesId = model.BaseModel.VECResourcesId;
                    webModel.ResOwner = model.BaseModel.ResOwner;
                    switch (webModel.Type)
                    {
                        case 1:
                            // A file copy is one insert. The returned id is the new record's id,
                            // and only a positive id counts as success.
                            webModel.Id = TerminalPool.Write<int>(TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, webModel));
                            if (webModel.Id > 0)
                            {
                                f = new FileInfo();
                                f = InitModel(webModel);
                            }
                            break;
                        case 0:
                            // A folder copy is handed to the server as a copy job. A positive key
                            // becomes the new folder's id.
                            int key = TerminalPool.Read<int>(TerminalPool.CommandList["AsyncCopyResource"].SetValue(new string[] {
                                model.Id.ToString(),
                                ParentId.ToString(),
                                Globals.LoginUserInfo.EnterpriseId.ToString(),
                                webModel.Name}));
                            if (key > 0)
                            {
                                f = new FileInfo();
                                f = InitModel(webModel);
                                // The key is set after InitModel, so the view model shows the
                                // server-assigned id rather than the id of the unsaved record.
                                f.BaseModel.Id = key;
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
            return f;
        }

        /// <summary>
        /// 获取名称
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        string GetName(string Name)
        {
            // Builds a copy name from the items now shown in SelectedList.
            try
            {
                string str = "";
                //统计名称中包含该名称的资源数量
                int namecount = SelectedList.Count(model =>
                (model.FileEnum == FileEnum.File ||
                 model.FileEnum == FileEnum.Dir) && model.Name.IndexOf(Name) >= 0);
                // Increases the count while an item is named exactly the bare prefix "（复制n）",
                // without the original name after it.
                while (SelectedList.FirstOrDefault(model => model.Name == string.Format("（复制{0}）", namecount)) != null)
                {
                    namecount++;
                }
                // Example: if only "a.doc" is shown, the count is 1 and the result is "（复制）a.doc".
                // If "（复制）a.doc" also exists, the count is 2 and the result is "（复制2）a.doc".
                switch (namecount)
                {
                    case 0: str = Name; break;
                    case 1: str = string.Format("（复制{0}）", "") + Name; break;
                    default: str = string.Format("（复制{0}）", namecount) + Name; break;
                }
                return str;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            // Returns an empty string on error, which PasteFileInfoModel then sends as the name.
            return "";
        }

        /// <summary>
        /// 根据扩展名获取文件类型
        /// </summary>
        /// <param name="Extend"></param>
        /// <returns></returns>
        FileTypeInfo GetFileTypeInfo(string Extend)
        {
            try
            {
                FileTypeInfo Type = null;
                // Uses the same lookup and unknow fallback as InitModel. Returns null only if the
                // lookup throws.
                if ((Type = Globals.FileTypeList.Find(model => model.Extend == Extend)) == null)
                {
                    Type = Globals.FileTypeList.Find(model => model.fileTypeEnum == FileTypeEnum.unknow);
                }
                return Type;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return null;
        }

        /// <summary>
        /// 响应：跳转
        /// </summary>
        private void FileInfo_EventNavigateCommand(object sender, EventArgs e)
        {
            // Handles a breadcrumb click by trimming the path back to the clicked folder.
            try
            {
                FileInfoViewModel model = sender as FileInfoViewModel;
                if (model == null) return;
                // Scopes later searches to the folder that was jumped to.
                _searchParentID = model.Id.ToString();//记录返回列表
                //返回选择的路径
                for (int i = _navigate.Count - 1; i >= 0; i--)
                {
                    if (model.Key != _navigate[i].Key)
                    {
                        // Example: with path [root, A, B, C], clicking A leaves [root, A] and a
                        // forward stack of [B, C], so Next returns to B first.
                        _OldNavigate.Insert(0, _navigate[i]);
                        _navigate.RemoveAt(i);
                    }
                    else
                    {
                        // The clicked folder's cached children are replayed on a pool thread. If
                        // no entry matches the key, every entry is moved and nothing is reloaded.
                        new Task(() =>
                        {
                            FillList(model.Children);//文件夹跳转
                        }).Start();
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

        /// <summary>
        /// 下载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                DownloadModel<object> model = sender as DownloadModel<object>;
                if (model == null) return;

                // Only an item in the visible list is updated. The match is on Id against the
                // DownloadModel's Id.
                FileInfoViewModel curr = SelectedList.FirstOrDefault(m => m.Id == model.Id) as FileInfoViewModel;
                if (curr != null)
                {
                    curr.IsDownloaded = true;
                    curr.LocalPath = model.LocalPath;
                }
                window.ControlToolTip.Text = string.Format("资源：{0}，下载完成。", model.Name);
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// 响应面包屑按钮下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FileInfo_EventDownloadCommand(object sender, EventArgs e)
        {
            FileInfoViewModel model = sender as FileInfoViewModel;
            // Any sender other than a FileInfoViewModel is an error here. Folders are ignored
            // without a message.
            if (model == null) throw new ArgumentNullException();
            if (model.FileEnum == FileEnum.File)
            {
                DownloadModel(model);
            }
        }
        #endregion

        #region 传输服务
        //添加下载队列
        private void DownloadModel(FileInfoViewModel model)
        {
            try
            {
                // Packages are skipped without a message, and folders are refused with a tooltip.
                if (model.FileEnum == FileEnum.Package) return;
                if (model.FileEnum == FileEnum.Dir)
                {
                    window.ControlToolTip.Text = "不支持下载文件夹";
                    return;
                }
                // An item with id 0 that shares a name with an entry in UploadPool is treated as
                // still uploading and is not downloaded.
                if (model.Id == 0)
                {
                    if (UploadPool.UploadList.Count(m => m.Name == model.Name) > 0)
                    {
                        window.ControlToolTip.Text = "该资源正在上传，无法下载。";
                        return;
                    }
                }
                //判断本地是否存在
                LocalFileIsExists(model);
                string path = Globals.LocalFilePath;
                TransMissionInfo Info = new TransMissionInfo();
                Info.Id = model.Id;
                // With no configured download folder, the user is asked for one each time.
                // Cancelling the dialog aborts the download.
                if (string.IsNullOrEmpty(Globals.LocalFilePath))
                {
                    //选择文件存储路径
                    WindowSelectPath sp = new WindowSelectPath();
                    sp.Owner = Globals.mainWindowNew;
                    sp.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (sp.ShowDialog() == true)
                        path = sp.Path;
                    else return;
                }
                // Resources from owners listed in Globals.ENCRYPTION_OWNER with .swf, .mp4 or
                // .unity3d extensions require valid authorization. The dialog is offered once, and
                // the download stops if it is still invalid afterwards.
                if (model.BaseModel.ResOwner != null && Globals.ENCRYPTION_OWNER.Contains(model.BaseModel.ResOwner))
                {
                    if (model.Extend.Contains(".swf") || model.Extend.Contains(".mp4") || model.Extend.Contains(".unity3d"))

                    {
                        if (!Globals.AuthValid)
                        {
                            veldaza.DallaVel.WPF.View.More.Authorization win = new veldaza.DallaVel.WPF.View.More.Authorization();
                            win.ShowDialog();
                        }
                        if (!Globals.AuthValid)
                        {
                            //未授权
                            return;
                        }
                    }
                }
                //开始下载
                Task task = new Task(() =>
                {
                    try
                    {
                        //云立方资源需添加加密信息
                        if (model.BaseModel.ResOwner != null && Globals.ENCRYPTION_OWNER.Contains(model.BaseModel.ResOwner))
                        {
                            // Encrypted-owner resources are flagged public. GetSaveFileName then
                            // also checks for the .jgr variant of the name.
                            Info.IsPublic = true;
                        }
                        else
                            Info.IsPublic = false;
                        Info.LocalPath = GetSaveFileName(path, model, Info.IsPublic);
                        Info.Name = model.Name;
                        // Throws if no type entry matches the item's FileTypeEnum. The task's
                        // catch logs it, and nothing is queued.
                        Info.ResType = Globals.FileTypeList.Find(mm => mm.fileTypeEnum == model.FileTypeEnum).ResType;
                        Info.Url = model.Url;
                        model.IsDownloadStarted = true;
                        Info.OperationSystem = Globals.OperationSystem;
                        Info.SystemVersion = Globals.SoftVersion;
                        Info.ModuleName = "云立方课程包";
                        Info.ObjectName = model.Name;

                        element.Dispatcher.Invoke(new Action(() =>
                        {
                            DownloadModel<object> down;
                            //此处添加下载任务
                            model.DownloadModel = down = new DownloadModel<object>(Info, model.BaseModel.VECResourcesId == null ? model.Id : model.BaseModel.VECResourcesId.Value);
                            DownloadPool.Add(down);
                        }));
                        window.ControlToolTip.Text = string.Format("资源：{0}，已添加到下载列表。", Info.Name);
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


        DownloadModel<object> LocalFileIsExists(FileInfoViewModel model)
        {
            try
            {
                int? Id;
                // Uses the same id choice as the download queued in DownloadModel, so the pool
                // lookup finds it.
                if (model.BaseModel != null && model.BaseModel.VECResourcesId != null) Id = model.BaseModel.VECResourcesId; else Id = model.Id;
                DownloadModel<object> info = DownloadPool.Exists(Id, model.HashCode, model.Name, GetIsPublic(model.BaseModel.ResOwner));
                if (info != null)
                {
                    // When the pool has the file, the item is also flagged as downloaded.
                    if (!model.IsDownloaded) model.IsDownloaded = true;
                    return info;
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            // Null means the pool has no matching download, or the lookup threw.
            return null;
        }

        /// <summary>
        /// 获取存储下载文件的文件名
        /// </summary>
        string GetSaveFileName(string path, FileInfoViewModel model, bool isPublic)
        {
            // Example: with path "D:\dl" and name "a.mp4" of type ".mp4", the type is already in
            // the name at index 1, so the result is "D:\dl\a.mp4". If that file exists, the next
            // tries are "D:\dl\1a.mp4", "D:\dl\2a.mp4", and so on.
            string name = GetLocalFileName(model.Name);
            string fullname = path + "\\" + name + (name.LastIndexOf(model.BaseModel.FileType) > 0 ? "" : model.BaseModel.FileType);
            try
            {
                int count = 1;
                // For public files, a name counts as taken if either the file itself or the same
                // stem with ".jgr" exists.
                while (System.IO.File.Exists(isPublic ? fullname.Substring(0, fullname.LastIndexOf(".")) + ".jgr" : fullname) ||
                    System.IO.File.Exists(fullname))
                {
                    fullname = path + "\\" + count + name + (name.LastIndexOf(model.BaseModel.FileType) > 0 ? "" : model.BaseModel.FileType);
                    count++;
                }
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return fullname;
        }

        // 将资源名称转换为本地文件名（不含目录部分）
        private static string GetLocalFileName(string name)
        {
            // Replaces every character Windows forbids in file names, so "a/b:c" becomes "a_b_c".
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            // Names made only of dots, such as "..", become underscores, since "." and ".." cannot
            // be used as file names.
            if (name.Trim('.').Length == 0)
            {
                name = name.Replace('.', '_');
            }
            return name;
        }

        // 获取是否需要加密
        bool GetIsPublic(string ResOwner)
        {
            // True for owners listed in Globals.ENCRYPTION_OWNER, using the same test as
            // DownloadModel. False for a null owner.
            if (ResOwner != null && Globals.ENCRYPTION_OWNER.Contains(ResOwner)) return true;
            return false;
        }
        #endregion
        /// <summary>
        /// ClearSearch reads this field to rebuild the root's children, then resets it to null.
        /// </summary>
        public ObservableCollection<FileInfo> rootDirChildren;
        ICommand _confirmCommand = null;

        /// <summary>
        /// Creates a new instance on every call and keeps it as the latest in the static field.
        /// </summary>
        public static ImportWorkPageResourceViewModel GetWindowsResImportViewModel(ImportWorkPageResource window)
        {
            _windowsResImportViewModel = new ImportWorkPageResourceViewModel(window);
            _windowsResImportViewModel.window = window;
            return _windowsResImportViewModel;
        }
        static ImportWorkPageResourceViewModel _windowsResImportViewModel;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_confirmCommand == null)
                {
                    _confirmCommand = new RelayCommand(param =>
                    {
                        // Picks the first shown item that is a doc, ppt, xls or pdf and has
                        // IsSelected set. Any other selected types are ignored.
                        FileInfoViewModel model = SelectedList.FirstOrDefault(x => (x.FileTypeEnum == FileTypeEnum.doc || x.FileTypeEnum == FileTypeEnum.ppt || x.FileTypeEnum == FileTypeEnum.xls || x.FileTypeEnum == FileTypeEnum.pdf) && ((FileInfoViewModel)x).IsSelected) as FileInfoViewModel;
                        if (model == null)
                        {
                            // The text is set to null before the message, so the property changes
                            // value even when the same message is already shown.
                            window.ControlToolTip.Text=null;
                            window.ControlToolTip.Text = "请选择一个文件";
                        }
                        else if (!model.IsDownloaded)
                        {
                            window.ControlToolTip.Text = null;
                            window.ControlToolTip.Text = "请先右键下载";
                        }
                        else
                        {
                            // Uses the dialog passed as the command parameter, not the window
                            // field. It hands over the chosen item and closes the dialog.
                            var window = param as ImportWorkPageResource;
                            window.selectModel = model;
                            window.Close();
                        }
                    });
                }
                return _confirmCommand;
            }
        }
    }
}
