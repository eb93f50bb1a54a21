/*
 * Backs the course-list page for both teachers and students. The constructor picks a list control
 * by role and starts a background load: under `lockObj` the list is cleared, courses are fetched
 * and added one by one, and cover images are downloaded. The shared `isStop` flag lets a newer
 * load make a running one leave its loops early. Commands open create, edit and join dialogs,
 * change a course's status through asynchronous `UpdateCourseStatus` requests, open web pages, or
 * queue every resource of a course for download. Changes to the list and its items made from
 * worker threads go through `Element`'s dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.View.More;
using veldaza.DallaVel.WPF.View.ClassCourse;
using veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse;
using veldaza.Communication;
using System.Net;
using System.Runtime.Remoting.Messaging;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using veldaza.Transmission;
using log4net;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    /// <summary>
    /// 我的课群列表
    /// </summary>
    public class PageMyCourseViewModel : BaseViewModel
    {
        #region 属性
        /// <summary>
        /// Backing field for `Instance`. It is public, so other code can replace it directly; once
        /// it is null, the next read of `Instance` constructs a new view model, and that
        /// constructor starts a fresh course load.
        /// </summary>
        public static PageMyCourseViewModel _instance = null;

        /// <summary>
        /// Holds the course last chosen for editing or opening. `OpenCommand` reads it for the
        /// report page and for "EditCourse".
        /// </summary>
        private MyCourseInfo _selectedCourseInfo= null;
        /// <summary>
        /// 当前选择的课群信息
        /// </summary>
        public MyCourseInfo SelectedCourseInfo
        {
            get { return _selectedCourseInfo; }
            set
            {
                _selectedCourseInfo = value;
                RaisePropertyChanged("SelectedCourseInfo");
            }
        }

        #region 单例化构造
        /// <summary>
        /// 单例化构造
        /// </summary>
        public static PageMyCourseViewModel Instance
        {
            // Creates the view model lazily on first read, so the first access also starts the
            // network load in the constructor.
            get
            {
                if (_instance == null)
                {
                    _instance = new PageMyCourseViewModel();
                }
                return _instance;
            }
            // Lets callers swap in another instance, or null to force a rebuild on the next read.
            set
            {
                _instance = value;
            }
        }
        #endregion
        /// <summary>
        /// 课群列表（老师）
        /// </summary>
        public ControlClassCourseList TeachCourseListControl { get; set; }

        /// <summary>
        /// 课群列表（学生）
        /// </summary>
        public ControlClassCourseStudentList StudentCourseListControl { get; set; }
        /// <summary>
        /// The content the page shows. It starts as the teacher or student list control and is
        /// replaced by a `CourseContentControl` when a real course is opened.
        /// </summary>
        private ContentControl _showControl = null;
        /// <summary>
        /// 当前Control
        /// </summary>
        public ContentControl ShowControl
        {
            get { return _showControl; }
            set
            {
                _showControl = value;
                RaisePropertyChanged("ShowControl");
            }
        }
        /// <summary>
        /// Bound course list. In this file it is cleared, added to and removed from only inside
        /// `Element.Dispatcher.Invoke` calls. For teachers, its last entry after a load is a
        /// placeholder with Id -1 that acts as a "create course" tile.
        /// </summary>
        private ObservableCollection<MyCourseInfo> _mycourselist = new ObservableCollection<MyCourseInfo>();

        /// <summary>
        /// 课群列表
        /// </summary>
        public ObservableCollection<MyCourseInfo> MyCourseList
        {
            get { return _mycourselist; }
            set
            {
                _mycourselist = value;
                RaisePropertyChanged("MyCourseList");
            }
        }
        /// <summary>
        /// A bare element kept only for its `Dispatcher`. A `FrameworkElement` binds to the
        /// dispatcher of the thread that creates it, so this is the dispatcher of whichever thread
        /// constructed the view model. Worker-thread code sends list and item updates through it.
        /// </summary>
        public FrameworkElement Element { get; set; } = new FrameworkElement();
        /// <summary>
        /// One shared default cover. Every item without a loaded local cover gets this same
        /// instance, and `FillImage` compares `ImageBit` against it to find items that still need a
        /// download.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage bitmapImage { get; set; } = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/MyCourseContent.png"));

        /// <summary>
        /// The most recent load task. `GetCourses` checks `IsCompleted` on it to decide whether an
        /// older load has to be told to stop.
        /// </summary>
        Task task;
        /// <summary>
        /// Serializes loads, so only one task at a time clears, fills and fetches covers for the
        /// list.
        /// </summary>
        object lockObj = new object();
        /// <summary>
        /// Stop flag polled by the add loop in `FillMyCourseList` and by `FillImage`. `GetCourses`
        /// sets it while an earlier load is still running.
        /// </summary>
        bool isStop = false;
        #endregion

        /// <summary>
        /// Construction has a side effect: `Initialization` starts a background load immediately.
        /// </summary>
        public PageMyCourseViewModel()
        {
            Initialization();
        }

        #region 成员
        /// <summary>
        /// Only one of the two list-control properties gets assigned, depending on
        /// `GlobalVariable.IsETeacher`; the other stays null. The load is started after
        /// `ShowControl` is set, so the chosen list is already in place while data arrives.
        /// </summary>
        public void Initialization()
        {
            if (GlobalVariable.IsETeacher)
            {
                TeachCourseListControl = new ControlClassCourseList();
                ShowControl = TeachCourseListControl;
            }
            else
            {
                StudentCourseListControl = new ControlClassCourseStudentList();
                ShowControl = StudentCourseListControl;
            }
            GetCourses();
        }

        /// <summary>
        /// 加载课群
        /// </summary>
        public void GetCourses()
        {
            // Example: a load is halfway through adding 30 courses when a refresh arrives. This
            // sets `isStop`. The old task breaks out of its add loop, and `FillImage` stops at its
            // first item. The old task then releases `lockObj`, and only then does the new task,
            // blocked on the lock until now, clear the list and start over.
            if (task != null && !task.IsCompleted)
            {
                isStop = true;
            }
            // The task is created and then started explicitly, so it runs on the thread pool and
            // `GetCourses` returns at once.
            task = new Task(() =>
            {
                lock (lockObj)
                {
                    // Each load clears isStop as it takes the lock, so a stop meant for the load
                    // before it does not reach it.
                    isStop = false;
                    // `Invoke` is synchronous, so the list is empty before `FillMyCourseList`
                    // starts adding to it on this thread.
                    Element.Dispatcher.Invoke(new Action(() =>
                    {
                        MyCourseList.Clear();
                    }));
                    // The fetch, every add and all cover downloads happen while `lockObj` is held,
                    // so a later `GetCourses` waits for all of it, or for `isStop` to cut it
                    // short.
                    FillMyCourseList();
                }
            });
            task.Start();
        }
        /// <summary>
        /// 获取课群列表信息
        /// </summary>
        private void FillMyCourseList()
        {
            // The role decides the server command name. A null result skips both adding and cover
            // fetching. For teachers the create placeholder is appended either way.
            try
            {
                string command = string.Empty;
                if (GlobalVariable.IsETeacher)
                {
                    command = "GetMyCourses";
                }
                else
                {
                    command = "GetStudenCourse";
                }
                // Hides the "no data" hint while loading. If the fetch returns null, the hint
                // stays hidden instead of being shown.
                IsNoDataVisibility = Visibility.Collapsed;
                var datas = GetDataList<IEnumerable<CubeCourseInfo>>(command);
                if (datas != null)
                {
                    if (datas.Any())
                    {
                        IsNoDataVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        IsNoDataVisibility = Visibility.Visible;
                    }
                    // `OrderBy` is a stable sort, so courses with a lower `IsEnd` come first and
                    // server order is kept within each group. Open courses (`IsEnd` 0, as set on
                    // reopen) are listed before ended ones (`IsEnd` 1, as set on end).
                    datas = datas.OrderBy(c => c.IsEnd);
                    foreach (var item in datas)
                    {
                        // Stops adding once a newer load has asked this one to stop. Items already
                        // added stay until the new load clears them.
                        if (isStop) break;
                        var model = InitModel(item);
                        // Each item is added in its own synchronous dispatcher call, and
                        // `Thread.Sleep` paces the adds by 20 ms each. For example, 50 courses
                        // take at least one second to appear.
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            MyCourseList.Add(model);
                        }));
                        Thread.Sleep(20);
                    }

                    // Covers are fetched only after every item has been added, so the list appears
                    // before any download. FillImage runs on this background thread over a copy
                    // of MyCourseList taken on the dispatcher.
                    ObservableCollection<MyCourseInfo> courses = null;
                    Element.Dispatcher.Invoke(new Action(() => courses = new ObservableCollection<MyCourseInfo>(MyCourseList)));
                    // The downloads in `FillImage` run while `lockObj` is still held. A refresh
                    // during a slow download has to wait for that one download to finish before
                    // `isStop` takes effect.
                    FillImage(courses);
                }
                // The placeholder is appended after covers are fetched, and even after a stopped
                // or null load, so it always ends up last. `MyCourseInfo_EventOpenCommand` treats
                // Id -1 as "create course", and `DataListValidate` does not count it as a course.
                if (GlobalVariable.IsETeacher)
                {
                    Element.Dispatcher.Invoke(new Action(() =>
                    {
                        MyCourseInfo info = new MyCourseInfo();
                        info.Id = -1;
                        info.EventOpenCommand += MyCourseInfo_EventOpenCommand;
                        MyCourseList.Add(info);
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the list keeps whatever items were added
                // before the failure.
                ILog errlogger = LogManager.GetLogger("Error");
                errlogger.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// 初始化课群信息
        /// </summary>
        private MyCourseInfo InitModel(CubeCourseInfo model)
        {
            // Each item gets the open handler and this view model's edit, end, delete, download
            // and reopen commands, so the item template can call back into this class.
            var mycourse = new MyCourseInfo(model);
            mycourse.EventOpenCommand += MyCourseInfo_EventOpenCommand;
            mycourse.EditorCourseCommand = this.EditorCourseCommand;
            mycourse.EndCourseCommand = this.EndCourseCommand;
            mycourse.DeleteCourseCommand = this.DeleteCourseCommand;
            mycourse.DownLoadCourseCommand = this.DownLoadCourseCommand;
            mycourse.OpenCourseCommand = OpenCourseCommand;
            if (!string.IsNullOrWhiteSpace(mycourse.CourseImg))
            {
                // The local cache name is the last path segment of the cover URL. For example, a
                // URL ending in "/img/a.png" gives `appDataPathTemp` + "a.png". With no '/' or
                // '\\' at all, `LastIndexOfAny` returns -1, +1 makes it 0, and the whole string is
                // used as the name.
                int sIndex = mycourse.CourseImg.LastIndexOfAny(new[] { '/', '\\' }) + 1;
                string localFilePath = Globals.appDataPathTemp + mycourse.CourseImg.Substring(sIndex);
                try
                {
                    // With no cached file, the item gets the shared default cover, which marks it
                    // for `FillImage` to download later. If loading an existing file throws, the
                    // error is logged and `ImageBit` keeps whatever the `MyCourseInfo` constructor
                    // left there.
                    if (!File.Exists(localFilePath))
                    {
                        mycourse.ImageBit = bitmapImage;
                    }
                    else
                    {
                        mycourse.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                    }
                }
                catch (Exception ex)
                {
                    ILog errlogger = LogManager.GetLogger("Error");
                    errlogger.Error(ex.Message, ex);
                }
            }
            else
            {
                // Courses with no cover URL keep the default cover for good, because `FillImage`
                // skips blank `CourseImg` values.
                mycourse.ImageBit = bitmapImage;
            }
            return mycourse;
        }
        /// <summary>
        /// 填充图片
        /// </summary>
        /// <param name="mycourseList"></param>
        private void FillImage(ObservableCollection<MyCourseInfo> mycourseList)
        {
            // Works through the snapshot one item at a time, blocking on each download. A failure
            // on one item is logged and the loop moves on to the next. Only `isStop` ends the loop
            // early.
            foreach (var mycourse in mycourseList)
            {
                if (isStop)
                {
                    break;
                }
                // Only items still showing null or the shared default cover are downloaded. Covers
                // already loaded from the cache in `InitModel` are left alone, so cached files are
                // not fetched again.
                if (!string.IsNullOrWhiteSpace(mycourse.CourseImg) && (mycourse.ImageBit == null || mycourse.ImageBit.Equals(bitmapImage)))
                {
                    int sIndex = mycourse.CourseImg.LastIndexOfAny(new[] { '/', '\\' }) + 1;
                    string localFilePath = Globals.appDataPathTemp + mycourse.CourseImg.Substring(sIndex);
                    try
                    {
                        var cc = new WebClient();
                        // A fixed suffix is appended to the cover URL before downloading. The
                        // result is written to the same cache path that `InitModel` checks,
                        // replacing any file already there.
                        cc.DownloadFile(mycourse.CourseImg + "@s_1,w_100,h_100", localFilePath);

                        if (File.Exists(localFilePath))
                        {
                            // The bitmap is built and assigned inside the dispatcher call, so it
                            // is created on the dispatcher thread that owns the bound UI, not on
                            // this worker thread. A load error there is logged without stopping
                            // the loop.
                            Element.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    mycourse.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                                }
                                catch (Exception ex)
                                {
                                    ILog errlogger = LogManager.GetLogger("Error");
                                    errlogger.Error(ex.Message, ex);
                                }
                            }));
                        }
                        cc = null;
                    }
                    catch (Exception ex)
                    {
                        ILog errlogger = LogManager.GetLogger("Error");
                        errlogger.Error(ex.Message, ex);
                    }
                }
            }
        }
        /// <summary>
        /// 列表数据校验
        /// </summary>
        private void DataListValidate()
        {
            // The hint is shown when there is no course other than the Id -1 placeholder. For
            // example, a teacher who dissolves their last course is left with only the
            // placeholder, so the hint becomes visible. This is called from request callbacks,
            // after the dispatcher update has finished.
            if (MyCourseList != null && MyCourseList.Any(m => m.Id != -1))
            {
                IsNoDataVisibility = Visibility.Collapsed;
            }
            else
            {
                IsNoDataVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 判断路径是否位于指定文件夹内
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            // Both paths are resolved with `GetFullPath`, which collapses ".." segments, and end
            // with exactly one backslash. That stops "C:\Down" from matching "C:\Download\x", and
            // a path like "D:\Dl\A\..\..\x" resolves to "D:\x\", which does not start with
            // "D:\Dl\". The comparison ignores case. `GetFullPath` throws on malformed paths, and
            // the caller catches that.
            string root = Path.GetFullPath(folder).TrimEnd('\\', '/') + "\\";
            string full = Path.GetFullPath(path).TrimEnd('\\', '/') + "\\";
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 刷新当前页面
        /// </summary>
        protected override void Refresh()
        {
            // The base refresh runs first, then a full reload. Any load still running is stopped
            // through `GetCourses`.
            base.Refresh();
            GetCourses();
        }

        /// <summary>
        /// 下载
        /// </summary>
        private void DownloadModel(CourseResModel model, string path)
        {
            try
            {
                // The ownership-derived public flag feeds both the cache lookup and the saved file
                // name. A resource already present locally is skipped silently.
                bool isPublic = CommonMethod.GetIsPublic(model.ResOwner);
                var localPath = CommonMethod.LocalFileIsExists(model.Hash, model.Type, isPublic, model.Id);
                if (localPath != null)
                {
                    return;
                }
                TransMissionInfo Info = new TransMissionInfo();

                Info.Id = model.Id;
                Info.IsPublic = isPublic;
                // The target file name comes from `CommonMethod.GetSaveFileName`, using the folder
                // built by `DownLoadCourseCommand` together with the resource's name, type and
                // public flag.
                Info.LocalPath = CommonMethod.GetSaveFileName(path, model.Name, model.Type, Info.IsPublic);
                Info.Name = model.Name;
                Info.ResType = CommonMethod.GetResType(model.Type);
                Info.Url = model.Url;
                Info.OperationSystem = Globals.OperationSystem;
                Info.SystemVersion = Globals.SoftVersion;
                Info.ModuleName = "我的课群";
                Info.ObjectName = model.Name;
                // The transfer is queued on the dispatcher thread, with the resource hash
                // attached. Exceptions before this point are logged, and that single resource is
                // skipped.
                Element.Dispatcher.Invoke(new Action(() =>
                {
                    DownloadPool.Add(new DownloadModel<object>(Info, model.Id) { HashCode = model.Hash });
                }));
            }
            catch (Exception ex)
            {
                ILog errlogger = LogManager.GetLogger("Error");
                errlogger.Error(ex.Message, ex);
            }
        }

        #endregion

        #region 命令

        #region 命令
        private RelayCommand _createCourseCommand = null;
        public ICommand CreateCourseCommand
        {
            get
            {
                if (_createCourseCommand == null)
                {
                    // Opens the create window as a modal dialog. The command blocks until the
                    // window is closed.
                    _createCourseCommand = new RelayCommand(param =>
                    {
                        CreateCourseWindow createCourseView = new CreateCourseWindow();

                        createCourseView.ShowDialog();
                    });
                }
                return _createCourseCommand;
            }
        }
        private RelayCommand _editorCourseCommand = null;
        public ICommand EditorCourseCommand
        {
            get
            {
                if (_editorCourseCommand == null)
                {
                    _editorCourseCommand = new RelayCommand(param =>
                    {
                        // A missing or wrong-typed parameter shows a warning instead of opening
                        // the editor.
                        MyCourseInfo classCoure = param as MyCourseInfo;
                        if (classCoure == null)
                        {
                            CustomerMssageBox.Warning("请选择要编辑的课程!");
                            return;
                        }
                        SelectedCourseInfo = classCoure;
                        // The window receives a new `MyCourseInfo` filled field by field, not the
                        // list item itself. Properties that hold objects, such as `GroupModels`,
                        // are copied as references.
                        MyCourseInfo tempclassCoure = new MyCourseInfo();
                        tempclassCoure.Id = classCoure.Id;
                        tempclassCoure.ClassName = classCoure.ClassName;
                        tempclassCoure.Title = classCoure.Title;
                        tempclassCoure.UniqueCode = classCoure.UniqueCode;
                        tempclassCoure.CourseExplain = classCoure.CourseExplain;
                        tempclassCoure.StudentCount = classCoure.StudentCount;
                        tempclassCoure.ImageBit = classCoure.ImageBit;
                        tempclassCoure.ClassTimeLength = classCoure.ClassTimeLength;
                        tempclassCoure.CreateUserName = classCoure.CreateUserName;
                        tempclassCoure.CubeWorkPageModels = classCoure.CubeWorkPageModels;
                        tempclassCoure.EndDate = classCoure.EndDate;
                        tempclassCoure.GroupModels = classCoure.GroupModels;
                        tempclassCoure.Remark = classCoure.Remark;
                        tempclassCoure.StartDate = classCoure.StartDate;
                        tempclassCoure.CourseImg = classCoure.CourseImg;
                        tempclassCoure.SelectUserId = classCoure.SelectUserId;
                        tempclassCoure.IsEnd = classCoure.IsEnd;
                        tempclassCoure.Status = classCoure.Status;
                        tempclassCoure.IsJoin = classCoure.IsJoin;
                        EditorCourseWindow createCourseView = new EditorCourseWindow(tempclassCoure);
                        createCourseView.ShowDialog();

                    });
                }
                return _editorCourseCommand;
            }
        }
        private RelayCommand _endCourseCommand = null;
        public ICommand EndCourseCommand
        {
            get
            {
                if (_endCourseCommand == null)
                {
                    // Ends a course with status 0. Deleting uses -1 and reopening uses 1. The
                    // result callback runs when `AsyncRead` completes it, not on the dispatcher,
                    // which is why the item changes inside it are sent through
                    // `Element.Dispatcher`.
                    _endCourseCommand = new RelayCommand(param =>
                    {
                        MyCourseInfo classCoure = param as MyCourseInfo;
                        if (classCoure == null) return;
                        if (!CustomerMssageBox.Question("是否确定关闭该课群?"))
                        {
                            return;
                        }
                        IsWaitVisibility = Visibility.Visible;
                        var command = TerminalPool.CommandList["UpdateCourseStatus"];
                        UpdateCourseStatusInputModel model = new UpdateCourseStatusInputModel
                        {
                            id = classCoure.Id,
                            Status = 0
                        };
                        command.SetValue(null, model);
                        // Logs the operation against the module name, with the course title
                        // prefixed to describe the action.
                        command.SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", "结束_" + classCoure.Title);
                        TerminalPool.AsyncRead<int>(command, iar =>
                        {
                            try
                            {
                                // The callback gets an `IAsyncResult`. Casting it to `AsyncResult`
                                // recovers the `OnRead` delegate, and `EndInvoke` returns its int
                                // or rethrows any error from the read, which the catch below logs.
                                var result = (AsyncResult)iar;
                                var del = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                                var status = del.EndInvoke(iar);
                                IsWaitVisibility = Visibility.Collapsed;
                                // A non-zero reply counts as success. A zero reply only hides the
                                // wait indicator, leaving the course unchanged and showing no
                                // message.
                                if (status != 0)
                                {
                                    Element.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // Marks the course ended in place; the list is not
                                        // re-sorted until the next load. `IsSelected` goes false
                                        // and then true, so the item ends selected after passing
                                        // through an unselected value.
                                        classCoure.IsEnd = 1;
                                        classCoure.IsSelected = false;
                                        classCoure.IsSelected = true;
                                        Globals.ShowToolTip("已关闭该课群");
                                    }));
                                }
                            }
                            catch (Exception ex)
                            {
                                IsWaitVisibility = Visibility.Collapsed;
                                ILog errlogger = LogManager.GetLogger("Error");
                                errlogger.Error(ex.Message, ex);
                            }
                        });
                    });
                }
                return _endCourseCommand;
            }
        }
        private RelayCommand _deleteCourseCommand = null;
        public ICommand DeleteCourseCommand
        {
            get
            {
                if (_deleteCourseCommand == null)
                {
                    // Dissolves a course by sending status -1 through the same request pattern as
                    // ending.
                    _deleteCourseCommand = new RelayCommand(param =>
                    {
                        MyCourseInfo classCoure = param as MyCourseInfo;
                        if (classCoure == null) return;
                        if (!CustomerMssageBox.Question("是否确定解散该课群?"))
                        {
                            return;
                        }

                        IsWaitVisibility = Visibility.Visible;
                        var command = TerminalPool.CommandList["UpdateCourseStatus"];
                        UpdateCourseStatusInputModel model = new UpdateCourseStatusInputModel
                        {
                            id = classCoure.Id,
                            Status = -1
                        };
                        command.SetValue(null, model);
                        command.SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", "删除_" + classCoure.Title);
                        TerminalPool.AsyncRead<int>(command, iar =>
                        {
                            try
                            {
                                var result = (AsyncResult)iar;
                                var del = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                                int status = del.EndInvoke(iar);
                                IsWaitVisibility = Visibility.Collapsed;
                                if (status != 0)
                                {
                                    //获取当前已使用的存储空间
                                    MainWindowNewViewModel.Instance.RefreshUserCurrentStorageSize();
                                    Element.Dispatcher.Invoke(new Action(() =>
                                    {
                                        Globals.ShowToolTip("已解散该课群");
                                        // The `Contains` check skips the removal if a reload has
                                        // already replaced the list contents since the request was
                                        // sent.
                                        if (MyCourseList.Contains(classCoure))
                                        {
                                            MyCourseList.Remove(classCoure);
                                        }
                                    }));
                                    // Runs after the dispatcher removal has finished, so the check
                                    // sees the list without the dissolved course.
                                    DataListValidate();
                                }
                            }
                            catch (Exception ex)
                            {
                                IsWaitVisibility = Visibility.Collapsed;
                                ILog errlogger = LogManager.GetLogger("Error");
                                errlogger.Error(ex.Message, ex);
                            }
                        });
                    });
                }
                return _deleteCourseCommand;
            }
        }

        private RelayCommand _openCourseCommand = null;
        public ICommand OpenCourseCommand
        {
            get
            {
                if (_openCourseCommand == null)
                {
                    // Reopens a course with status 1. On success it clears `IsEnd` without moving
                    // the item, so it stays where it was until the next load sorts it.
                    _openCourseCommand = new RelayCommand(param =>
                    {
                        MyCourseInfo classCoure = param as MyCourseInfo;
                        if (classCoure == null) return;
                        if (!CustomerMssageBox.Question("是否重新打开该课群?"))
                        {
                            return;
                        }
                        IsWaitVisibility = Visibility.Visible;
                        var command = TerminalPool.CommandList["UpdateCourseStatus"];
                        UpdateCourseStatusInputModel model = new UpdateCourseStatusInputModel
                        {
                            id = classCoure.Id,
                            Status = 1
                        };
                        command.SetValue(null, model);
                        command.SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", "开放_" + classCoure.Title);
                        TerminalPool.AsyncRead<int>(command, iar =>
                        {
                            try
                            {
                                var result = (AsyncResult)iar;
                                var del = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                                var status = del.EndInvoke(iar);
                                IsWaitVisibility = Visibility.Collapsed;
                                if (status != 0)
                                {
                                    Element.Dispatcher.Invoke(new Action(() =>
                                    {
                                        classCoure.IsEnd = 0;
                                        Globals.ShowToolTip("已重新开放课群");
                                    }));
                                    DataListValidate();
                                }
                            }
                            catch (Exception ex)
                            {
                                IsWaitVisibility = Visibility.Collapsed;
                                ILog errlogger = LogManager.GetLogger("Error");
                                errlogger.Error(ex.Message, ex);
                            }
                        });
                    });
                }
                return _openCourseCommand;
            }
        }
        private RelayCommand _joinCourseCommand = null;
        /// <summary>
        /// 加入课群
        /// </summary>
        public ICommand JoinCourseCommand
        {
            get
            {
                // Created on first use with `??` and then reused.
                return _joinCourseCommand ?? (_joinCourseCommand = new RelayCommand(param =>
                {
                    try
                    {
                        JoinClassCourse joinClassCoure = new JoinClassCourse();
                        joinClassCoure.Owner = Globals.mainWindowNew;
                        joinClassCoure.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        joinClassCoure.ShowDialog();
                        // The join request is sent only when the dialog was confirmed. It carries
                        // the user id and the code typed into `txtCode`.
                        if (joinClassCoure.DialogResult == true)
                        {
                            var command = TerminalPool.CommandList["JoinCourse"];
                            command.SetValue(new string[] { Globals.LoginUserInfo.UserId.ToString(), joinClassCoure.txtCode.Text });
                            TerminalPool.AsyncRead<int>(command, iar =>
                            {
                                try
                                {
                                    var result = (AsyncResult)iar;
                                    var del = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                                    var status = del.EndInvoke(iar);
                                    // Reloads the whole list once the reply arrives, whatever
                                    // status value comes back.
                                    GetCourses();
                                }
                                catch (Exception ex)
                                {
                                    ILog errlogger = LogManager.GetLogger("Error");
                                    errlogger.Error(ex.Message, ex);
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog errlogger = LogManager.GetLogger("Error");
                        errlogger.Error(ex.Message, ex);
                    }
                }));
            }
        }

        private RelayCommand _openCommand = null;
        /// <summary>
        /// 打开网页
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                return _openCommand ?? (_openCommand = new RelayCommand(param =>
                {
                    // The parameter is matched as a string. Unknown values, and either known value
                    // with no selected course, do nothing.
                    if (param == null) return;
                    switch (param.ToString())
                    {
                        case "Report":
                            try
                            {
                                //我的报告
                                if (SelectedCourseInfo != null)
                                {
                                    // Builds a login URL with the session token and a return path
                                    // to the selected course's report. `Process.Start` hands the
                                    // URL to the system so it opens externally.
                                    string url = TerminalPool.WebApiAddress2 + "/account/clientlogin?token=" + Globals.LoginUserInfo.Token + "&returnUrl=/report/";
                                    url = url + "CourseClient?id=" + SelectedCourseInfo.Id;
                                    Process.Start(url);
                                }
                            }
                            catch (Exception ex)
                            {
                                ILog errlogger = LogManager.GetLogger("Error");
                                errlogger.Error(ex.Message, ex);
                            }
                            break;
                        case "EditCourse":
                            //编辑课群
                            if (SelectedCourseInfo != null)
                            {
                                // Editing goes through the same command as the list items, with
                                // the current selection as the argument.
                                EditorCourseCommand.Execute(SelectedCourseInfo);
                            }
                            break;
                        default:
                            break;
                    }

                }));
            }
        }
        private RelayCommand _addSchoolStudentCommand = null;
        public ICommand AddSchoolStudentCommand
        {
            get
            {
                if (_addSchoolStudentCommand == null)
                {
                    _addSchoolStudentCommand = new RelayCommand(param =>
                    {
                        // Opens the student-management page through the same token login, passing
                        // a type parameter.
                        string url = TerminalPool.WebApiAddress2 + "account/clientlogin?token=" + Globals.LoginUserInfo.Token + "&type=studentmanage";
                        Process.Start(url);
                    });
                }
                return _addSchoolStudentCommand;
            }
        }

        private RelayCommand _downLoadCourseCommand = null;
        public ICommand DownLoadCourseCommand
        {
            get
            {
                if (_downLoadCourseCommand == null)
                {
                    _downLoadCourseCommand = new RelayCommand(param =>
                    {
                        // Cancelling the folder picker, so that `GetDownLoadPath` returns null or
                        // empty, ends the command. Files go under the chosen folder in a subfolder
                        // named after the course title.
                        MyCourseInfo course = param as MyCourseInfo;
                        if (course == null) return;
                        string path = CommonMethod.GetDownLoadPath();
                        if (string.IsNullOrEmpty(path))
                        {
                            return;
                        }
                        // The chosen folder is kept separately as the root that every resource
                        // folder is checked against, so a title or folder name that resolves
                        // outside it is rejected too.
                        string downloadRoot = path;
                        path = path + "\\" + course.Title;
                        IsWaitVisibility = Visibility.Visible;
                        Task.Factory.StartNew(() =>
                        {
                            // Both directory and resource lists are fetched with blocking reads on
                            // this worker task. If the directory read returns null, nothing is
                            // downloaded and only the wait indicator is cleared.
                            var resultDir = TerminalPool.Read<ResultResponseModel<List<CourseDirModel>>>(TerminalPool.CommandList["GetAllDirs"].SetValue(new string[] { course.Id.ToString() }));
                            if (resultDir != null)
                            {
                                var dirlist = resultDir.Result;
                                var resultRes = TerminalPool.Read<ResultResponseModel<List<CourseResModel>>>(TerminalPool.CommandList["GetAllRes"].SetValue(new string[] { course.Id.ToString() }));

                                IsWaitVisibility = Visibility.Collapsed;
                                if (resultRes != null)
                                {
                                    // Resources of the three listed media types that belong to the
                                    // fixed owner value need valid authorization. If it is
                                    // missing, a modal authorization window opens on the
                                    // dispatcher, and the command stops unless authorization is
                                    // valid afterwards.
                                    bool isHaveVideo = resultRes.Result.Any(r => (r.Type == ".mp4" || r.Type == ".swf" || r.Type == ".unity3d") && r.ResOwner == "CALNOREX");
                                    if (isHaveVideo)
                                    {
                                        if (!Globals.AuthValid)
                                        {
                                            Element.Dispatcher.Invoke(new Action(() =>
                                            {
                                                View.More.Authorization win = new View.More.Authorization();
                                                win.Owner = Globals.mainWindowNew;

                                                win.ShowDialog();
                                            }));
                                            if (!Globals.AuthValid)
                                            {
                                                return;
                                            }
                                        }
                                    }
                                    foreach (var model in resultRes.Result)
                                    {
                                        //判断文件是否已下载
                                        var localPath = CommonMethod.LocalFileIsExists(model.Hash, model.Type, CommonMethod.GetIsPublic(model.ResOwner), model.Id);
                                        if (localPath != null)
                                        {
                                            continue;
                                        }

                                        string str = path;
                                        int dirID = model.DirId;
                                        List<string> listName = new List<string>();
                                        // Walks up from the resource's folder collecting names,
                                        // stopping at a folder whose `ParentId` is not positive,
                                        // which is left out, or at an id not found in the list.
                                        // Example: folders 1 "Course" (parent 0), 2 "Unit1"
                                        // (parent 1) and 3 "Lesson" (parent 2), with a resource in
                                        // 3, collect ["Lesson","Unit1"]. Reversed, that gives
                                        // path\Title\Unit1\Lesson.
                                        while (dirID > 0)
                                        {
                                            var root = dirlist.FirstOrDefault(d => d.Id == dirID);
                                            if (root != null && root.ParentId > 0)
                                            {
                                                listName.Add(root.Name);
                                                dirID = root.ParentId;
                                            }
                                            else
                                            {
                                                dirID = 0;
                                            }
                                        }
                                        for (int i = listName.Count - 1; i >= 0; i--)
                                        {
                                            str = str + "\\" + listName[i];
                                        }
                                        bool isInside;
                                        try
                                        {
                                            // A path that cannot be resolved shows one message and
                                            // stops the whole course download at this resource. A
                                            // path outside the root only skips this resource.
                                            isInside = IsPathInsideFolder(downloadRoot, str);
                                        }
                                        catch (Exception)
                                        {
                                            Element.Dispatcher.Invoke(new Action(() =>
                                            {
                                                CustomerMssageBox.Info("文件夹存在特殊符号，无法下载");
                                            }));
                                            break;
                                        }
                                        if (!isInside)
                                        {
                                            continue;
                                        }
                                        if (!Directory.Exists(str))
                                        {
                                            try
                                            {
                                                // `CreateDirectory` also creates any missing
                                                // intermediate folders. A failure here also stops
                                                // the remaining resources after showing the message.
                                                Directory.CreateDirectory(str);
                                            }
                                            catch (Exception)
                                            {
                                                Element.Dispatcher.Invoke(new Action(() =>
                                                {
                                                    CustomerMssageBox.Info("文件夹存在特殊符号，无法下载");
                                                }));
                                                break;
                                            }
                                        }
                                        // `DownloadModel` checks the local cache again before
                                        // queueing.
                                        DownloadModel(model, str);
                                    }
                                }
                            }
                            // Clears the wait indicator for the paths that end here. The early
                            // return for missing authorization has already cleared it after the
                            // resource read.
                            IsWaitVisibility = Visibility.Collapsed;
                        });
                    });
                }
                return _downLoadCourseCommand;
            }
        }
        #endregion

        #region 列表事件

        public void MyCourseInfo_EventOpenCommand(object sender, EventArgs e)
        {
            // Handles clicks on list items. The placeholder with Id -1 opens the create window,
            // and any other item becomes the selection and replaces the list with its content
            // view.
            try
            {
                //两次单击时间小于1000毫秒时
                if (Globals.RepeatClick(1000)) return;

                MyCourseInfo info = sender as MyCourseInfo;
                if (info == null) return;
                if (info.Id == -1)
                {
                    CreateCourseWindow createCourseView = new CreateCourseWindow();
                    createCourseView.ShowDialog();
                }
                else
                {
                    SelectedCourseInfo = info;
                    // On 32-bit systems whose `OperationSystem` value is not "Windows 10",
                    // `CourseProjectViewModel`'s static `_instance` is cleared before the course
                    // view is built.
                    if (Globals.Is32BitSystem && Globals.OperationSystem != "Windows 10")
                    {
                        CourseProjectViewModel._instance = null;
                    }
                    // Swapping `ShowControl` replaces the list control, and the page shows the
                    // course content from then on.
                    ShowControl = new CourseContentControl(SelectedCourseInfo);
                }
            }
            catch (Exception ex)
            {
                ILog errlogger = LogManager.GetLogger("Error");
                errlogger.Error(ex.Message, ex);
            }
        }

        #endregion
        #endregion
    }
}
