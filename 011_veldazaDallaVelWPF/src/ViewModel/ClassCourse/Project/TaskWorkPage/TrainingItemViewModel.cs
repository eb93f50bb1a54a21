/*
 * Singleton view model that scores a training task for one selected group. Choosing a group
 * reloads that group's saved results from the server and resets and refills each scoring item, and
 * brings in each saved image from a local copy or the shared download pool. Images the user adds
 * go to the shared upload pool and get their server Url when the upload completes. Submitting
 * sends one result per scoring item for each group member. The pending-image set ties each
 * download back to the refresh that asked for it, so a completion from an earlier refresh is
 * dropped.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.Model.WebModel2.MyCourse.Training;
using veldaza.DallaVel.WPF.Control;
using veldaza.Communication;
using veldaza.Transmission;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Timers;
using System.Windows.Media.Effects;
using System.Threading.Tasks;
using Calnorex.BaiDuBCE;
using ssk.Model;
using System.Runtime.Serialization.Json;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// 任务作业评分项
    /// </summary>
    [Serializable]
    public class TrainingItemViewModel : abstractBaseInfo
    {
        /// <summary>
        /// Set once per instance to a fresh GUID; the single instance keeps the same key for the
        /// whole run.
        /// </summary>
        private string _key;
        public override string Key => _key;

        /// <summary>
        /// Used only for its Dispatcher, so collection changes made from pool and server callbacks
        /// run on the thread that created the singleton.
        /// </summary>
        public FrameworkElement Element = new FrameworkElement();

        /// <summary>
        /// A value of 2 makes RefreshResult load history results instead of current ones.
        /// </summary>
        public int TaskStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Starts visible; change notification is raised on every set, even when the value is the
        /// same.
        /// </summary>
        Visibility _isLodingVisibility = Visibility.Visible;

        public Visibility IsLodingVisibility
        {
            get { return _isLodingVisibility; }
            set { _isLodingVisibility = value; NotifyPropertyChanged("IsLodingVisibility"); }
        }

        /// <summary>
        /// Created on first read; assigning a new list raises no change notification.
        /// </summary>
        ObservableCollection<CubeTrainingAgentModel> _agentList = null;

        /// <summary>
        /// 小组列表
        /// </summary>
        public ObservableCollection<CubeTrainingAgentModel> AgentList
        {
            get 
            {
                if (_agentList == null)
                {
                    _agentList = new ObservableCollection<CubeTrainingAgentModel>();
                }
                
                return _agentList; 
            }
            set { _agentList = value; }
        }

        /// <summary>
        /// 打分列表
        /// </summary>
        public ObservableCollection<CubeTrainingItemModel> TrainingList { set; get; } = new ObservableCollection<CubeTrainingItemModel>();

        /// <summary>
        /// Training item id and Url of each image requested for the selected group.
        /// </summary>
        HashSet<string> _pendingImages = new HashSet<string>();

        /// <summary>
        /// Backing field for the selected group; written only through SelectedGroupItem so that
        /// every change triggers a refresh.
        /// </summary>
        CubeTrainingAgentModel _cubeTrainingAgentModel;

        /// <summary>
        /// 选择小组
        /// </summary>
        public CubeTrainingAgentModel SelectedGroupItem
        {
            get { return _cubeTrainingAgentModel; }
            // Each assignment, even of the same group, starts a new server read; null only stores
            // the value and loads nothing.
            set { _cubeTrainingAgentModel = value; RefreshResult(); }
        }

        bool _IsEnabled = true;

        /// <summary>
        /// 打分或关闭按钮是否可用
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; NotifyPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// 总得分
        /// </summary>
        public float TotalScore
        {
            get
            {
                // Summed again on each read; the collection and item handlers raise TotalScore so
                // bindings pick up the new sum.
                return TrainingList.Sum(m => m.UserScore);
            }
        }

        string _title;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("Title"); }
        }

        #region 单例

        static TrainingItemViewModel _controlTrainingViewModel;

        /// <summary>
        /// Created lazily on first access without locking, so the first caller's thread owns
        /// Element's dispatcher.
        /// </summary>
        public static TrainingItemViewModel Instance => _controlTrainingViewModel ?? (_controlTrainingViewModel = new TrainingItemViewModel());

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        TrainingItemViewModel()
        {
            _key = Guid.NewGuid().ToString();

            // Hooks items added later so that each one gets the commands and score tracking.
            TrainingList.CollectionChanged += TrainingList_CollectionChanged;
            // The pool events are subscribed once here, because the private constructor runs only
            // for the single instance.
            UploadPool.UploadCompleted += UploadPool_UploadCompleted;

            DownloadPool.DownloadCompleted += DownloadPool_DownloadCompleted;
        }

        /// <summary>
        /// 下载完成
        /// </summary>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            // Completions arrive for every download in the shared pool, not only for this view
            // model's downloads.
            DownloadModel<object> info = (sender as DownloadModel<object>);

            Element.Dispatcher.Invoke(new Action(() => 
            { 
                try
                {
                    // The download's Id holds the training item id that DownloadImage put there.
                    CubeTrainingItemModel model = TrainingList.FirstOrDefault(m => m.Id == info.Id);

                    lock (_pendingImages)
                    {
                        // A key is absent if a later refresh cleared the set or the image was
                        // already added; the result is then dropped. Example: id 12 and url u1
                        // look for "12|u1".
                        if (!_pendingImages.Remove(info.Id + "|" + info.Url))
                            model = null;
                    }

                    if (model != null)
                    { 
                        // Key is the downloaded resource's name as the pool reports it, and Local
                        // is where the file was saved.
                        model.ImageKeyList2.Add(new CubeTrainingItemModel.ImageInfo() { Key = info.Name, Local = info.LocalPath, Url = info.Url });
                    }
                }
                catch (Exception ex_1)
                {
                    ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                    logger.Error(ex_1.Message, ex_1);         //记录错误日志
                }
            }));
        }


        /// <summary>
        /// 上传完成
        /// </summary>
        private void UploadPool_UploadCompleted(object sender, EventArgs e)
        {
            try
            {
                // Any upload in the pool raises this, so only images whose Key equals the upload's
                // hash are updated.
                UploadModel<object> info = (sender as UploadModel<object>);

                foreach (var item in TrainingList)
                {
                    // Images added through CommandAddImage use the file's MD5 as Key, which is how
                    // an upload finds its entry; setting Url marks the image as ready for submit.
                    var img = item.ImageKeyList2.FirstOrDefault(m => m.Key == info.HashCode);
                    if (img != null)
                        img.Url = info.Url;
                }
            }
            catch (Exception ex_1)
            {
                ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                logger.Error(ex_1.Message, ex_1);         //记录错误日志
            }
        }

        /// <summary>
        /// 修改时
        /// </summary>
        private void TrainingList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Only added items are wired; the shared command instances let the item templates
                // bind scoring and image actions to this view model.
                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                    {
                        CubeTrainingItemModel model = item as CubeTrainingItemModel;
                        model.CommandScore = CommandScore;
                        model.CommandAddImage = CommandAddImage;
                        model.CommandRemoveItemImage = CommandRemoveItemImage;

                        if (model != null)
                            model.PropertyChanged += Item_PropertyChanged;
                    }
            }
            catch (Exception ex_1)
            {
                ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                logger.Error(ex_1.Message, ex_1);         //记录错误日志
            }

            // Raised on every collection change, removals and resets included, because any of them
            // can change the sum.
            NotifyPropertyChanged("TotalScore");
        }

        /// <summary>
        /// 添加对应项 监听改变
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on an item, not only its score, makes bindings read TotalScore
            // again.
            NotifyPropertyChanged("TotalScore");
        }

        #region 命令


        RelayCommand _commandScore = null;

        public ICommand CommandScore
        {
            get
            {
                if (_commandScore == null)
                {
                    _commandScore = new RelayCommand(new Action<object>((param) =>
                    {
                        try
                        {

                        }
                        catch (Exception ex_1)
                        {
                            ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                            logger.Error(ex_1.Message, ex_1);         //记录错误日志
                        }
                    }));
                }
                return _commandScore;
            }
        }


        RelayCommand _commandAddImage = null;

        public ICommand CommandAddImage
        {
            get
            {
                if (_commandAddImage == null)
                {
                    _commandAddImage = new RelayCommand(new Action<object>((param) =>
                    {
                        try
                        {
                            // The bound parameter must be the scoring item that receives the
                            // image; any other value does nothing.
                            CubeTrainingItemModel model = param as CubeTrainingItemModel;
                            if (model == null) return;

                            OpenFileDialog openFileDialog = new OpenFileDialog() { Filter = "图片(*.jpg;*.png)|*.jpg;*.png" };
                            if (openFileDialog.ShowDialog() == true)
                            {
                                // The MD5 of the file contents is the image key, so the same
                                // picture picked from two paths counts as one.
                                string HashCode = HashUtils.GetMD5HashFromFile(openFileDialog.FileName);
                                // A file already attached to this item shows a tooltip and is not
                                // uploaded again.
                                if (model.ImageKeyList2.Where(m => m.Key == HashCode).Count() > 0)
                                {
                                    Globals.ShowToolTip($"该图片已经存在。");
                                    return;
                                }
                                // An empty Url marks the image as still uploading; submit refuses
                                // while any image is in this state.
                                model.ImageKeyList2.Add(new CubeTrainingItemModel.ImageInfo() { Key = HashCode, Local = openFileDialog.FileName, Url = "" });


                                // The display name is the text after the last backslash, e.g.
                                // "photo.jpg"; the public flag comes from the current resource
                                // owner.
                                TransMissionInfo Info = new TransMissionInfo(0, openFileDialog.FileName.Substring(openFileDialog.FileName.LastIndexOf("\\") + 1), openFileDialog.FileName, "", GetResType(openFileDialog.FileName), GetIsPublic(Globals.ResOwner));
                                // The upload runs in the shared pool, and
                                // UploadPool_UploadCompleted fills in the Url when it ends.
                                veldaza.Transmission.UploadPool.Add(new UploadModel<object>(Info));
                            }
                        }
                        catch (Exception ex_1)
                        {
                            ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                            logger.Error(ex_1.Message, ex_1);         //记录错误日志
                        }
                    }));
                }
                return _commandAddImage;
            }
        }


        RelayCommand _commandRemoveItemImage = null;

        public ICommand CommandRemoveItemImage
        {
            get
            {
                if (_commandRemoveItemImage == null)
                {
                    _commandRemoveItemImage = new RelayCommand(new Action<object>((param) =>
                    {
                        try
                        {
                            // The clicked Image carries the ImageInfo as DataContext and its
                            // owning item as Tag; a different parameter throws, and the exception
                            // is logged.
                            System.Windows.Controls.Image img = param as System.Windows.Controls.Image;

                            CubeTrainingItemModel.ImageInfo info = (CubeTrainingItemModel.ImageInfo)img.DataContext;
                            CubeTrainingItemModel model = img.Tag as CubeTrainingItemModel;

                            // Removing an image whose upload is still running leaves the upload
                            // going; its completion then finds no key and changes nothing.
                            model.ImageKeyList2.Remove(info);
                        }
                        catch (Exception ex_1)
                        {
                            ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                            logger.Error(ex_1.Message, ex_1);         //记录错误日志
                        }
                    }));
                }
                return _commandRemoveItemImage;
            }
        }

        RelayCommand _commandTrainingSubmit = null;

        public ICommand CommandTrainingSubmit
        {
            get
            {
                if (_commandTrainingSubmit == null)
                {
                    _commandTrainingSubmit = new RelayCommand(new Action<object>((param) =>
                    {
                        try
                        {
                            // Ignores the click when Globals reports a repeated click.
                            if (Globals.RepeatClick())
                            {
                                return;
                            }

                            if (SelectedGroupItem == null)
                            {
                                MessageBox.Show("请先选择对应的小组。"); return;
                            }

                            // Blocks submit until every attached image has a server Url, since
                            // only Urls are sent.
                            if (TrainingList.Any(m => m.ImageKeyList2.Any(i => string.IsNullOrEmpty(i.Url))))
                            {
                                MessageBox.Show("图片正在上传，请稍后再提交。"); return;
                            }

                            var list = new List<CubeTrainingResultModel>();

                            CubeTrainingResultModel temp = null;

                            // Builds the product of items and members: 3 items and 4 users give 12
                            // results, each item's score and remark copied to every member.
                            foreach (var item in TrainingList)
                            {
                                foreach (var user in SelectedGroupItem.Users)
                                {
                                    // SelectScore.Key is sent as SelectScoreItem, the same value
                                    // RefreshResult later passes back to SetScore.
                                    list.Add(temp = new CubeTrainingResultModel() { CubeCourseId = PageMyCourseViewModel.Instance.SelectedCourseInfo.Id, CubeTrainingId = SelectedGroupItem.CubeTrainingId, GroupId = SelectedGroupItem.GroupId, UserId = user.Id, TrainingItem = new CubeTrainingItemModel() { Id = item.Id }, Remark = item.Remark, Score = item.UserScore, SelectScoreItem = item.SelectScore.Key });

                                    // Urls are joined with a trailing comma, e.g. "u1,u2,";
                                    // RefreshResult splits with RemoveEmptyEntries, so the empty
                                    // tail is dropped.
                                    item.ImageKeyList2.ToList().ForEach(m => { temp.Images += m.Url + ","; });


                                }
                            }

                            // The insert runs asynchronously; the callback ends the delegate call
                            // to read the server's reply.
                            TerminalPool.AsyncRead<IEnumerable<CubeTrainingItemModel>>(TerminalPool.CommandList["InsertTrainingResult"].SetValue(value: list), iar =>
                            {
                                try
                                {
                                    // 得到返回的结果
                                    AsyncResult result = (AsyncResult)iar;

                                    // 指定通过何种方式来得到返回值
                                    var del = (TerminalPool.OnRead<IEnumerable<CubeTrainingItemModel>>)result.AsyncDelegate;

                                    // 获取当前异步调用后的返回值
                                    var rel = del.EndInvoke(iar);

                                    // A null reply counts as failure; any non-null reply, even an
                                    // empty one, counts as success.
                                    MessageBox.Show(rel != null ? "提交成功。" : "提交失败。");
                                }
                                catch (Exception ex_1)
                                {
                                    ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                                    logger.Error(ex_1.Message, ex_1);         //记录错误日志
                                }
                            });
                        }
                        catch (Exception ex_1)
                        {
                            ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                            logger.Error(ex_1.Message, ex_1);         //记录错误日志
                        }
                    }));
                }
                return _commandTrainingSubmit;
            }
        }
        #endregion

        /// <summary>
        /// 刷新结果
        /// </summary>
        private void RefreshResult()
        {
            // With no group chosen there is nothing to load and the current scores stay as they
            // are.
            if (SelectedGroupItem == null)
                return;

            string command = "GetTrainingResult";
            // Status 2 reads from the history command; every other status uses the current-results
            // command. Both take course id, training id and group id in that order.
            if (TaskStatus == 2)
            {
                command = "GetHistoryTrainingResult";
            }

            TerminalPool.AsyncRead<IEnumerable<CubeTrainingResultModel>>(TerminalPool.CommandList[command].SetValue(value: new string[] { PageMyCourseViewModel.Instance.SelectedCourseInfo.Id.ToString(), SelectedGroupItem.CubeTrainingId.ToString(), SelectedGroupItem.GroupId.ToString() }), iar =>
            {
                try
                {
                    // 得到返回的结果
                    AsyncResult result = (AsyncResult)iar;

                    // 指定通过何种方式来得到返回值
                    var del = (TerminalPool.OnRead<IEnumerable<CubeTrainingResultModel>>)result.AsyncDelegate;

                    // 获取当前异步调用后的返回值
                    var rel = del.EndInvoke(iar);

                    // Clearing the set first makes downloads still running from an earlier group
                    // fail their key check and get dropped.
                    lock (_pendingImages)
                    {
                        _pendingImages.Clear();
                    }

                    // Each item is reset before results are applied, so items with no saved result
                    // show zero, an empty remark and no images.
                    foreach (var model in TrainingList)
                    {
                        model.SetScore(0);
                        model.Remark = "";
                        // ImageKeyList2 is changed on the UI thread because this callback runs off
                        // it.
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            model.ImageKeyList2.Clear();
                        }));
                    }

                    foreach (var item in rel)
                    {
                        // A result matches an item only when both the training id and the item id
                        // agree; unmatched results are skipped.
                        CubeTrainingItemModel model = TrainingList.FirstOrDefault(m => m.CubeTrainingId == item.CubeTrainingId && m.Id == item.CubeTrainingItemId);

                        if (model != null)
                        {
                            model.SetScore(item.SelectScoreItem);
                            model.Remark = item.Remark;

                            if (item.Images != null)
                            {
                                // Example: "u1,u2," yields u1 and u2, each becoming key "12|u1" or
                                // "12|u2" for item 12.
                                foreach (var txt in item.Images.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    bool added;
                                    lock (_pendingImages)
                                    {
                                        added = _pendingImages.Add(item.CubeTrainingItemId + "|" + txt);
                                    }
                                    // A Url repeated for the same item is fetched only once,
                                    // because the second add to the set returns false.
                                    if (added)
                                        DownloadImage(new DownImageInfo() { TrainingItemId = item.CubeTrainingItemId, Info = new CubeTrainingItemModel.ImageInfo() { Url = txt } });
                                }
                            }
                        }
                    }

                }
                catch (Exception ex_1)
                {
                    ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                    logger.Error(ex_1.Message, ex_1);         //记录错误日志
                }
            });
        }

        /// <summary>
        /// Pairs a training item id with the image to fetch, so that DownloadImage can route the
        /// result back to its item.
        /// </summary>
        public class DownImageInfo
        {
            public int TrainingItemId
            {
                get;
                set;
            }
            public CubeTrainingItemModel.ImageInfo Info
            {
                get;
                set;
            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="info"></param>
        private void DownloadImage(DownImageInfo info)
        {
            //新建任务
            Task task = new Task(() =>
            {
                try
                {
                    string FilePath = Globals.appDataPathTemp;  //生产本地文件地址

                    // The file name is the text after the last slash of the Url, and the local
                    // copy lives under that name in the temp folder.
                    string name = info.Info.Url.Substring(info.Info.Url.LastIndexOf("/") + 1);

                    TransMissionInfo Info = new TransMissionInfo();

                    Info.LocalPath = FilePath + name;
                    // A file already in the temp folder is used directly, with no download.
                    if (File.Exists(Info.LocalPath))
                    {
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            CubeTrainingItemModel model = TrainingList.FirstOrDefault(m => m.Id == info.TrainingItemId);

                            lock (_pendingImages)
                            {
                                // Uses the same pending-key check as
                                // DownloadPool_DownloadCompleted, so a cached image from an
                                // outdated refresh is also dropped.
                                if (!_pendingImages.Remove(info.TrainingItemId + "|" + info.Info.Url))
                                    model = null;
                            }

                            if (model != null)
                            {
                                // Key is the file name without its extension, e.g. "ab12.png"
                                // gives "ab12".
                                model.ImageKeyList2.Add(new CubeTrainingItemModel.ImageInfo() { Key = name.Substring(0, name.LastIndexOf(".")), Local = Info.LocalPath, Url = info.Info.Url });
                            }
                        }));

                        return;
                    }

                    // Name and ResType come from the file name and its extension, e.g. ".png".
                    Info.Name = name.Substring(0, name.LastIndexOf("."));
                    Info.ResType = Globals.FileTypeList.Find(mm => mm.Extend == name.Substring(name.LastIndexOf("."))).ResType;
                    Info.Url = info.Info.Url;

                    // The training item id goes into the transfer's Id, which
                    // DownloadPool_DownloadCompleted uses to find the item again.
                    Info.Id = info.TrainingItemId;

                    veldaza.Transmission.DownloadPool.Add(new DownloadModel<object>(Info));
                }
                catch (Exception ex_1)
                {
                    ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                    logger.Error(ex_1.Message, ex_1);         //记录错误日志
                }
            });
            //开始任务
            task.Start();
        }

        private string GetResType(string path)
        {
            try
            {
                // Matches the extension with its dot, e.g. "C:\pics\a.jpg" gives ".jpg"; a path
                // with no dot makes Substring throw, which is logged below.
                var fileType = Globals.FileTypeList.Find(model => model.Extend == path.Substring(path.LastIndexOf(".")));
                if (fileType == null)
                {
                    // A known path with an extension missing from the file type list is reported
                    // as "other".
                    return "other";
                }
                else
                {
                    return fileType.ResType;
                }
            }
            catch (Exception ex_1)
            {
                ILog logger = LogManager.GetLogger("Error");  //创建日志记录器
                logger.Error(ex_1.Message, ex_1);         //记录错误日志
            }

            // Reached only after an exception, so callers get an empty type.
            return "";
        }


        private bool GetIsPublic(string ResOwner)
        {
            // Public only for a non-null owner that is contained in Globals.ENCRYPTION_OWNER;
            // every other owner gets false.
            if (ResOwner != null && Globals.ENCRYPTION_OWNER.Contains(ResOwner))
                return true;
            else return false;
        }
    }
}
