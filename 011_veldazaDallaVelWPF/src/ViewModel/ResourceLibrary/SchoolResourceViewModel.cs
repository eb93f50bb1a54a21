/*
 * Backs the school shared resource library screen. It loads a tree of majors from the server, lets
 * the user narrow results by major, format, tag groups, keyword and ownership, and fills the
 * current page of resources on a background task. Each listed item gets commands to open,
 * download, copy, reveal, delete and edit it. Picking a major rebuilds the tag filter groups
 * through BindVECTag and starts SearchRes. SearchRes runs FillResInfo, which queries the server,
 * then FillList, which adds items to ResList through the dispatcher, then FileImage, which fetches
 * thumbnails. Every search path shares searchTagIds, ResType, Keyword, PageIndex, isStop and
 * lockObj, and pool event handlers stay attached until UnSubscribe is called.
 */
using veldaza.DallaVel.Model;
using RelayCommand = veldaza.DallaVel.WPF.Control.RelayCommand;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model.CloudResource;
using veldaza.DallaVel.WPF.View.More;
using veldaza.DallaVel.WPF.View.ResourceLibrary;
using veldaza.Communication;
using veldaza.Communication.Services;
using veldaza.Communication.Services.Model;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    /// <summary>
    /// 学校共享资源库ViewModel
    /// </summary>
    public class SchoolResourceViewModel : BaseViewModel
    {
        #region 构造函数
        /// <summary>
        /// _isAddRes selects the add-resource mode. mVECMajor has to be set before TreeViewBind,
        /// because Bind, FindDownward and the inserted root node read it to choose each node's
        /// MajorButtonVisibility. TreeViewBind only starts an asynchronous request, so the tree is
        /// empty when the constructor returns.
        /// </summary>
        public SchoolResourceViewModel(bool _isAddRes = false)
        {
            // True when the logged-in user's permission list contains the major-management entry;
            // this flag alone decides whether the per-node major buttons are shown.
            mVECMajor = Globals.LoginUserInfo.Permissions.Contains("ManageVECMajor");
            isAddRes = _isAddRes;
            TreeViewBind();
            // The download-completed handler is attached in both modes, while the removal and
            // upload handlers are attached only for the library page; all of them remain attached
            // until UnSubscribe runs.
            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
            if (!isAddRes)
            {
                DownloadPool.ReMoveComPleted += DownloadPool_ReMoveComPleted;
                UploadPool.UploadCompleted += UploadPool_UploadCompleted;//监听资源上传完成事件
            }
        }
        #endregion
        #region 属性
        /// <summary>
        /// 加载翻页函数，isSearch 是否是搜索获取的数据
        /// </summary>
        public Action<int, bool> pageChangeAction;
        /// <summary>
        /// 单例
        /// </summary>
        public static SchoolResourceViewModel Instance
        {
            // Lazily creates the library-page instance (not add-resource mode) on first read;
            // later reads return the same object until the setter clears it.
            get
            {
                if (_instance == null)
                {
                    _instance = new SchoolResourceViewModel(false);
                }
                return _instance;
            }
            // The assigned value is ignored: any assignment, even of a non-null object, only
            // clears the cache, so the next read constructs a fresh instance that reloads the tree
            // and subscribes to the pools again. The old object keeps its subscriptions until its
            // UnSubscribe is called.
            set { _instance = null; }
        }

        /// <summary>
        /// Cache behind Instance; public, so code outside the property can also read or replace it
        /// directly.
        /// </summary>
        public static SchoolResourceViewModel _instance = null;

        /// <summary>
        /// 添加资源单例
        /// </summary>
        public static SchoolResourceViewModel AddResourcesInstance
        {
            // Lazily creates the add-resource instance, which auto-selects the "全部" root and
            // searches as soon as the tree arrives.
            get
            {
                if (_addResourcesInstance == null)
                {
                    _addResourcesInstance = new SchoolResourceViewModel(true);
                }
                return _addResourcesInstance;
            }
            // Like Instance's setter, this ignores the value and only clears the cache for the
            // next read to rebuild.
            set { _addResourcesInstance = null; }
        }

        /// <summary>
        /// Cache behind AddResourcesInstance.
        /// </summary>
        public static SchoolResourceViewModel _addResourcesInstance = null;
        /// <summary>
        /// Never shown; it exists only for its Dispatcher, which belongs to the thread that
        /// constructed this view model, so background callbacks can marshal collection changes onto
        /// that thread.
        /// </summary>
        private FrameworkElement element = new FrameworkElement();
        /// <summary>
        /// vec标签服务
        /// </summary>
        private VECTagServices vecTagServices = new VECTagServices();

        /// <summary>
        /// Backing store for ResultNodes; its setter raises no change notification, so replacing
        /// the collection is not seen by bindings.
        /// </summary>
        private ObservableCollection<MajorInfo> _resultNodes = new ObservableCollection<MajorInfo>();

        /// <summary>
        /// TreeView数据存放数据源
        /// </summary>
        public ObservableCollection<MajorInfo> ResultNodes
        {
            get { return _resultNodes; }
            set { _resultNodes = value; }
        }


        /// <summary>
        /// 数据列表
        /// </summary>
        private IList<MajorInfo> majorList = new List<MajorInfo>();

        /// <summary>
        /// Holds only the top-level majors; children hang under each node's MajorInfoList. Once the
        /// tree has loaded, index 0 is the synthetic "全部" node.
        /// </summary>
        private ObservableCollection<MajorInfo> majorModels = new ObservableCollection<MajorInfo>();
        /// <summary>
        /// 专业模型列表
        /// </summary>
        public ObservableCollection<MajorInfo> MajorModels
        {
            get { return majorModels; }
            set
            {
                majorModels = value;
                // Replacing the collection notifies bindings; later Insert calls are reported by
                // ObservableCollection itself.
                NotifyPropertyChanged("MajorModels");
            }
        }

        /// <summary>
        /// Stays null unless something assigns it; nothing here fills it.
        /// </summary>
        private ObservableCollection<ResourceBagRadioButtonsModel> _radioButtonsModel = null;
        /// <summary>
        /// radiobutton类型列表
        /// </summary>
        public ObservableCollection<ResourceBagRadioButtonsModel> RadioButtonsModel
        {
            get { return _radioButtonsModel; }
            set
            {
                _radioButtonsModel = value;
                NotifyPropertyChanged("RadioButtonsModel");
            }
        }

        /// <summary>
        /// The page currently shown. SearchRes clears it and FillList refills it item by item,
        /// always through the dispatcher because the filling runs on a background task.
        /// </summary>
        private ObservableCollection<ResInfo> resList = new ObservableCollection<ResInfo>();
        /// <summary>
        /// 数据列表
        /// </summary>
        public ObservableCollection<ResInfo> ResList
        {
            get { return resList; }
            set
            {
                resList = value;
                NotifyPropertyChanged("ResList");
            }
        }

        /// <summary>
        /// 关键字
        /// </summary>
        private string keyword;
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword
        {
            get { return keyword; }
            set
            {
                keyword = value;
                // Bound to the search box; KeywordSearchCommand reads it, and selecting a major
                // clears it.
                NotifyPropertyChanged("Keyword");
            }
        }

        /// <summary>
        /// 当前页
        /// </summary>
        private int pageIndex;
        /// <summary>
        /// 当前页
        /// </summary>
        public int PageIndex
        {
            // Commands reset this to 0 before a new search. The setter raises no notification, and
            // FillResInfo sends the backing field pageIndex as the page number.
            get { return pageIndex; }
            set
            {
                pageIndex = value;
            }
        }

        /// <summary>
        /// When true, FillResInfo restricts the query to the current customer's resources.
        /// </summary>
        private bool isMyRes;
        /// <summary>
        /// 是否是我的资源
        /// </summary>
        public bool IsMyRes
        {
            get { return isMyRes; }
            set
            {
                isMyRes = value;
                NotifyPropertyChanged("IsMyRes");
                // Every assignment starts a new search, even if the value did not change, and
                // keeps the current page, type, keyword and tags.
                SearchRes();
            }
        }

        /// <summary>
        /// 当前选中的专业
        /// </summary>
        public MajorInfo SelectMajorInfo { get; set; }

        /// <summary>
        /// 当前选中的资源类型
        /// </summary>
        private string ResType { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        private int PageSize { get; set; } = 60;

        /// <summary>
        /// 资源列表指令（学校资源库）
        /// </summary>
        protected virtual string ResourceListCommand { get { return "GetYunLiFangSchoolResourceLibrary"; } }

        /// <summary>
        /// Filter groups shown above the list: the format group (Id -1) first, then one group per
        /// tag type that has at least one tag.
        /// </summary>
        private ObservableCollection<VECTagBindViewModel> _VECTagBindViewModels;
        /// <summary>
        /// 标签列表
        /// </summary>
        public ObservableCollection<VECTagBindViewModel> VECTagBindViewModels
        {
            get
            {
                return _VECTagBindViewModels;
            }
            set
            {
                _VECTagBindViewModels = value;
                NotifyPropertyChanged("VECTagBindViewModels");
            }
        }

        /// <summary>
        /// 是否是搜索
        /// </summary>
        private bool IsSearch { get; set; } = false;

        /// <summary>
        /// Backing field for MoreTagButtonVisibility; it is public, so writing it directly skips
        /// the change notification.
        /// </summary>
        public Visibility moreTagButtonVisibility;

        /// <summary>
        /// 更多按钮是否显示
        /// </summary>
        public Visibility MoreTagButtonVisibility
        {
            get
            {
                return moreTagButtonVisibility;
            }
            set
            {
                // Set by BindVECTag: visible only when there are more than two filter groups.
                moreTagButtonVisibility = value;
                NotifyPropertyChanged("MoreTagButtonVisibility");
            }
        }

        /// <summary>
        /// Entries for the tag editing popup, rebuilt by BindTagEdit each time the filter groups
        /// are rebuilt.
        /// </summary>
        private ObservableCollection<TagTypeManagerViewModel> tagTypeModels = new ObservableCollection<TagTypeManagerViewModel>();
        /// <summary>
        /// 编辑标签弹出框
        /// </summary>
        public ObservableCollection<TagTypeManagerViewModel> TagTypeModels
        {
            get
            {
                return tagTypeModels;
            }
            set
            {
                tagTypeModels = value;
                RaisePropertyChanged("TagTypeModels");
            }
        }

        /// <summary>
        /// 搜索参数
        /// </summary>
        private Virtualizing.SearchParam searchParam;

        /// <summary>
        /// 是否是添加资源里面的
        /// </summary>
        private bool isAddRes { get; set; }

        /// <summary>
        /// Cached permission flag, copied into MajorButtonVisibility on tree nodes as they are
        /// built.
        /// </summary>
        private bool mVECMajor = false;
        #endregion

        #region 绑定专业标签树
        /// <summary>
        /// 绑定树资源
        /// </summary>
        private void TreeViewBind()
        {
            // The wait indicator is hidden again in the callback, on both the success and the
            // failure path.
            IsWaitVisibility = Visibility.Visible;
            // Requests all majors with no arguments; the lambda runs when the read finishes.
            TerminalPool.AsyncRead<IEnumerable<VECMajorModel>>(TerminalPool.CommandList["GetVECMajorsList"].SetValue(null), (iar) =>
            {
                try
                {
                    // Standard asynchronous-delegate pattern: recover the delegate from the
                    // AsyncResult and call EndInvoke to get the result. Any exception from the
                    // read surfaces here and is logged by the catch below.
                    var ar = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                    var trans = (TerminalPool.OnRead<IEnumerable<VECMajorModel>>)ar.AsyncDelegate;
                    var result = trans.EndInvoke(iar);
                    // A null result leaves MajorModels unchanged but still clears the wait
                    // indicator.
                    if (result != null)
                    {
                        ObservableCollection<MajorInfo> list = new ObservableCollection<MajorInfo>();
                        foreach (var item in result)
                        {
                            // Every node starts at Level 0; Bind raises it to 1 for each node it
                            // places under a parent.
                            MajorInfo node = new MajorInfo(item, 1);
                            node.TreeViewItemOpenExpandelCommand = TreeViewItemOpenExpandelCommand;
                            node.Level = 0;
                            list.Add(node);
                        }
                        // Bind returns only the roots, so children are reachable only through
                        // MajorInfoList.
                        MajorModels = Bind(list);
                        // Invoke is synchronous, so the "全部" node is already at index 0 when the
                        // add-mode branch below reads MajorModels[0]. It gets Level -1 and
                        // MyMajorModel Id 0 with ParentId -1, and starts selected and expanded.
                        element.Dispatcher.Invoke(new Action(() =>
                        {
                            MajorModels.Insert(0, new MajorInfo { Level = -1, MajorType = 1, MyMajorModel = new VECMajorModel { Id = 0, ParentId = -1, Name = "全部" }, IsSelected = true, IsExpanded = true, MajorButtonVisibility = mVECMajor ? Visibility.Visible : Visibility.Collapsed });
                        }));
                        // In add-resource mode no tree click may come, so the "全部" node is
                        // selected here and the first search starts on its own.
                        if (isAddRes)
                        {
                            SelectMajorInfo = MajorModels[0];
                            SearchRes();
                        }
                    }
                    IsWaitVisibility = Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    IsWaitVisibility = Visibility.Collapsed;
                    var logger = log4net.LogManager.GetLogger("Error");
                    logger.Error(ex.Message, ex);
                }
            });
        }

        /// <summary>
        /// 绑定节点
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        private ObservableCollection<MajorInfo> Bind(ObservableCollection<MajorInfo> nodes)
        {
            // Single pass in list order. A node with ParentId 0 becomes a root. Any other node is
            // attached to the first node FindDownward finds with a matching Id, and gets Level 1
            // however deep it sits. Nodes whose parent is not found are dropped. Because the flat
            // list holds every node, a parent that appears later in the list is still found.
            // Example: A(Id 5, Parent 0), B(Id 7, Parent 5), C(Id 9, Parent 7) gives roots [A],
            // with B under A and C under B, both at Level 1.
            var All = new ObservableCollection<MajorInfo>();
            for (var i = 0; i < nodes.Count; i++)
            {
                nodes[i].MajorButtonVisibility = mVECMajor ? Visibility.Visible : Visibility.Collapsed;
                if (nodes[i].MyMajorModel.ParentId == 0)
                {
                    All.Add(nodes[i]);
                }
                else
                {
                    MajorInfo parent = FindDownward(nodes, nodes[i].MyMajorModel.ParentId);
                    if (parent != null)
                    {
                        nodes[i].Level = 1;
                        parent.MajorInfoList.Add(nodes[i]);
                    }
                }
            }
            return All;
        }

        /// <summary>
        /// Depth-first search by MyMajorModel.Id. It checks each node in list order, then that
        /// node's children, before moving to the next sibling, so with duplicate Ids the first one
        /// in that order wins. Every node it visits also has its major button visibility refreshed.
        /// It returns null for a null list or when nothing matches.
        /// </summary>
        private MajorInfo FindDownward(ObservableCollection<MajorInfo> nodes, int ParentId)
        {
            if (nodes == null)
                return null;
            for (var i = 0; i < nodes.Count; i++)
            {
                nodes[i].MajorButtonVisibility = mVECMajor ? Visibility.Visible : Visibility.Collapsed;
                if (nodes[i].MyMajorModel.Id == ParentId)
                {
                    return nodes[i];
                }
                else
                {
                    var node = FindDownward(nodes[i].MajorInfoList, ParentId);
                    if (node != null)
                    {
                        node.MajorButtonVisibility = mVECMajor ? Visibility.Visible : Visibility.Collapsed;
                        return node;
                    }
                }
            }
            return null;
        }
        #endregion

        #region 上传资源事件
        /// <summary>
        /// Only a VECResourcesPageModel sender counts; anything else is ignored. The list is
        /// reloaded with the current filters so the new upload can appear.
        /// </summary>
        private void UploadPool_UploadCompleted(object sender, EventArgs e)
        {
            var mod = sender as VECResourcesPageModel;
            if(mod == null)return;

            ReLoadAndRemoveLocalData();
            Globals.ShowToolTip(string.Format("资源：{0}，上传完成。", mod?.Name));
        }
        #endregion

        #region 删除完成
        /// <summary>
        /// Finds the first listed item with the removed download's Id and stops its spinner. It
        /// rebuilds LocalName from the item's Name plus the download's FileType, and leaves
        /// Downloaded and LocalPath unchanged.
        /// </summary>
        private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
        {
            var mod = sender as DownloadModel<object>;
            foreach (var res in ResList)
            {
                if (res != null)
                {
                    if (res.Id == mod.Id)
                    {
                        res.IsVisRing = false;
                        res.LocalName = res.Name + mod.FileType;
                        break;
                    }
                }
            }
        }
        #endregion

        #region 下载完成事件
        /// <summary>
        /// Updates only items on the current page; a download whose resource is not listed finishes
        /// without a toast from this view model.
        /// </summary>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            DownloadModel<object> mod = sender as DownloadModel<object>;
            ResInfo res = ResList.FirstOrDefault(x => x.Id == mod.Id);
            if (res != null)
            {
                res.IsVisRing = false;
                res.Downloaded = true;
                res.LocalPath = mod.LocalPath;
                res.LocalName = res.Name + mod.FileType;
                Globals.ShowToolTip(string.Format("资源：{0}，下载完成。", res.Name));
            }
        }

        #endregion

        /// <summary>
        /// List中是否有该项
        /// </summary>
        /// <param name="id"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        private bool Find(int id, IList<MajorInfo> list)
        {
            bool result = false;
            foreach (MajorInfo majorModel in list)
            {
                if (majorModel.Id == id)
                {
                    return true;
                }
                else
                {
                    result = Find(id, majorModel.MajorInfoList);
                    if (result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 根据选中的节点查找该节点的顶级节点id
        /// </summary>
        /// <param name="selectMajorId"></param>
        /// <returns></returns>
        public int GetBaseMajorId(int selectMajorId)
        {
            int id = 0;
            foreach (MajorInfo majorModel in MajorModels)
            {
                if (majorModel.Id == selectMajorId)
                {
                    id = majorModel.Id;
                    break;
                }
                else
                {
                    bool result = Find(selectMajorId, majorModel.MajorInfoList);
                    if (result)
                    {
                        id = majorModel.Id;
                        break;
                    }
                }
            }
            return id;
        }
        #region 命令

        private RelayCommand _selectedItemChangedCommand = null;
        /// <summary>
        /// 专业项选中事件
        /// </summary>
        public ICommand SelectedItemChangedCommand
        {
            get
            {
                if (_selectedItemChangedCommand == null)
                {
                    // The parameter is an ExCommandParameter wrapping the clicked tree item. Level
                    // 0 and -1 nodes (roots and "全部") load tags for their own Id. Deeper nodes
                    // load tags for their root's Id, since tag groups are fetched per top-level
                    // major. After that, paging, format, keyword and search mode are reset and a
                    // new search starts. BindVECTag also empties searchTagIds, so earlier tag
                    // choices are dropped too.
                    _selectedItemChangedCommand = new RelayCommand(param =>
                    {
                        var p = param as ExCommandParameter;
                        SelectMajorInfo = p.Parameter as MajorInfo;
                        if (SelectMajorInfo != null)
                        {
                                if (SelectMajorInfo.Level == 0 || SelectMajorInfo.Level == -1)
                                {
                                    BindVECTag(SelectMajorInfo.Id);
                                }
                                else
                                {
                                    var majorId = GetBaseMajorId(SelectMajorInfo.Id);
                                    BindVECTag(majorId);
                                }
                        }

                        // A parameter that is not a MajorInfo leaves SelectMajorInfo null; nothing
                        // further happens and the list is not reloaded.
                        if (SelectMajorInfo == null)
                        {
                            return;
                        }
                        PageIndex = 0;
                        ResType = null;
                        Keyword = null;
                        IsSearch = false;
                        SearchRes();
                    });
                }
                return _selectedItemChangedCommand;
            }
        }
        private RelayCommand _treeViewItemOpenExpandelCommand = null;
        /// <summary>
        /// 展开父节点
        /// </summary>
        public ICommand TreeViewItemOpenExpandelCommand
        {
            get
            {
                if (_treeViewItemOpenExpandelCommand == null)
                {
                    _treeViewItemOpenExpandelCommand = new RelayCommand(param =>
                    {
                        // The local variable shadows the SelectMajorInfo property, so toggling
                        // expansion does not change the current selection or start a search.
                        var p = param as ExCommandParameter;
                        var SelectMajorInfo = p.Parameter as MajorInfo;
                        SelectMajorInfo.IsExpanded = !SelectMajorInfo.IsExpanded;
                    });
                }
                return _treeViewItemOpenExpandelCommand;
            }
        }
        private RelayCommand _keywordSearchCommand = null;
        /// <summary>
        /// 关键字搜索
        /// </summary>
        public ICommand KeywordSearchCommand
        {
            get
            {
                if (_keywordSearchCommand == null)
                {
                    // Unlike a major change, this keeps the chosen format and tags. IsSearch =
                    // true is passed to pageChangeAction so the pager can tell search results from
                    // browsing.
                    _keywordSearchCommand = new RelayCommand(param =>
                    {
                        IsSearch = true;
                        PageIndex = 0;
                        SearchRes();
                    });
                }
                return _keywordSearchCommand;
            }
        }

        private RelayCommand _openCommand = null;
        /// <summary>
        /// 打开命令
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    // There are three outcomes. If the item is downloaded and its file exists, it
                    // is opened locally. If it is downloaded but the file is gone, the item is
                    // reset to not-downloaded and nothing opens until the next click. If it is not
                    // downloaded, an ".mp4" is streamed from its URL and anything else goes
                    // through DownLoadCommand. Exceptions, such as from a null Extend, are logged
                    // instead of propagating.
                    _openCommand = new RelayCommand(param =>
                    {
                        try
                        {
                            ResInfo resinfo = param as ResInfo;
                            if (resinfo != null)
                            {
                                if (resinfo.Downloaded)
                                {
                                    if (!File.Exists(resinfo.LocalPath))
                                    {
                                        resinfo.LocalPath = "";
                                        resinfo.Downloaded = false;
                                    }
                                    else
                                    {
                                        CommonMethod.OpenPlayer(resinfo.LocalPath);
                                    }

                                }
                                else
                                {
                                    //如果是单独的视频文件，使用播放器播放流媒体数据
                                    if (resinfo.Extend.ToLower() == ".mp4")
                                    {
                                        CommonMethod.PlayerVideo(resinfo.URL, resinfo.Name);
                                    }
                                    else
                                    {
                                        //执行下载命令
                                        DownLoadCommand.Execute(resinfo);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            var logger = log4net.LogManager.GetLogger("Error");
                            logger.Error(ex.Message, ex);
                        }
                    });
                }
                return _openCommand;
            }
        }

        private RelayCommand _downLoadCommand = null;
        /// <summary>
        /// 下载命令
        /// </summary>
        public ICommand DownLoadCommand
        {
            get
            {
                if (_downLoadCommand == null)
                {
                    // Items whose extension contains ".jgr" first need a valid authorization. The
                    // authorization dialog is shown when it is missing, and the flag is checked
                    // again afterwards, so closing the dialog without authorizing cancels the
                    // download.
                    _downLoadCommand = new RelayCommand(param =>
                    {
                        ResInfo resinfo = param as ResInfo;
                        if (resinfo == null)
                            return;
                        if (resinfo.Extend.Contains(".jgr"))
                        {
                            if (!Globals.AuthValid)
                            {
                                View.More.Authorization authorization = new View.More.Authorization();
                                authorization.Owner = Globals.mainWindowNew;
                                authorization.ShowDialog();
                            }
                            if (!Globals.AuthValid)
                            {
                                return;
                            }
                        }

                        // The server decides per resource Id whether this user may download it.
                        // The rest runs in the read's callback, and failures are logged.
                        TerminalPool.AsyncRead<bool>(TerminalPool.CommandList["IsCanBeDownload"].SetValue(new string[] { resinfo.Id.ToString() }, null), iar2 =>
                        {
                            try
                            {
                                var ar2 = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                                var trans2 = (TerminalPool.OnRead<bool>)ar2.AsyncDelegate;
                                var isCanBeDownload = trans2.EndInvoke(iar2);
                                if (isCanBeDownload)
                                {
                                    if (resinfo != null)
                                    {
                                        resinfo.ClickCount = 0;
                                        // With a cache folder configured and present, the download
                                        // is queued straight away. Otherwise a folder picker is
                                        // shown on the application's UI thread, and cancelling it
                                        // queues nothing and leaves the spinner off.
                                        if (string.IsNullOrEmpty(Globals.config.CacheResource) || !Directory.Exists(Globals.config.CacheResource))
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                WindowSelectPath window = new WindowSelectPath();
                                                window.Owner = Globals.mainWindowNew;
                                                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                                window.ShowInTaskbar = false;
                                                if (window.ShowDialog() == true)
                                                {
                                                    // The file name is reduced by GetLocalFileName, so
                                                    // only the text after the last '\', '/' or ':' of
                                                    // Name plus Extend is used. For example, Name
                                                    // "ch1/intro" with Extend ".pdf" is saved as
                                                    // "intro.pdf" in the chosen folder.
                                                    resinfo.IsVisRing = true;
                                                    // 添加到下载列表
                                                    DownloadModel(resinfo.Id, window.Path + @"\" + GetLocalFileName(resinfo.Name + resinfo.Extend), resinfo.Name, resinfo.Extend, resinfo.MyResourcesModel.HttpPath);
                                                }
                                            }));
                                        }
                                        else
                                        {
                                            resinfo.IsVisRing = true;
                                            // 添加到下载列表
                                            DownloadModel(resinfo.Id, Globals.config.CacheResource + @"\" + GetLocalFileName(resinfo.Name + resinfo.Extend), resinfo.Name, resinfo.Extend, resinfo.MyResourcesModel.HttpPath);
                                        }
                                    }



                                }
                                else
                                {
                                    // The server refused the download; only a toast is shown and
                                    // no state changes.
                                    Globals.ShowToolTip("该资源尚未授权,无法下载!");
                                }
                            }
                            catch (Exception ex)
                            {
                                var logger = log4net.LogManager.GetLogger("Error");
                                logger.Error(ex.Message, ex);
                            }
                        });
                    });
                }
                return _downLoadCommand;
            }
        }

        private RelayCommand _copyCommand = null;
        /// <summary>
        /// 复制命令
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                if (_copyCommand == null)
                {
                    _copyCommand = new RelayCommand(param =>
                    {
                        ResInfo resinfo = param as ResInfo;
                        if (resinfo == null)
                            return;
                        // copy = false means the clipboard entry is not kept after this
                        // application exits.
                        Clipboard.SetDataObject(resinfo, false);
                    });
                }
                return _copyCommand;
            }
        }

        private RelayCommand _openFolderCommand = null;
        /// <summary>
        /// 打开文件夹命令
        /// </summary>
        public ICommand OpenFolderCommand
        {
            get
            {
                if (_openFolderCommand == null)
                {
                    // If the file still exists, Explorer opens its folder with the file
                    // highlighted. If it is gone, the item is reset to not-downloaded instead, the
                    // same reset OpenCommand does.
                    _openFolderCommand = new RelayCommand(param =>
                    {
                        ResInfo resinfo = param as ResInfo;
                        if (resinfo == null)
                            return;
                        if (File.Exists(resinfo.LocalPath))
                        {
                            // The path is quoted so folders or names with spaces reach Explorer as
                            // a single argument.
                            string argument = "/select,\"" + resinfo.LocalPath + "\"";
                            System.Diagnostics.Process.Start("explorer", argument);
                        }
                        else
                        {
                            resinfo.LocalPath = "";
                            resinfo.Downloaded = false;
                        }
                    });
                }
                return _openFolderCommand;
            }
        }

        private RelayCommand _deleteCommand = null;
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    // Asks for confirmation, then sends the delete request with the resource Id
                    // and log arguments naming this module and the resource. The result is handled
                    // on the application's UI thread.
                    _deleteCommand = new RelayCommand(param =>
                    {
                        ResInfo resinfo = param as ResInfo;
                        if (resinfo == null)
                            return;
                        if (veldaza.UILibrary.Controls.CustomerMssageBox.Question("是否确定删除?"))
                        {
                            TerminalPool.AsyncRead<int>(TerminalPool.CommandList["DeleteVECResourcesBase64"].SetValue(new string[] { resinfo.MyResourcesModel.Id.ToString() }, null, resinfo.MyResourcesModel.Id.ToString(), 0).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "共享资源库", resinfo.Name), iar2 =>
                            {
                                try
                                {
                                    var ar2 = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                                    var trans2 = (TerminalPool.OnRead<int>)ar2.AsyncDelegate;
                                    var result2 = trans2.EndInvoke(iar2);
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // A positive result means rows were deleted, so the page
                                        // is reloaded; zero or less is shown as a missing
                                        // permission.
                                        if (result2 > 0)
                                        {
                                            SearchRes();//删除成功之后去请求后台。
                                        }
                                        else
                                        {
                                            Globals.ShowToolTip("该资源您没有授权删除！");
                                        }
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    var logger = log4net.LogManager.GetLogger("Error");
                                    logger.Error(ex.Message, ex);
                                }
                            });
                        }
                    });
                }
                return _deleteCommand;
            }
        }

        private RelayCommand _updateCommand = null;
        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                if (_updateCommand == null)
                {
                    // Opens the modal edit dialog with the resource, its secondary major Id and
                    // the selected major's name. A major must be selected, because
                    // SelectMajorInfo.MajorName is read. The list is not reloaded here after the
                    // dialog closes.
                    _updateCommand = new RelayCommand(param =>
                    {
                        ResInfo resinfo = param as ResInfo;
                        if (resinfo == null)
                            return;
                        var majorInfo = MajorModels.FirstOrDefault(p => p.MyMajorModel.Id == resinfo.MyResourcesModel.MajorId);
                        UpdateWindow updateDialog = new UpdateWindow(resinfo, resinfo.MyResourcesModel.MajorId2, SelectMajorInfo.MajorName, "");
                        updateDialog.Owner = Globals.mainWindowNew;
                        updateDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        updateDialog.ShowDialog();
                    });
                }
                return _updateCommand;
            }
        }

        #endregion


        #region 查询列表资源
        /// <summary>
        /// 锁对象
        /// </summary>
        private Object lockObj = new Object();
        /// <summary>
        /// The most recent search task; SearchRes uses it to tell whether an older fill is still
        /// running.
        /// </summary>
        private Task task;


        /// <summary>
        /// 子线程是否停止
        /// </summary>
        private bool isStop = false;

        /// <summary>
        /// 搜索列表资源
        /// </summary>
        public void SearchRes()
        {
            // Starting a new search while an older task is still filling sets isStop, so the older
            // task leaves its item loop early. The new task then waits on lockObj until the older
            // one has released it. Each task clears isStop as it takes the lock, so a stop meant
            // for the task before it does not reach it.
            if (task != null && !task.IsCompleted)
            {
                isStop = true;
            }
            // The task is created and then started, so the whole fill, including the server
            // request and thumbnail downloads, runs off the UI thread.
            task = new Task(() =>
            {
                lock (lockObj)
                {
                    isStop = false;
                    // The clear happens under the lock, after any older task has released it, so
                    // items from a stopped search cannot land after the clear.
                    element.Dispatcher.Invoke(new Action(() =>
                    {
                        ResList.Clear();
                    }));
                    FillResInfo();
                }
            });
            task.Start();
        }

        /// <summary>
        /// Maps a group name ("group_" + tag type Id) to the tag chosen in that group. At most one
        /// entry exists per group, and a missing entry means that group is set to "全部".
        /// </summary>
        private Dictionary<string, int> searchTagIds = new Dictionary<string, int>();
        /// <summary>
        /// 给资源列表赋值
        /// </summary>
        private void FillResInfo()
        {
            // majorid stays empty and is not among the values sent; the query filters only by
            // majorid2, the selected node's Id ("0" for the "全部" root).
            string majorid = string.Empty;
            string majorid2 = string.Empty;
            // With no major selected no request is made, and the list stays as SearchRes cleared
            // it.
            if (SelectMajorInfo == null)
            {
                return;
            }
            majorid2 = SelectMajorInfo.MyMajorModel.Id.ToString();

            string tagIds = string.Empty;
            // Joins the chosen tag Ids with commas. For example, {group_3: 12, group_5: 40} gives
            // "12,40," and then "12,40" once the trailing comma is removed. An empty dictionary
            // gives an empty string.
            foreach (var item in searchTagIds.Values)
            {
                tagIds += item;
                tagIds += ",";
            }
            if (tagIds != string.Empty)
            {
                tagIds = tagIds.Remove(tagIds.Length - 1, 1);
            }
            // Every query asks for public resources of the user's enterprise with the current page
            // size (60 by default), format, keyword and page.
            searchParam = new Virtualizing.SearchParam()
            {
                majorid = majorid,
                majorid2 = majorid2,
                resType = ResType,
                enterpriseId = Globals.LoginUserInfo.EnterpriseId,
                keyWord = Keyword,
                pageSize = PageSize,
                isPublic = true,
                pageIndex = pageIndex,
                tagIds = tagIds
            };

            // Otherwise customerId keeps whatever value SearchParam starts with, and that value's
            // text is still sent as the last argument.
            if (IsMyRes)
            {
                searchParam.customerId = Globals.LoginUserInfo.CustomerId;
            }



            try
            {
                // Arguments are positional: major, type, enterprise, keyword, public flag, page
                // size, page index, tag Ids, customer. ResourceListCommand is virtual, so a
                // derived view model can query another library with the same argument layout.
                GetVECResourcesOutputModel dataModel = GetDataList<GetVECResourcesOutputModel>
                    (ResourceListCommand, new string[] { searchParam.majorid2, searchParam.resType,
                                                                                            searchParam.enterpriseId.ToString(), searchParam.keyWord,
                                                                                            searchParam.isPublic.ToString(), searchParam.pageSize.ToString(),
                                                                                            searchParam.pageIndex.ToString(),searchParam.tagIds,searchParam.customerId.ToString()}, null);

                // A null response fills nothing, and the no-data indicator keeps its previous
                // state.
                if (dataModel != null)
                {
                    FillList(dataModel.List, dataModel.Count);
                }
            }
            catch (Exception ex)
            {
                var logger = log4net.LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// count is the server's total hit count, not the page length. It drives the no-data
        /// indicator and the pager, while List holds only the current page. Each item is built on
        /// the background thread and then handed to the UI thread. After the loop, FileImage
        /// fetches thumbnails that are missing locally.
        /// </summary>
        private void FillList(IList<GetVECResourcesModel> List, int count)
        {
            if (count == 0)
            {
                IsNoDataVisibility = Visibility.Visible;
            }
            else
            {
                IsNoDataVisibility = Visibility.Collapsed;
            }
            // The pager callback runs on the UI thread before any item is added, and also runs
            // when count is 0.
            element.Dispatcher.Invoke(new Action(() =>
            {
                pageChangeAction?.Invoke(count, IsSearch);
            }));
            foreach (GetVECResourcesModel item in List)
            {
                // Checked once per item, so a newer SearchRes stops this page within one item and
                // the newer task can take the lock.
                if (isStop)//如果结束则跳出此循环
                {
                    return;
                }
                ResInfo Resinfo = new ResInfo(item);
                Resinfo.OpenCommand = OpenCommand;
                Resinfo.DownLoadCommand = DownLoadCommand;
                Resinfo.CopyCommand = CopyCommand;
                Resinfo.OpenFolderCommand = OpenFolderCommand;
                Resinfo.DeleteCommand = DeleteCommand;
                Resinfo.UpdateCommand = UpdateCommand;
                // An item already queued in the download pool shows its spinner, so reloading a
                // page does not hide a running download.
                if (DownloadPool.DownloadList.FirstOrDefault(x => x.Id == Resinfo.Id) != null)
                {
                    Resinfo.IsVisRing = true;
                }
                else
                {
                    Resinfo.IsVisRing = false;
                }
                Resinfo.IsPublic = false;
                // Looks for a copy downloaded earlier using the resource's hash, type,
                // owner-derived public flag and Id; a non-null result marks the item downloaded
                // with that path.
                DownloadModel<object> LocalMod = CommonMethod.LocalFileIsExists(item.Hash, item.ResType, CommonMethod.GetIsPublic(item.ResOwner), item.Id); ;
                if (LocalMod != null)
                {
                    Resinfo.LocalPath = LocalMod.LocalPath;
                    Resinfo.Downloaded = true;
                }
                // Marks items created by the logged-in customer.
                if (item.Creator == Globals.LoginUserInfo.CustomerId)
                {
                    Resinfo.IsMyRes = true;
                }
                else
                {
                    Resinfo.IsMyRes = false;
                }
                element.Dispatcher.Invoke(new Action(() =>
                {
                    // Thumbnail files are named after the last URL segment, so an ImageUrl ending
                    // in "/thumbs/abc.jpg" maps to "abc.jpg" under appDataPathTemp. With no '/' at
                    // all, LastIndexOf gives -1, and the +1 makes the whole string the name. A
                    // cached file is shown at once; otherwise the type placeholder stays until
                    // FileImage downloads the file.
                    if (!string.IsNullOrWhiteSpace(Resinfo.ImageUrl))
                    {
                        //缩略图存放的路径
                        int thumb_begin = Resinfo.ImageUrl.LastIndexOf("/", StringComparison.Ordinal) + 1;
                        // GetLocalFileName also drops anything before a '\' or ':', so the name
                        // always lands directly inside the temp folder.
                        string localFilePath = Globals.appDataPathTemp + GetLocalFileName(Resinfo.ImageUrl.Substring(thumb_begin));
                        //图片文件是否已经存在
                        try
                        {
                            if (File.Exists(localFilePath))
                            {
                                Resinfo.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                            }
                            else
                            {
                                Resinfo.ImageBit = GetResCloudThumbnail(Resinfo.MyResourcesModel.ResType);
                            }
                        }
                        catch (Exception ex)
                        {
                            var logger = log4net.LogManager.GetLogger("Error");
                            logger.Error(ex.Message, ex);
                        }
                    }
                    else
                    {
                        Resinfo.ImageBit = GetResCloudThumbnail(Resinfo.MyResourcesModel.ResType);
                    }
                }));

                //添加
                element.Dispatcher.Invoke(new Action(() =>
                {
                    // Each item is added in its own dispatcher call, so the list fills gradually
                    // instead of all at once.
                    ResList.Add(Resinfo);
                }));
                //防止暂停
                Thread.Sleep(10);
            }
            // Reached only when the loop was not stopped. It still runs inside the lock, so a
            // newer search waits until the thumbnail pass finishes or sees isStop.
            FileImage(ResList);
        }


        /// <summary>
        /// 从缩略图获取图片
        /// </summary>
        /// <param name="fillImageRes"></param>
        private void FileImage(ObservableCollection<ResInfo> fillImageRes)
        {
            // Walks the items that were just added. Items with an ImageUrl get a resized copy
            // downloaded once into the temp folder. Image files (".png"/".jpg") without an
            // ImageUrl get a 150×100 thumbnail built by CommonMethod. Every other item keeps the
            // placeholder chosen in FillList.
            foreach (var Resinfo in fillImageRes)
            {
                if (isStop)
                {
                    //跳出循环
                    return;
                }
                if (!string.IsNullOrWhiteSpace(Resinfo.ImageUrl))
                {
                    //缩略图存放的路径
                    int thumb_begin = Resinfo.ImageUrl.LastIndexOf("/", StringComparison.Ordinal) + 1;
                    string localFilePath = Globals.appDataPathTemp + GetLocalFileName(Resinfo.ImageUrl.Substring(thumb_begin));
                    //图片文件是否已经存在
                    try
                    {
                        // Already cached means FillList loaded it, so the item is skipped, along
                        // with the 10 ms pause.
                        if (File.Exists(localFilePath))
                        {
                            continue;
                        }
                        // A blocking download of the URL with a size suffix appended. A failed
                        // download is logged and leaves the placeholder in place.
                        WebClient webClient = new WebClient();
                        webClient.DownloadFile(Resinfo.ImageUrl + "@s_2,w_150,h_100", localFilePath);
                        element.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                // The bitmap is created and assigned on the UI thread, and a bad
                                // image file is only logged.
                                Resinfo.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                            }
                            catch (Exception ex)
                            {
                                var logger = log4net.LogManager.GetLogger("Error");
                                logger.Error(ex.Message, ex);
                            }
                        }));
                        webClient = null;
                    }
                    catch (WebException ex)
                    {
                        var logger = log4net.LogManager.GetLogger("Error");
                        logger.Error(ex.Message, ex);
                    }
                    catch (Exception ex)
                    {
                        var logger = log4net.LogManager.GetLogger("Error");
                        logger.Error(ex.Message, ex);
                    }
                    Thread.Sleep(10);
                }
                //否则，新图片，未缩略图获取，需要自己生成
                else
                {
                    if (Resinfo.Extend == ".png" || Resinfo.Extend == ".jpg")
                    {
                        // The item is passed as state and returned in the callback. The image is
                        // shown only when the callback reports a thumbnail path that exists.
                        CommonMethod.GetImageResThumbnail(Resinfo.URL, Resinfo, (thumb, res) =>
                        {
                            if (!string.IsNullOrEmpty(thumb) && File.Exists(thumb))
                            {
                                var obj = res as ResInfo;
                                if (obj != null)
                                {
                                    obj.ImageBit = ImageBrushCommand.getBitmapImage(thumb);
                                }
                            }
                        }, 150, 100);
                    }



                }
            }
        }

        /// <summary>
        /// 获取各种资源类型的缩略图
        /// </summary>
        /// <param name="resType">word、excel、ppt、pdf、video、unity3d、flash、img、other</param>
        /// <returns>BitmapImage</returns>
        private BitmapImage GetResCloudThumbnail(string resType)
        {
            // Maps a type string to a packaged placeholder image. The keys match the Extend values
            // of the format radios; "other", null and any unknown string fall to the default
            // image.
            BitmapImage resThumb = null;
            switch (resType)
            {
                case "word":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_word.png"));
                    break;
                case "excel":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_excel.png"));
                    break;
                case "ppt":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_ppt.png"));
                    break;
                case "pdf":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_pdf.png"));
                    break;
                case "video":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_video.png"));
                    break;
                case "unity3d":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_3d.png"));
                    break;
                case "flash":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_flash.png"));
                    break;
                case "img":
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_image.png"));
                    break;
                default:
                    resThumb = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_other.png"));
                    break;
            }
            return resThumb;
        }
        #endregion

        #region 刷新数据
        /// <summary>
        /// 刷新
        /// </summary>
        protected override void Refresh()
        {
            // Reloads the current page with the current filters, keyword and page index.
            base.Refresh();
            SearchRes();
        }
        #endregion

        #region 添加到下载列表
        /// <summary>
        /// 取文件名部分（去掉目录和盘符）
        /// </summary>
        private static string GetLocalFileName(string name)
        {
            // Keeps only the text after the last '\', '/' or ':'. For example, "C:abc.pdf" gives
            // "abc.pdf", "a/b/c.doc" gives "c.doc", a name without separators is returned
            // unchanged, and a name ending in a separator gives an empty string.
            int index = name.LastIndexOfAny(new[] { '\\', '/', ':' });
            return index >= 0 ? name.Substring(index + 1) : name;
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="LocalPath"></param>
        /// <param name="Name"></param>
        private void DownloadModel(int Id, string LocalPath, string Name, string ResType, string URL)
        {
            // The "added" toast is shown before the item is queued. BeginInvoke queues
            // DownloadPool.Add on the UI thread without waiting, so exceptions raised later by Add
            // are not caught by this try.
            try
            {
                Globals.ShowToolTip(string.Format("资源：{0}，已添加到下载列表。", Name));
                TransMissionInfo Info = new TransMissionInfo();
                Info.Id = Id;//资源id
                Info.LocalPath = LocalPath;//本地路径
                Info.Name = Name;//名称
                Info.IsPublic = false;//是否公开
                Info.ResType = ResType;//扩展名
                Info.Url = URL;//下载url
                Info.OperationSystem = Globals.OperationSystem;
                Info.SystemVersion = Globals.SoftVersion;
                Info.ModuleName = "共享资源库";
                Info.ObjectName = Name;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DownloadPool.Add(new DownloadModel<object>(Info));
                }));
            }
            catch (Exception ex)
            {
                var logger = log4net.LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
        }

        #endregion


        #region VEC标签
        /// <summary>
        /// Rebuilds the filter groups for a top-level major and clears earlier tag choices. One
        /// shared action serves every radio button: the format group sets ResType, and any other
        /// group replaces its entry in searchTagIds. Every click then restarts the search at page
        /// 0. The format group is added at once; tag groups arrive later through the asynchronous
        /// service call.
        /// </summary>
        private void BindVECTag(int majorId)
        {
            searchTagIds.Clear();
            ObservableCollection<VECTagBindViewModel> vecTagBindModels = new ObservableCollection<VECTagBindViewModel>();

            Action<ResourceBagRadioButtonsModel> action = null;
            action = (m) =>
            {
                // Remove before Add keeps Add from throwing on a repeated key. For example,
                // choosing tag 12 in group_3 removes then adds (group_3, 12), and choosing that
                // group's "全部" (TagId 0) only removes it.
                if (m.GroupName != "group_0")
                {
                    searchTagIds.Remove(m.GroupName);
                    if (m.TagId != 0)
                    {
                        searchTagIds.Add(m.GroupName, m.TagId);
                    }
                }
                else
                {
                    // The format "全部" radio has Extend "", so ResType becomes an empty string here
                    // rather than null.
                    ResType = m.MyTypeEnum.Extend;
                }

                PageIndex = 0;
                IsSearch = false;
                SearchRes();
            };
            VECTagBindViewModel defaultModel = CreateDefaultVECTag(action);
            vecTagBindModels.Add(defaultModel);

            // Runs when the tag types arrive. Types and their tags are sorted by Id, and
            // item.VECTags is replaced with the sorted list. Each group starts with a checked "全部"
            // radio (TagId 0).
            Action<IList<VECTagTypeModel>> LoadComplete = (m) =>
            {
                IList<VECTagTypeModel> VECTagTypeModels = m;
                VECTagTypeModels = VECTagTypeModels.OrderBy(x => x.Id).ToList();
                foreach (var item in VECTagTypeModels)
                {
                    VECTagBindViewModel vECTagBindViewModel = new VECTagBindViewModel()
                    {
                        VECTagTypeName = item.Name + "：",
                        Id = item.Id
                    };
                    vECTagBindViewModel.VECTagModels = new ObservableCollection<ResourceBagRadioButtonsModel>();
                    ResourceBagRadioButtonsModel radioButtonsModel = new ResourceBagRadioButtonsModel(action);
                    radioButtonsModel.GroupName = string.Format("group_{0}", item.Id);
                    radioButtonsModel.TagId = 0;
                    radioButtonsModel.myName = "全部";
                    radioButtonsModel.IsChecked = true;
                    radioButtonsModel.MyTypeEnum = new RadioCls();
                    vECTagBindViewModel.VECTagModels.Add(radioButtonsModel);
                    item.VECTags = item.VECTags.OrderBy(x => x.Id).ToList();
                    foreach (var model in item.VECTags)
                    {
                        radioButtonsModel = new ResourceBagRadioButtonsModel(action)
                        {
                            TagId = model.Id,
                            myName = model.Name,
                            GroupName = string.Format("group_{0}", item.Id),
                            MyTypeEnum = new RadioCls()
                        };
                        vECTagBindViewModel.VECTagModels.Add(radioButtonsModel);
                    }
                    // A group is kept only when it has at least one real tag besides "全部".
                    if (vECTagBindViewModel.VECTagModels.Count > 1)
                    {
                        vecTagBindModels.Add(vECTagBindViewModel);
                    }
                }
                // Runs on the view model's dispatcher. The groups are published before
                // BindTagEdit, which reads _VECTagBindViewModels. "More" appears only with more
                // than two groups, which means the format group plus at least two tag types.
                element.Dispatcher.Invoke(new Action(() =>
                {
                    this.VECTagBindViewModels = vecTagBindModels;
                    if (vecTagBindModels.Count > 2)
                    {
                        MoreTagButtonVisibility = Visibility.Visible;
                    }
                    else
                    {
                        MoreTagButtonVisibility = Visibility.Collapsed;
                    }
                    //绑定tag编辑
                    BindTagEdit();
                }));

            };
            vecTagServices.GetFullDataVECTagsAsync(majorId, Globals.LoginUserInfo.EnterpriseId, LoadComplete);
        }

        /// <summary>
        /// 绑定标签编辑
        /// </summary>
        private void BindTagEdit()
        {
            // Builds the tag-editing popup model. For each tag group except the format group (Id
            // -1), it adds a type entry with one tag per real radio (TagId 0 skipped) and a
            // trailing add-tag entry with Id 0. A final type entry with Id 0, a hidden tag panel
            // and a visible add button lets the user create a new type. MajorId comes from
            // SelectMajorInfo at the time the tags arrive.
            TagTypeModels = new ObservableCollection<TagTypeManagerViewModel>();
            TagTypeManagerViewModel _tagTypeViewModel = null;
            foreach (var viewModel in _VECTagBindViewModels)
            {
                if (viewModel.Id == -1)
                {
                    continue;
                }
                _tagTypeViewModel = CreateTagType(viewModel.Id, viewModel.VECTagTypeName, SelectMajorInfo.Id);
                TagManagerViewModel tagViewModel = null;
                foreach (var item in viewModel.VECTagModels)
                {
                    if (item.TagId == 0)
                    {
                        continue;
                    }

                    tagViewModel = new TagManagerViewModel()
                    {
                        Id = item.TagId,
                        TagTypeId = viewModel.Id,
                        Name = item.myName,
                        AddButtonVisibility = Visibility.Collapsed,
                        TagButtonVisibility = Visibility.Visible,
                        MajorId = SelectMajorInfo.Id,
                        TagTypeViewModel = _tagTypeViewModel
                    };

                    _tagTypeViewModel.TagModels.Add(tagViewModel);
                }

                tagViewModel = new TagManagerViewModel()
                {
                    Id = 0,
                    TagTypeId = viewModel.Id,
                    MajorId = SelectMajorInfo.Id,
                    AddButtonVisibility = Visibility.Visible,
                    TagButtonVisibility = Visibility.Collapsed,
                    TagTypeViewModel = _tagTypeViewModel
                };
                _tagTypeViewModel.TagModels.Add(tagViewModel);

                TagTypeModels.Add(_tagTypeViewModel);
            }
            _tagTypeViewModel = new TagTypeManagerViewModel()
            {
                Id = 0,
                MajorId = SelectMajorInfo.Id,
                AddButtonVisibility = Visibility.Visible,
                TagPanelVisibility = Visibility.Collapsed,
                TagModels = new ObservableCollection<TagManagerViewModel>(),
            };
            TagTypeModels.Add(_tagTypeViewModel);
        }

        /// <summary>
        ///创建默认标签 
        /// </summary>
        /// <returns></returns>
        private VECTagBindViewModel CreateDefaultVECTag(Action<ResourceBagRadioButtonsModel> action)
        {
            // The format group uses Id -1 and GroupName group_0, which BindTagEdit skips and the
            // search action treats as a change to ResType. "全部" sends an empty type, and the other
            // Extend values are the same strings GetResCloudThumbnail switches on.
            VECTagBindViewModel model = new VECTagBindViewModel();
            model.Id = -1;
            model.VECTagTypeName = "格式：";
            model.VECTagModels = new ObservableCollection<ResourceBagRadioButtonsModel>();
            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "全部",
                TagId = 0,
                GroupName = "group_0",
                IsChecked = true,
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.Banner,
                    Extend = ""
                }
            });

            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "图片",
                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.PNG,
                    Extend = "img"
                }
            });
            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "视频",

                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.MP4,
                    Extend = "video"
                }
            });

            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "3D",

                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.Unity3d,
                    Extend = "unity3d"
                }
            });

            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "Word",
                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.Doc,
                    Extend = "word"
                }
            });
            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "Excel",

                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.XLS,
                    Extend = "excel"
                }
            });
            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "PPT",
                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.PPT,
                    Extend = "ppt"
                }
            });
            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "PDF",
                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.PDF,
                    Extend = "pdf"
                }
            });
            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "动画",

                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.FLASH,
                    Extend = "flash"
                }
            });
            model.VECTagModels.Add(new ResourceBagRadioButtonsModel(action)
            {
                myName = "其他",

                GroupName = "group_0",
                MyTypeEnum = new RadioCls()
                {
                    MyTypeEnum = FileTypeEnum.Other,
                    Extend = "other"
                }
            });

            return model;
        }
        #endregion

        #region 刷新列表刷新资源
        /// <summary>
        /// Only reruns the search with current filters; no local data is removed here.
        /// </summary>
        public void ReLoadAndRemoveLocalData()
        {
            SearchRes();
        }
        #endregion

        /// <summary>
        /// 取消所有订阅事件
        /// </summary>
        public void UnSubscribe()
        {
            // Detaches all three pool handlers; a disposed or replaced instance keeps receiving
            // pool events until this is called.
            UploadPool.UploadCompleted -= UploadPool_UploadCompleted;
            DownloadPool.ReMoveComPleted -= DownloadPool_ReMoveComPleted;
            DownloadPool.DownloadCompleted -= DownloadPool_DownloadCompleted;
        }

        /// <summary>
        /// 根据类型返回标签模型
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public TagTypeManagerViewModel CreateTagType(int id, string name, int majorId)
        {
            // A type entry for the edit popup with its tag panel shown and its add button hidden;
            // TagModels starts empty and is filled by the caller.
            TagTypeManagerViewModel _tagTypeViewModel = new TagTypeManagerViewModel()
            {
                Id = id,
                Name = name,
                AddButtonVisibility = Visibility.Collapsed,
                TagPanelVisibility = Visibility.Visible,
                MajorId = majorId,
                TagModels = new ObservableCollection<TagManagerViewModel>()
            };

            return _tagTypeViewModel;
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        public void SetAllUnChecked()
        {
            // Turns off edit mode on every type and tag. It unchecks only entries with a blank
            // Name, which are the add-tag placeholders BindTagEdit creates, so real tags keep
            // their checked state.
            foreach (var tag in TagTypeModels)
            {
                tag.IsEdit = false;
                foreach (var item in tag.TagModels)
                {
                    if (string.IsNullOrWhiteSpace(item.Name))
                    {
                        item.IsChecked = false;
                    }
                    item.IsEdit = false;
                }
            }
        }

        /// <summary>
        /// 根据选中的节点查找该节点的顶级节点id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetBaseVECMajor(int id)
        {
            // Gives the same result as GetBaseMajorId: the top-level node Id whose subtree
            // contains id, or 0 when no node matches.
            int majorId = 0;
            foreach (MajorInfo majorModel in MajorModels)
            {
                if (majorModel.Id == id)
                {
                    majorId = id;
                    break;
                }
                bool result = Find(id, majorModel.MajorInfoList);
                if (result)
                {
                    majorId = majorModel.Id;
                    break;
                }
            }
            return majorId;
        }

    
        /// <summary>
        /// Builds the same selection logic as the action inside BindVECTag, so radios created after
        /// the groups were built update searchTagIds and ResType and restart the search in the same
        /// way.
        /// </summary>
        private Action<ResourceBagRadioButtonsModel> CreateTagSearchAction()
        {
            Action<ResourceBagRadioButtonsModel> action = (m) =>
            {
                if (m.GroupName != "group_0")
                {
                    searchTagIds.Remove(m.GroupName);
                    if (m.TagId != 0)
                    {
                        searchTagIds.Add(m.GroupName, m.TagId);
                    }
                }
                else
                {
                    ResType = m.MyTypeEnum.Extend;
                }
                PageIndex = 0;
                IsSearch = false;
                SearchRes();
            };
            return action;
        }

        /// <summary>
        /// One unchecked tag radio placed in the group of the given tag type, with the standard
        /// search action.
        /// </summary>
        public ResourceBagRadioButtonsModel CreateTagBindViewModel(int tagId, string tagName, int tagTypeId)
        {
            Action<ResourceBagRadioButtonsModel> action = CreateTagSearchAction();
            ResourceBagRadioButtonsModel model = new ResourceBagRadioButtonsModel(action)
            {
                TagId = tagId,
                myName = tagName,
                GroupName = string.Format("group_{0}", tagTypeId),
                MyTypeEnum = new RadioCls()
            };
            return model;
        }

        /// <summary>
        /// 创建VEC标签添加
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ResourceBagRadioButtonsModel CreateAllVECTag(int typeId)
        {
            // The checked "全部" radio that heads a tag group; choosing it removes that group from
            // searchTagIds.
            Action<ResourceBagRadioButtonsModel> action = CreateTagSearchAction(); ;
            ResourceBagRadioButtonsModel model = new ResourceBagRadioButtonsModel(action);
            model.GroupName = string.Format("group_{0}", typeId);
            model.TagId = 0;
            model.myName = "全部";
            model.IsChecked = true;
            model.MyTypeEnum = new RadioCls();
            return model;
        }
    }
}
