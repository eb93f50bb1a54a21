/*
 * View model for the school course library page: it fetches the enterprise's shared courses and
 * exposes them split into an ungrouped list and per-major groups. A load clears both collections,
 * then a background task calls the service, attaches the build, delete and open commands to each
 * course and posts additions to the UI dispatcher one by one. A version counter discards adds from
 * superseded loads. Build copies a course into PageMyCourseViewModel's list after a confirmation
 * dialog, delete sets its status to -1 on the server and then drops it locally, and open swaps the
 * displayed control to the single-course view. Refresh and AddSchoolCourseLibraryView keep the
 * lists current after the first load, which the constructor starts.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.View.ClassCourse;
using veldaza.DallaVel.WPF.View.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary
{
    public class PageSchoolCourseLibraryViewModel : BaseViewModel
    {
        /// <summary>
        /// The instance is public and settable, so other code can swap or clear it. The getter then
        /// creates a fresh one, and its constructor starts a new load.
        /// </summary>
        public static PageSchoolCourseLibraryViewModel _instance = null;

        public static PageSchoolCourseLibraryViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageSchoolCourseLibraryViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Field initializers run before this body, so schoolCourseLibraryControl already exists
        /// when it is shown. The load started here runs in the background and fills the lists after
        /// the constructor returns.
        /// </summary>
        public PageSchoolCourseLibraryViewModel()
        {
            ShowSchoolCourseLibraryControl = schoolCourseLibraryControl;
            GetSchoolCoursesLibrary();
        }

        #region
        /// <summary>
        /// 显示的控件
        /// </summary>
        ContentControl _showSchoolCourseLibraryControl = null;
        /// <summary>
        /// Bound content that switches between the course list and a single course: the constructor
        /// sets it to the list control and OpenCommand sets it to the item control.
        /// </summary>
        public ContentControl ShowSchoolCourseLibraryControl
        {
            get
            {
                return _showSchoolCourseLibraryControl;
            }
            set
            {
                _showSchoolCourseLibraryControl = value;
                this.RaisePropertyChanged("ShowSchoolCourseLibraryControl");
            }
        }

        /// <summary>
        /// “学校课程库”控件
        /// </summary>
        public SchoolCourseLibraryControl schoolCourseLibraryControl { get; set; } = new SchoolCourseLibraryControl();

        /// <summary>
        /// “学校课程库-单节课程”控件
        /// </summary>
        public SchoolCourseLibraryItemControl schoolCourseLibraryItemControl { get; set; } = new SchoolCourseLibraryItemControl();

        /// <summary>
        /// Courses that have a Major, one ShareCourseMajor per distinct major.
        /// </summary>
        private ObservableCollection<ShareCourseMajor> _schoolCourseLibraryMajor = new ObservableCollection<ShareCourseMajor>();
        public ObservableCollection<ShareCourseMajor> SchoolCourseLibraryMajor
        {
            get { return _schoolCourseLibraryMajor; }
            set
            {
                _schoolCourseLibraryMajor = value;
                this.RaisePropertyChanged("SchoolCourseLibraryMajor");
            }
        }

        /// <summary>
        /// Holds only courses whose Major is null or empty. Courses with a major live inside
        /// SchoolCourseLibraryMajor instead.
        /// </summary>
        private ObservableCollection<ShareCourseDto> _schoolCourseLibraryList = new ObservableCollection<ShareCourseDto>();
        /// <summary>
        /// “学校课程库”课程数据
        /// </summary>
        public ObservableCollection<ShareCourseDto> SchoolCourseLibraryList
        {
            get { return _schoolCourseLibraryList; }
            set
            {
                _schoolCourseLibraryList = value;
                this.RaisePropertyChanged("SchoolCourseLibraryList");
            }
        }
        /// <summary>
        /// 课程默认封面
        /// </summary>
        private BitmapImage bitmapImage { get; set; } = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/myCourseDefaultBook.png"));
        #endregion

        #region 获取学校课程库
        /// <summary>
        /// Incremented by every load. Queued UI additions compare it with the value captured when
        /// their load began and drop themselves if a newer load has started.
        /// </summary>
        private int _loadVersion = 0;

        public void GetSchoolCoursesLibrary()
        {
            // Clearing happens on the caller's thread before the task starts, whereas all
            // additions are posted to the dispatcher later.
            SchoolCourseLibraryList.Clear();
            SchoolCourseLibraryMajor.Clear();
            // Example: the first load captures 1. If Refresh then starts a second load,
            // _loadVersion becomes 2, and any still-queued adds from load 1 return without
            // touching the lists.
            int loadVersion = ++_loadVersion;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    IsNoDataVisibility = Visibility.Collapsed;
                    // GetDataList gets the command name and the enterprise id as its only
                    // argument. A null result leaves both lists empty with the no-data image
                    // hidden.
                    var shareCourseList = GetDataList<IEnumerable<ShareCourseDto>>("GetShareCourses", new string[] { Globals.LoginUserInfo.EnterpriseId.ToString() });

                    if (shareCourseList != null)
                    {
                        // The no-data image is shown only when the service returned no courses at
                        // all, not when every course has a major.
                        if (!shareCourseList.Any())
                        {
                            //无数据，显示缺省图
                            IsNoDataVisibility = Visibility.Visible;
                        }
                        //为空的反而大集合里面
                        foreach (var item in shareCourseList.Where(x => string.IsNullOrEmpty(x.Major)))
                        {
                            // Each item carries this view model's commands so its template can
                            // bind the build, delete and open buttons directly to the row.
                            item.BuildCourseCommand = BuildCourseCommand;
                            item.DeleteCourseCommand = DeleteCourseCommand;
                            item.OpenCommand = OpenCommand;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (loadVersion != _loadVersion) return;
                                SchoolCourseLibraryList.Add(item);
                            }));
                            // Pausing between posts lets items appear one at a time instead of in
                            // one burst. With 50 ungrouped courses this loop takes about a second.
                            Thread.Sleep(20);
                        }
                        //专业有值的，就放到专业下面去
                        var shareCourseMajorList = shareCourseList.Where(x => !string.IsNullOrEmpty(x.Major)).Select(y => y.Major).Distinct();
                        foreach (var major in shareCourseMajorList)
                        {
                            var shareCourseMajor = new ShareCourseMajor();
                            shareCourseMajor.Major = major;
                            shareCourseMajor.SchoolCourseLibraryList = new ObservableCollection<ShareCourseDto>();
                            foreach (var item in shareCourseList.Where(x => x.Major == major))
                            {
                                item.BuildCourseCommand = BuildCourseCommand;
                                item.DeleteCourseCommand = DeleteCourseCommand;
                                item.OpenCommand = OpenCommand;
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    // These adds skip the version check. A stale group's own list
                                    // may still fill, but the check before the group is added
                                    // keeps it out of the visible collection.
                                    shareCourseMajor.SchoolCourseLibraryList.Add(item);
                                }));
                                Thread.Sleep(20);
                            }
                            // Posted after its items at the same priority, so the dispatcher runs
                            // the item adds first and the group appears already filled.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (loadVersion != _loadVersion) return;
                                SchoolCourseLibraryMajor.Add(shareCourseMajor);
                            }));
                            Thread.Sleep(20);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is only logged. Items already posted remain, so the lists can be
                    // left partly filled.
                    var log = LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);
                }
            });
        }

        /// <summary>
        /// Loads course covers, using a file in the temp folder as a cache named after the URL's
        /// last segment. Only courses in the ungrouped list are visited. Downloads run
        /// synchronously on the calling thread, and each cover is assigned to ImageBit on the
        /// dispatcher.
        /// </summary>
        private void FillImage()
        {
            WebClient wbc;
            foreach (ShareCourseDto mycourse in SchoolCourseLibraryList)
            {
                //这个CourseImg是我的课程列表出来之后，还没有执行GetCourseRelatedById返回之前
                //也就是我的课程列表出来之后还没有详情（课程描述）之前的封面url
                if (!String.IsNullOrWhiteSpace(mycourse.CourseImg))
                {
                    // LastIndexOf returns -1 when there is no slash, so index becomes 0 and the
                    // whole string is used as the file name.
                    int index = mycourse.CourseImg.LastIndexOf("/", StringComparison.Ordinal) + 1;
                    //获取url最后一个“/”之后的文件名
                    //例如获取到的就是 ”635928645011295537720104433.png“
                    String localFilePath = Globals.appDataPathTemp + mycourse.CourseImg.Substring(index);
                    try
                    {
                        //本地缓存有就直接拿本地的，否则在执行缓存
                        if (File.Exists(localFilePath))
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    mycourse.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                                }
                                catch (Exception ex)
                                {
                                    var log = LogManager.GetLogger("Error");
                                    log.Error(ex.Message, ex);
                                }
                            }));
                        }
                        else
                        {
                            // A failed download throws into the outer catch, which logs it and
                            // moves on to the next course.
                            wbc = new WebClient();
                            //下载获取到的图片缓存到本地
                            wbc.DownloadFile(mycourse.CourseImg, localFilePath);

                            //判断缓存成功之后再拿缓存
                            if (File.Exists(localFilePath))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        mycourse.ImageBit = ImageBrushCommand.getBitmapImage(localFilePath);
                                    }
                                    catch (Exception ex)
                                    {
                                        var log = LogManager.GetLogger("Error");
                                        log.Error(ex.Message, ex);
                                    }
                                }));
                            }
                            wbc = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        var log = LogManager.GetLogger("Error");
                        log.Error(ex.Message, ex);
                    }
                }
            }
        }
        #endregion

        #region 生成课程到我的课群

        RelayCommand _buildCourseCommand = null;
        public ICommand BuildCourseCommand
        {
            get
            {
                if (_buildCourseCommand == null)
                {
                    // The parameter is the row's ShareCourseDto. A null parameter does nothing.
                    _buildCourseCommand = new RelayCommand((param) =>
                    {
                        if (param == null) return;
                        ShareCourseDto courseModel = param as ShareCourseDto;
                        // The copy keeps the shared course's Id, title, description and cover,
                        // with an empty class name, IsEnd 0 and IsJoin true, and is handed to
                        // CopyCourseWindow.
                        MyCourseInfo courseInfo = new MyCourseInfo();
                        courseInfo.Id = courseModel.Id;
                        courseInfo.ClassName = "";
                        courseInfo.Title = courseModel.Title;
                        courseInfo.CourseExplain = courseModel.CourseExplain;
                        courseInfo.ImageBit = courseModel.ImageBit;
                        courseInfo.CourseImg = courseModel.CourseImg;
                        courseInfo.IsEnd = 0;
                        courseInfo.IsJoin = true;
                        CopyCourseWindow copyCourseWindow = new CopyCourseWindow(courseInfo);
                        copyCourseWindow.Title = "生成课程到我的课群";
                        copyCourseWindow.ShowDialog();
                        // The other page's course list changes only when the dialog closed with a
                        // true result.
                        if (copyCourseWindow.DialogResult.Value)
                        {
                            // Wires the same handlers and commands PageMyCourseViewModel uses, so
                            // the new entry behaves like its other courses. Insert at 0 puts it at
                            // the top.
                            courseInfo.EventOpenCommand += new EventHandler(PageMyCourseViewModel.Instance.MyCourseInfo_EventOpenCommand);
                            courseInfo.EditorCourseCommand = PageMyCourseViewModel.Instance.EditorCourseCommand;
                            courseInfo.EndCourseCommand = PageMyCourseViewModel.Instance.EndCourseCommand;
                            courseInfo.DeleteCourseCommand = PageMyCourseViewModel.Instance.DeleteCourseCommand;
                            courseInfo.DownLoadCourseCommand = PageMyCourseViewModel.Instance.DownLoadCourseCommand;
                            courseInfo.OpenCourseCommand = PageMyCourseViewModel.Instance.OpenCourseCommand; ;

                            PageMyCourseViewModel.Instance.MyCourseList.Insert(0, courseInfo);
                        }
                    });
                }
                return _buildCourseCommand;
            }
        }
        #endregion

        #region 删除课程

        /// <summary>
        /// 删除课程
        /// </summary>
        RelayCommand _deleteCourseCommand = null;
        public ICommand DeleteCourseCommand
        {
            get
            {
                if (_deleteCourseCommand == null)
                {
                    _deleteCourseCommand = new RelayCommand((param) =>
                    {
                        if (param == null) return;
                        ShareCourseDto courseModel = param as ShareCourseDto;
                        // Only the user who shared the course may delete it. Others get a warning
                        // and no server call is made.
                        if (courseModel.ShareUserId != Globals.LoginUserInfo.UserId)
                        {
                            CustomerMssageBox.Warning("只能删除自己共享的课程");
                            return;
                        }
                        if (!CustomerMssageBox.Question("是否确定删除该课程?"))
                            return;
                        // The wait indicator is shown before the request and hidden in the
                        // callback, on both the result path and the error path.
                        IsWaitVisibility = Visibility.Visible;
                        // Deletion is a status update to -1 sent through TerminalPool, with log
                        // arguments naming the page and the course title. The callback runs when
                        // the request completes.
                        TerminalPool.AsyncRead<int>(
                            TerminalPool.CommandList["UpdateCourseStatus"].SetValue(null, new veldaza.DallaVel.Model.WebModel2.MyCourse.UpdateCourseStatusInputModel()
                            {
                                id = courseModel.Id,
                                Status = -1
                            }).SetLogArgs(Globals.OperationSystem,
                            Globals.SoftVersion, "共享课程库", "删除_" + courseModel.Title, ""
                            , ""),
                            (iar) =>
                            {
                                try
                                {
                                    // The delegate is recovered from the AsyncResult so EndInvoke
                                    // can fetch the result. EndInvoke rethrows any exception from
                                    // the call, and the catch below logs it.
                                    System.Runtime.Remoting.Messaging.AsyncResult aR = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                                    TerminalPool.OnRead<int> ord = (TerminalPool.OnRead<int>)aR.AsyncDelegate;
                                    int result = ord.EndInvoke(iar);
                                    IsWaitVisibility = Visibility.Collapsed;
                                    // A non-zero result is treated as success. Zero leaves the
                                    // lists unchanged and shows nothing.
                                    if (result != 0)
                                    {
                                        // Invoke runs the list edits on the UI thread and blocks
                                        // this callback until they finish.
                                        Application.Current.Dispatcher.Invoke(new System.Action(() =>
                                        {
                                            Globals.ShowToolTip("已删除该课程");
                                            // The ungrouped list and every major group are
                                            // searched for the course.
                                            if (SchoolCourseLibraryList.Contains(courseModel))
                                            {
                                                SchoolCourseLibraryList.Remove(courseModel);
                                            }
                                            // Remove on a group that lacks the course returns
                                            // false and changes nothing, so every group can be
                                            // tried.
                                            foreach (var majorGroup in SchoolCourseLibraryMajor)
                                            {
                                                majorGroup.SchoolCourseLibraryList.Remove(courseModel);
                                            }
                                            // Only the ungrouped list is checked, so the no-data
                                            // image appears once it is empty even if major groups
                                            // still hold courses.
                                            if (!SchoolCourseLibraryList.Any())
                                            {
                                                this.IsNoDataVisibility = Visibility.Visible;
                                            }
                                        }));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    IsWaitVisibility = Visibility.Collapsed;
                                    var log = LogManager.GetLogger("Error");
                                    log.Error(ex.Message, ex);
                                }
                            }
                            );

                    });
                }
                return _deleteCourseCommand;
            }
        }
        #endregion

        #region 打开课程
        RelayCommand _openCommand = null;
        /// <summary>
        /// "学校课程库"的"打开"课程按钮
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new RelayCommand((param) =>
                    {
                        if (param == null) return;
                        ShareCourseDto sharecourseDto = param as ShareCourseDto;

                        if (sharecourseDto != null)
                        {
                            // Loads the chosen course's id, title, cover and cover visibility into
                            // the shared SchoolCourseLibraryItemViewModel before the view
                            // switches.
                            SchoolCourseLibraryItemViewModel.Instance.IntializeData(sharecourseDto.Id, sharecourseDto.Title, sharecourseDto.ImageBit, sharecourseDto.IsCourseCoverVisibility);
                            // The same item control instance is reused for every course. Its
                            // content comes from the item view model filled just above, so that
                            // call must come first.
                            ShowSchoolCourseLibraryControl = schoolCourseLibraryItemControl;
                        }
                    });
                }
                return _openCommand;
            }
        }
        #endregion

        /// <summary>
        /// Reloading clears both lists and bumps the load version, so rows still queued from an
        /// earlier load are dropped.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            GetSchoolCoursesLibrary();
        }

        public void AddSchoolCourseLibraryView(ShareCourseDto model)
        {
            // The duplicate check compares Id against the ungrouped list only. A course already
            // inside a major group is not matched.
            ShareCourseDto shareCourse = SchoolCourseLibraryList.Where(c => c.Id == model.Id).FirstOrDefault();
            if (shareCourse != null)
            {
                return;
            }
            // Attaches the same commands the loader gives fetched courses, so inserted rows behave
            // the same way.
            model.BuildCourseCommand = this.BuildCourseCommand;
            model.DeleteCourseCommand = this.DeleteCourseCommand;
            model.OpenCommand = this.OpenCommand;
            model.ImageBit = model.ImageBit;
            // Inserted at index 0 through the dispatcher, so the newest course shows first. The
            // insert runs later and does not check the load version.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                SchoolCourseLibraryList.Insert(0, model);
            }));
        }
    }
}
