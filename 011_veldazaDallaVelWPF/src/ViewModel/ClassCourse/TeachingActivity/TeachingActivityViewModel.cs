/*
 * Holds the teaching-activity page for one course: an all-activities list plus separate lists for
 * training tasks, sign-in records, exams and reports, each with its own page index.
 * Initializetion(courseId) stores the course, reloads classroom performance and starts one load
 * per list. The two-argument overload clears the matching list and queries the service. Its
 * callback, on the UI dispatcher, replaces the collection and raises that list's OnLoaded event
 * with the total count. Row events and the create and refresh commands all lead back to that
 * overload, usually reloading the all-activities list plus one typed list.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.Course;
using veldaza.DallaVel.WPF.View;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActivityTypeEnum = veldaza.DallaVel.Model.WebModel2.MyCourse.ActivityTypeEnum;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    /// <summary>
    /// Shared through the static Instance. The OnLoaded events report each list's total count to
    /// subscribers, and TabSelectedIndex tells the refresh paths which typed list to reload.
    /// </summary>
    public class TeachingActivityViewModel : BaseViewModel
    {
        public int CourseID { get; set; }
        /// <summary>
        /// Each OnLoaded event fires once per completed load of its own list, after the matching
        /// collection property has been replaced. TotalCount carries the service's count for that
        /// list.
        /// </summary>
        public event EventHandler<OnLoadedEventHandlerArgs> OnLoaded;//初始化活动列表事件
        public event EventHandler<OnLoadedEventHandlerArgs> OnLoaded_TrainingTask;//初始化实训任务列表事件
        public event EventHandler<OnLoadedEventHandlerArgs> OnLoaded_Sign;//初始化签到通知列表事件
        public event EventHandler<OnLoadedEventHandlerArgs> OnLoaded_Test;//初始化测试练习列表事件
        public event EventHandler<OnLoadedEventHandlerArgs> OnLoaded_Question;//初始化调查问卷列表事件

        #region 微云课服务对接
        /// <summary>
        /// The single service client used by every load. Calls start on the calling thread, and
        /// only the callback's work is marshalled to the UI thread.
        /// </summary>
        VECMyCourseGroupActivityServices vecMyCourseGroupActivityServices = new VECMyCourseGroupActivityServices();
        #endregion

        /// <summary>
        /// Public field behind Instance. The getter creates an instance on first read; the setter,
        /// or a direct write to this field, replaces it for every later caller.
        /// </summary>
        public static TeachingActivityViewModel _instance = null;

        public static TeachingActivityViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TeachingActivityViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        ///页码大小
        /// </summary>
        public int PageSize { get; set; } = 10;

        /// <summary>
        /// 页码索引
        /// </summary>
        private int pageIndex_all = 0;
        /// <summary>
        /// The page index setters only store the value, without raising PropertyChanged or
        /// reloading. The new page is used on the next Initializetion call for that type, which
        /// passes it to the service unchanged as the page number.
        /// </summary>
        public int PageIndex_all
        {
            get { return pageIndex_all; }
            set
            {
                pageIndex_all = value;
            }
        }

        /// <summary>
        /// 页码索引-实训任务
        /// </summary>
        private int pageIndex_TrainingTask = 0;
        public int PageIndex_TrainingTask
        {
            get { return pageIndex_TrainingTask; }
            set
            {
                pageIndex_TrainingTask = value;
            }
        }

        /// <summary>
        /// 页码索引-签到考勤
        /// </summary>
        private int pageIndex_Sign = 0;
        public int PageIndex_Sign
        {
            get { return pageIndex_Sign; }
            set
            {
                pageIndex_Sign = value;
            }
        }

        /// <summary>
        /// 页码索引-测试练习
        /// </summary>
        private int pageIndex_test = 0;
        public int PageIndex_test
        {
            get { return pageIndex_test; }
            set
            {
                pageIndex_test = value;
            }
        }
        /// <summary>
        /// 页码索引-调查问卷
        /// </summary>
        private int pageIndex_question = 0;
        public int PageIndex_question
        {
            get { return pageIndex_question; }
            set
            {
                pageIndex_question = value;
            }
        }
        /// <summary>
        /// 活动列表
        /// </summary>
        private ObservableCollection<DataGridActivityControlViewModel> activityViewModels = new ObservableCollection<DataGridActivityControlViewModel>();

        /// <summary>
        /// The list setters raise PropertyChanged. This matters because each load assigns a new
        /// collection instead of filling the old one.
        /// </summary>
        public ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels
        {
            get { return activityViewModels; }
            set
            {
                activityViewModels = value;
                this.RaisePropertyChanged("ActivityViewModels");
            }
        }

        /// <summary>
        /// 活动列表-实训任务
        /// </summary>
        private ObservableCollection<DataGridActivityControlViewModel> activityViewModels_TrainingTask = new ObservableCollection<DataGridActivityControlViewModel>();

        public ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels_TrainingTask
        {
            get { return activityViewModels_TrainingTask; }
            set
            {
                activityViewModels_TrainingTask = value;
                this.RaisePropertyChanged("ActivityViewModels_TrainingTask");
            }
        }

        /// <summary>
        /// 活动列表-签到考勤
        /// </summary>
        private ObservableCollection<DataGridActivityControlViewModel> activityViewModels_Sign = new ObservableCollection<DataGridActivityControlViewModel>();

        public ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels_Sign
        {
            get { return activityViewModels_Sign; }
            set
            {
                activityViewModels_Sign = value;
                this.RaisePropertyChanged("ActivityViewModels_Sign");
            }
        }

        /// <summary>
        /// 活动列表-测试练习
        /// </summary>
        private ObservableCollection<DataGridActivityControlViewModel> activityViewModels_Test = new ObservableCollection<DataGridActivityControlViewModel>();

        public ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels_Test
        {
            get { return activityViewModels_Test; }
            set
            {
                activityViewModels_Test = value;
                this.RaisePropertyChanged("ActivityViewModels_Test");
            }
        }

        /// <summary>
        /// 活动列表-小组管理
        /// </summary>
        private ObservableCollection<DataGridActivityControlViewModel> activityViewModels_Group = new ObservableCollection<DataGridActivityControlViewModel>();

        public ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels_Group
        {
            get { return activityViewModels_Group; }
            set
            {
                activityViewModels_Group = value;
                this.RaisePropertyChanged("ActivityViewModels_Group");
            }
        }

        /// <summary>
        /// 活动列表-调查问卷
        /// </summary>
        private ObservableCollection<DataGridActivityControlViewModel> activityViewModels_Question = new ObservableCollection<DataGridActivityControlViewModel>();

        public ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels_Question
        {
            get { return activityViewModels_Question; }
            set
            {
                activityViewModels_Question = value;
                this.RaisePropertyChanged("ActivityViewModels_Question");
            }
        }


        /// <summary>
        /// 项索引
        /// </summary>
        private int tabSelectedIndex = 0;

        /// <summary>
        /// Selected tab as KeyBoardRefreshCommand reads it: 0 is all activities, 1 to 4 map to
        /// Task, SignInRecord, Exam and Report, and 5 to classroom performance.
        /// </summary>
        public int TabSelectedIndex
        {
            get { return this.tabSelectedIndex; }
            set
            {
                this.tabSelectedIndex = value;
                this.RaisePropertyChanged("TabSelectedIndex");
            }
        }

        /// <summary>
        /// Parameterless. Nothing loads until Initializetion is called, and CourseID stays 0 until
        /// then.
        /// </summary>
        public TeachingActivityViewModel()
        {

        }

        #region 初始化数据
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void Initializetion(int courseId)
        {
            // CourseID must be set first, since every load below reads the property rather than
            // the argument.
            CourseID = courseId;
            //初始化课堂表现数据到UI
            ClassroomPerformanceViewModel.Instance.Initializetion(CourseID);
            //加载全部活动
            this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
            //加载任务培训任务
            this.Initializetion(this.CourseID, ActivityTypeEnum.Task);
            //加载签到考勤
            this.Initializetion(this.CourseID, ActivityTypeEnum.SignInRecord);
            //加载测试练习
            this.Initializetion(this.CourseID, ActivityTypeEnum.Exam);
            //加载调查问卷
            this.Initializetion(this.CourseID, ActivityTypeEnum.Report);
            // The wait indicator is set visible after all five loads have been started; each
            // load's callback collapses it again.
            this.IsWaitVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Loads one page of one type. The service query reads this.CourseID, not the courseId
        /// argument. The callback may come back on another thread, so the results are applied
        /// through the dispatcher.
        /// </summary>
        public void Initializetion(int courseId, ActivityTypeEnum type)
        {

            this.IsWaitVisibility = Visibility.Visible;
            int pageindex = 0;
            // This first switch picks the page index for the type and empties its list at once, so
            // that grid is blank while the request is pending. For an unlisted type the index
            // stays 0 and nothing is cleared.
            switch (type)
            {
                case ActivityTypeEnum.ActivityList:
                    {
                        pageindex = this.PageIndex_all;
                        this.ActivityViewModels.Clear();
                        break;
                    }
                case ActivityTypeEnum.Task://实训任务
                    {
                        pageindex = this.PageIndex_TrainingTask;
                        this.ActivityViewModels_TrainingTask.Clear();
                        break;
                    }
                case ActivityTypeEnum.SignInRecord://签到考勤
                    {
                        pageindex = this.PageIndex_Sign;
                        this.ActivityViewModels_Sign.Clear();
                        break;
                    }
                case ActivityTypeEnum.Exam://测试练习
                    {
                        pageindex = this.PageIndex_test;
                        this.ActivityViewModels_Test.Clear();
                        break;
                    }
                case ActivityTypeEnum.Report://调查问卷
                    {
                        pageindex = this.PageIndex_question;
                        this.ActivityViewModels_Question.Clear();
                        break;
                    }
                default:
                    {
                        break;
                    }

            }

            // Status is always null here, so none of these lists is filtered by status.
            vecMyCourseGroupActivityServices.GetEducationActivityPage(CourseID, type, pageindex, PageSize, null,
                action:(GetEducationActivityPageOutputModel result) =>
            {
                GetEducationActivityPageOutputModel model = result;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Rows are built into a fresh local collection that shadows the property name.
                    // The collection is then assigned as a whole, which raises one PropertyChanged
                    // rather than a CollectionChanged per row.
                    ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels = new ObservableCollection<DataGridActivityControlViewModel>();
                    foreach (var activity in model.Models)
                    {
                        // Every row's four events are wired to this instance's handlers, which
                        // reload lists by the row's type.
                        DataGridActivityControlViewModel viewModel = new DataGridActivityControlViewModel(activity);
                        viewModel.onEdit += DataGridActivityControlViewModel_onEdit;
                        viewModel.onDelete += DataGridActivityControlViewModel_onDelete;
                        viewModel.onPublish += DataGridActivityControlViewModel_onPublish;
                        viewModel.onRefreshList += DataGridActivityControlViewModel_onRefreshList;
                        ActivityViewModels.Add(viewModel);
                    }
                    // This second switch stores the collection in the property for the type and
                    // raises that type's OnLoaded event with model.Count. For example, a Task load
                    // returning 7 rows of 27 sets ActivityViewModels_TrainingTask to the 7 rows
                    // and reports TotalCount 27. For an unlisted type the rows are dropped and no
                    // event fires.
                    switch (type)
                    {
                        case ActivityTypeEnum.ActivityList:
                            {
                                this.ActivityViewModels = ActivityViewModels;
                                OnLoadedEventHandlerArgs e = new OnLoadedEventHandlerArgs();
                                e.TotalCount = model.Count;
                                this.OnLoaded?.Invoke(this, e);
                                break;
                            }
                        case ActivityTypeEnum.Task:
                            {
                                this.ActivityViewModels_TrainingTask = ActivityViewModels;
                                //触发加载完成事件
                                OnLoadedEventHandlerArgs e = new OnLoadedEventHandlerArgs();
                                e.TotalCount = model.Count;
                                this.OnLoaded_TrainingTask?.Invoke(this, e);
                                break;
                            }
                        case ActivityTypeEnum.SignInRecord:
                            {
                                this.ActivityViewModels_Sign = ActivityViewModels;
                                //触发加载完成事件
                                OnLoadedEventHandlerArgs e = new OnLoadedEventHandlerArgs();
                                e.TotalCount = model.Count;
                                this.OnLoaded_Sign?.Invoke(this, e);
                                break;
                            }
                        case ActivityTypeEnum.Exam:
                            {
                                this.ActivityViewModels_Test = ActivityViewModels;
                                //触发加载完成事件
                                OnLoadedEventHandlerArgs e = new OnLoadedEventHandlerArgs();
                                e.TotalCount = model.Count;
                                this.OnLoaded_Test?.Invoke(this, e);
                                break;
                            }
                        case ActivityTypeEnum.Report:
                            {
                                this.ActivityViewModels_Question = ActivityViewModels;
                                //触发加载完成事件
                                OnLoadedEventHandlerArgs e = new OnLoadedEventHandlerArgs();
                                e.TotalCount = model.Count;
                                this.OnLoaded_Question?.Invoke(this, e);
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }

                    // Collapsed after each load. With several loads in flight, the indicator hides
                    // when the first of them completes.
                    this.IsWaitVisibility = Visibility.Collapsed;
                }));
            });
        }
        #endregion
        /// <summary>
        /// On the all-activities tab (index 0) only that list reloads. On any other tab, both the
        /// all list and the list matching the sender row's webModel.Type reload.
        /// </summary>
        private void DataGridActivityControlViewModel_onRefreshList(object sender, EventArgs e)
        {
            if (TabSelectedIndex != 0)
            {
                DataGridActivityControlViewModel viewModel = sender as DataGridActivityControlViewModel;
                //加载全部活动
                this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
                //加载课程活动数据
                this.Initializetion(this.CourseID, viewModel.webModel.Type);
            }
            else
            {
                //加载全部活动
                this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
            }
        }

        /// <summary>
        /// Publish, delete and edit always reload the all list and the sender row's type list,
        /// whatever tab is selected. For a type with no case in Initializetion, the second call
        /// fetches rows that are then discarded.
        /// </summary>
        private void DataGridActivityControlViewModel_onPublish(object sender, EventArgs e)
        {
            DataGridActivityControlViewModel viewModel = sender as DataGridActivityControlViewModel;
            //加载全部活动
            this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
            //加载课程活动数据
            this.Initializetion(this.CourseID, viewModel.webModel.Type);
        }

        private void DataGridActivityControlViewModel_onDelete(object sender, EventArgs e)
        {
            DataGridActivityControlViewModel viewModel = sender as DataGridActivityControlViewModel;
            //加载全部活动
            this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
            //加载课程活动数据
            this.Initializetion(this.CourseID, viewModel.webModel.Type);
        }

        private void DataGridActivityControlViewModel_onEdit(object sender, EventArgs e)
        {
            DataGridActivityControlViewModel viewModel = sender as DataGridActivityControlViewModel;
            //加载全部活动
            this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
            //加载课程活动数据
            this.Initializetion(this.CourseID, viewModel.webModel.Type);
        }
        #region 创建活动命令
        /// <summary>
        /// 创建活动命令
        /// </summary>
        private Control.RelayCommand _createActivity = null;
        /// <summary>
        /// Lazily creates one command. The parameter is a label string, and a null or unmatched
        /// parameter does nothing. Each matched label opens a modal create window and, on success,
        /// reloads the all list and the list for that type.
        /// </summary>
        public ICommand CreateActivity
        {
            get
            {
                if (this._createActivity == null)
                {
                    this._createActivity = new Control.RelayCommand(
                        new System.Action<object>((object param) =>
                        {
                            if (param == null)
                                return;
                            // Matching is by exact string. A non-string parameter becomes null
                            // through 'as' and matches no case.
                            switch (param as string)
                            {
                                case "实训任务":
                                    CreateTrainingTaskWindow createTrainingTaskWindow = new CreateTrainingTaskWindow();
                                    createTrainingTaskWindow.ShowDialog();

                                    // Success here means DialogResult is true; false or null skips
                                    // the reload.
                                    if (createTrainingTaskWindow.DialogResult != null && createTrainingTaskWindow.DialogResult == true)
                                    {
                                        //加载全部活动
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
                                        //加载实训任务   
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.Task);
                                    }
                                    break;
                                case "签到考勤":
                                    CreateSignRecordWindow createhomeworkWindow = new CreateSignRecordWindow(this.CourseID);
                                    createhomeworkWindow.ShowDialog();

                                    // The sign-in window receives CourseID but no owner. It
                                    // reloads the all list and the sign-in list only when
                                    // DialogResult is true.
                                    if (createhomeworkWindow.DialogResult != null && createhomeworkWindow.DialogResult == true)
                                    {
                                        //加载全部活动
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
                                        //加载签到通知         
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.SignInRecord);
                                    }
                                    break;
                                case "测试练习":
                                    // The test window opens in 手动组卷 mode with id 0, owned by
                                    // Globals.mainWindowNew and centred on it. Success is read
                                    // from its result field.
                                    veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.CreateTestAndExerciseWindow CreateTestAndExercise = new veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.CreateTestAndExerciseWindow(CreateTestMode.手动组卷, this.CourseID, 0);
                                    {
                                        CreateTestAndExercise.Owner = Globals.mainWindowNew;
                                        CreateTestAndExercise.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                    }
                                    CreateTestAndExercise.ShowDialog();
                                    //判断是否保存成功
                                    if (CreateTestAndExercise.result)
                                    {
                                        //加载全部活动
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
                                        //加载测试与练习     
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.Exam);
                                    }
                                    break;
                                case "投票问卷":
                                    //创建问比调查表
                                    CreateReportWindow createToTestWindow = new CreateReportWindow(this.CourseID, 0);
                                    // The report window is owned and centred the same way as the
                                    // test window, and it also signals success through result.
                                    createToTestWindow.Owner = Globals.mainWindowNew;
                                    createToTestWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                    createToTestWindow.ShowDialog();
                                    if (createToTestWindow.result)
                                    {
                                        //加载全部活动
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
                                        //加载调查问卷     
                                        this.Initializetion(this.CourseID, ActivityTypeEnum.Report);
                                    }

                                    break;
                                default:
                                    break;
                            }
                        }));
                }
                return this._createActivity;
            }
        }
        #endregion

        #region 刷新命令
        /// <summary>
        /// 刷新命令
        /// </summary>
        private Control.RelayCommand _keyBoardRefreshCommand = null;
        /// <summary>
        /// Maps TabSelectedIndex to what gets reloaded. 5 reloads classroom performance only; 1 to
        /// 4 reload the all list plus Task, SignInRecord, Exam or Report; 0 or any other value
        /// reloads just the all list. For example, index 3 reloads the all list and the Exam list.
        /// </summary>
        public ICommand KeyBoardRefreshCommand
        {
            get
            {
                if (this._keyBoardRefreshCommand == null)
                {
                    this._keyBoardRefreshCommand = new Control.RelayCommand(
                        new System.Action<object>((object param) =>
                        {
                            // Checked first because 5 would otherwise enter the nonzero branch and
                            // reload the all list.
                            if (this.TabSelectedIndex == 5)
                            {
                                ClassroomPerformanceViewModel.Instance.Initializetion(CourseID);
                                return;
                            }
                            if (this.TabSelectedIndex != 0)
                            {
                                //加载全部活动
                                this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);

                                switch (this.TabSelectedIndex)
                                {
                                    case 1:
                                        {
                                            //加载实训任务   
                                            this.Initializetion(this.CourseID, ActivityTypeEnum.Task);
                                            break;
                                        }
                                    case 2:
                                        {
                                            //加载签到通知
                                            this.Initializetion(this.CourseID, ActivityTypeEnum.SignInRecord);
                                            break;
                                        }
                                    case 3:
                                        {
                                            //加载测试练习  
                                            this.Initializetion(this.CourseID, ActivityTypeEnum.Exam);
                                            break;
                                        }
                                    case 4:
                                        {
                                            //加载问卷投票  
                                            this.Initializetion(this.CourseID, ActivityTypeEnum.Report);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                //加载全部活动
                                this.Initializetion(this.CourseID, ActivityTypeEnum.ActivityList);
                            }
                        }));
                }
                return this._keyBoardRefreshCommand;
            }
        }
        #endregion
    }
    /// <summary>
    /// 对于活动试图模型选择事件处理参数
    /// </summary>
    public class OnSelectedEventHandlerArgs : EventArgs
    {
        public int TotalCount;
    }

    /// <summary>
    /// 对于活动列表加载完成事件处理参数
    /// </summary>
    public class OnLoadedEventHandlerArgs : EventArgs
    {
        public int TotalCount;
    }
}
