/*
 * Backs one paged list of teaching activities for a single course and activity type, with a status
 * filter and create commands. The constructor fills the status filter and then selects its
 * null-key entry, and that assignment already starts the first load. Later changes to PageIndex or
 * TaskProcessType reload the list too. InitActivity runs the service query on a separate task and
 * marshals the result onto the UI dispatcher. There the list is rebuilt and each row's edit,
 * delete, publish and refresh events are wired back to InitActivity. The create commands open
 * modal windows and reload the list after a successful save.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.Course;
using veldaza.DallaVel.WPF.View;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication.Services;
using ActivityTypeEnum = veldaza.DallaVel.Model.WebModel2.MyCourse.ActivityTypeEnum;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    /// <summary>
    /// View model for one activity tab. courseId and activityTypeEnum are fixed by the two-argument
    /// constructor and drive every query and create dialog. The parameterless constructor leaves
    /// courseId at 0 and the type at ActivityList.
    /// </summary>
    public class TeachingActivityItemViewModel : BaseViewModel
    {
        #region 微云课对接服务
        /// <summary>
        /// Service client shared by every load this instance starts; results come back through the
        /// callback passed to GetEducationActivityPage.
        /// </summary>
        VECMyCourseGroupActivityServices vecMyCourseGroupActivityServices = new VECMyCourseGroupActivityServices();
        #endregion

        /// <summary>
        /// 当前课程信息
        /// </summary>
        private int courseId { get; set; }

        /// <summary>
        /// Defaults to ActivityList, for which CreateActivity has no case, so that command opens
        /// nothing until the constructor sets another type.
        /// </summary>
        private ActivityTypeEnum activityTypeEnum { get; set; } = ActivityTypeEnum.ActivityList;

        /// <summary>
        /// Shows the general create button. The constructor collapses it for Exam and shows
        /// CreateExrciseVisivility instead, so one of the two buttons is visible at a time.
        /// </summary>
        private Visibility _createVisivility = Visibility.Visible;

        public Visibility CreateVisivility
        {
            get { return _createVisivility; }
            set
            {
                _createVisivility = value;
                this.RaisePropertyChanged("CreateVisivility");
            }
        }

        private Visibility _createExrciseVisivility = Visibility.Collapsed;

        public Visibility CreateExrciseVisivility
        {
            get { return _createExrciseVisivility; }
            set
            {
                _createExrciseVisivility = value;
                this.RaisePropertyChanged("CreateExrciseVisivility");
            }
        }
        /// <summary>
        /// Rows per page, sent unchanged to the service. Changing it does not reload by itself; the
        /// new size applies from the next InitActivity.
        /// </summary>
        private int pageSize = 10;
       
        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                this.RaisePropertyChanged("PageSize");
            }
        }

        private int pageIndex = 0;
        
        /// <summary>
        /// Setting PageIndex always reloads, even when the value is unchanged. InitActivity treats
        /// it as one-based: 3 requests zero-based page 2, while 0 is sent as 0, so 0 and 1 both
        /// fetch the first page.
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                pageIndex = value; 
                this.RaisePropertyChanged("PageIndex");
                this.InitActivity();
            }
        }

        private int totalCount = 0;
        
        /// <summary>
        /// Total row count reported by the service for the current filter. It is set only after the
        /// rows have been replaced.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }

        private ObservableCollection<KeyValuePair> taskProcessTypes = new ObservableCollection<KeyValuePair>();
        
        /// <summary>
        /// Filter choices. The entry with a null Key means no status filter; the others hold status
        /// numbers 0, 1 and 2 as strings, which InitActivity parses.
        /// </summary>
        public ObservableCollection<KeyValuePair> TaskProcessTypes
        {
            get { return taskProcessTypes; }
            set
            {
                taskProcessTypes = value;
                this.RaisePropertyChanged("TaskProcessTypes");
            }
        }

        private KeyValuePair taskProcessType = new KeyValuePair();

        /// <summary>
        /// Selecting an entry reloads the list with that status. Assigning null still stores and
        /// announces the value but skips the reload.
        /// </summary>
        public KeyValuePair TaskProcessType
        {
            get { return this.taskProcessType; }
            set
            {
                this.taskProcessType = value;
                this.RaisePropertyChanged("TaskProcessType");
                if (this.taskProcessType != null)
                {
                    this.InitActivity();
                }
            }
        }

        /// <summary>
        /// 活动列表
        /// </summary>
        private ObservableCollection<DataGridActivityControlViewModel> activityViewModels = new ObservableCollection<DataGridActivityControlViewModel>();

        /// <summary>
        /// Rows of the current page. InitActivity clears and refills this same collection rather
        /// than replacing it, so bindings keep the same instance.
        /// </summary>
        public ObservableCollection<DataGridActivityControlViewModel> ActivityViewModels
        {
            get { return this.activityViewModels; }
            set
            {
                this.activityViewModels = value;
                this.RaisePropertyChanged("ActivityViewModels");
            }
        }

        /// <summary>
        /// Leaves courseId at 0, the type at ActivityList and the filter list empty; no load is
        /// started.
        /// </summary>
        public TeachingActivityItemViewModel()
        {

        }

        /// <summary>
        /// Order matters here: courseId and the type must be stored before TaskProcessType is
        /// assigned, because that assignment runs InitActivity with these values.
        /// </summary>
        public TeachingActivityItemViewModel(int courseId, ActivityTypeEnum activityType)
        {
            this.courseId = courseId;
            this.activityTypeEnum = activityType;
            if (activityType == ActivityTypeEnum.Exam)
            {
                this.CreateVisivility = Visibility.Collapsed;
                this.CreateExrciseVisivility = Visibility.Visible;
            }
            else
            {
                this.CreateVisivility = Visibility.Visible;
                this.CreateExrciseVisivility = Visibility.Collapsed;
            }

            this.TaskProcessTypes.Clear();
            this.TaskProcessTypes.Add(new KeyValuePair() { Value = "全部", Key = null });
            this.TaskProcessTypes.Add(new KeyValuePair() { Value = "未开始", Key = 0.ToString() });
            this.TaskProcessTypes.Add(new KeyValuePair() { Value = "已开始", Key = 1.ToString() });
            this.TaskProcessTypes.Add(new KeyValuePair() { Value = "已结束", Key = 2.ToString() });
            // Assigning through the property starts the first load with status null;
            // FirstOrDefault finds the entry added just above.
            this.TaskProcessType = this.TaskProcessTypes.FirstOrDefault(x => x.Value == "全部");
        }

        /// <summary>
        /// 初始化活动
        /// </summary>
        public void InitActivity()
        {
            // The wait indicator stays visible until the result callback collapses it on the UI
            // thread.
            this.IsWaitVisibility = Visibility.Visible;
            // 状态
            int? status = null;

            // A null Key means all statuses; otherwise, for example, Key "1" becomes status 1. Key
            // must be an integer string, since int.Parse throws on anything else.
            if (this.TaskProcessType.Key != null)
            {
                status = int.Parse(this.TaskProcessType.Key);
            }
            // The service call starts on a separate task, so the callback may run off the UI
            // thread; every collection change is therefore pushed back through the dispatcher.
            System.Threading.Tasks.TaskFactory tf = new System.Threading.Tasks.TaskFactory();
            tf.StartNew(new Action(() =>
            {
                /*获取列表数据*/
                vecMyCourseGroupActivityServices.GetEducationActivityPage(
                    courseId,
                    this.activityTypeEnum,
                    this.PageIndex < 1 ? pageIndex : PageIndex - 1,
                    this.PageSize,
                    status,
                    action: (GetEducationActivityPageOutputModel result) =>
                    {
                        var model = result;
                        // Dispatcher.Invoke blocks the calling thread until this UI update
                        // finishes. The ObservableCollection is bound by WPF, so it must be
                        // changed on the UI thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            /*清理原有数据*/
                            this.ActivityViewModels.Clear();
                            // Each row is a new DataGridActivityControlViewModel whose four events
                            // all lead back to InitActivity. Any row action therefore reloads the
                            // current page with the current filter.
                            foreach (var activity in model.Models)
                            {
                                DataGridActivityControlViewModel viewModel = new DataGridActivityControlViewModel(activity);
                                viewModel.onEdit += DataGridActivityControlViewModel_onEdit;
                                viewModel.onDelete += DataGridActivityControlViewModel_onDelete;
                                viewModel.onPublish += DataGridActivityControlViewModel_onPublish;
                                viewModel.onRefreshList += DataGridActivityControlViewModel_onRefreshList;
                                this.ActivityViewModels.Add(viewModel);
                            }
                            // Count comes from the service and may exceed the rows on this page;
                            // for example, 23 activities with PageSize 10 give 10 rows and
                            // TotalCount 23.
                            this.TotalCount = model.Count;
                            this.IsWaitVisibility = Visibility.Collapsed;
                        }));
                    });
            }));
        }
        /// <summary>
        /// The refresh, publish, delete and edit handlers all do the same thing: reload the current
        /// page.
        /// </summary>
        private void DataGridActivityControlViewModel_onRefreshList(object sender, EventArgs e)
        {
            this.InitActivity();
        }

        private void DataGridActivityControlViewModel_onPublish(object sender, EventArgs e)
        {
            this.InitActivity();
        }

        private void DataGridActivityControlViewModel_onDelete(object sender, EventArgs e)
        {
            this.InitActivity();
        }

        private void DataGridActivityControlViewModel_onEdit(object sender, EventArgs e)
        {
            this.InitActivity();
        }
        #region 创建活动命令
        /// <summary>
        /// 创建活动命令
        /// </summary>
        private veldaza.DallaVel.WPF.Control.RelayCommand _createActivity = null;
        /// <summary>
        /// Lazily builds one RelayCommand and reuses it. The action branches on the type fixed at
        /// construction; ActivityList and any other unlisted type fall through the switch and open
        /// nothing.
        /// </summary>
        public ICommand CreateActivity
        {
            get
            {
                if (this._createActivity == null)
                {
                    this._createActivity = new veldaza.DallaVel.WPF.Control.RelayCommand(
                        new System.Action<object>((object param) =>
                        {
                            switch (this.activityTypeEnum)
                            {
                                case ActivityTypeEnum.Task:
                                    {
                                        // Task creation opens a modal dialog. The list reloads
                                        // only when DialogResult is true; false, or null when
                                        // closed without setting it, leaves the list as it is.
                                        CreateTrainingTaskWindow createTrainingTaskWindow = new CreateTrainingTaskWindow();
                                        createTrainingTaskWindow.ShowDialog();
                                        if (createTrainingTaskWindow.DialogResult != null && createTrainingTaskWindow.DialogResult == true)
                                        {
                                            this.InitActivity();
                                        }
                                        break;
                                    }
                                case ActivityTypeEnum.Exam:
                                    {
                                        // Exam creation opens the test window in 手动组卷 mode with id
                                        // 0, owned by Globals.mainWindowNew and centred on it.
                                        // Success is read from the window's result field rather
                                        // than from DialogResult.
                                        veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.CreateTestAndExerciseWindow CreateTestAndExercise = new veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.CreateTestAndExerciseWindow(CreateTestMode.手动组卷, this.courseId, 0);
                                        {
                                            CreateTestAndExercise.Owner = Globals.mainWindowNew;
                                            CreateTestAndExercise.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                        }
                                        CreateTestAndExercise.ShowDialog();
                                        //判断是否保存成功
                                        if (CreateTestAndExercise.result)
                                        {
                                             //加载数据
                                            this.InitActivity();

                                        }
                                        break;
                                    }
                                // Report creation also reads success from the result field, but
                                // the window is owned by Application.Current.MainWindow and
                                // centred on screen.
                                case ActivityTypeEnum.Report:
                                    {
                                        //创建问比调查表
                                        CreateReportWindow createReportWindow = new CreateReportWindow(courseId, 0);
                                        createReportWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                        createReportWindow.Owner = Application.Current.MainWindow;
                                        createReportWindow.ShowDialog();
                                        if (createReportWindow.result)
                                        {
                                            this.InitActivity();
                                        }
                                        break;
                                    }
                                // Homework creation, like sign-in below, reloads only when
                                // DialogResult is true; neither window is given an owner here.
                                case ActivityTypeEnum.Homework:
                                    {
                                        CreateHomeworkWindow createHomeworkTaskWindow = new CreateHomeworkWindow(courseId, 0);
                                        createHomeworkTaskWindow.ShowDialog();
                                        if (createHomeworkTaskWindow.DialogResult != null && createHomeworkTaskWindow.DialogResult == true)
                                        {
                                            this.InitActivity();
                                        }
                                        break;
                                    }
                                case ActivityTypeEnum.SignInRecord:
                                    {
                                        CreateSignRecordWindow createhomeworkWindow = new CreateSignRecordWindow(courseId);
                                        createhomeworkWindow.ShowDialog();

                                        if (createhomeworkWindow.DialogResult != null && createhomeworkWindow.DialogResult == true)
                                        {
                                            this.InitActivity();
                                        }
                                        break;
                                    }
                            }
                        }));
                }
                return this._createActivity;
            }
        }
        #endregion

        #region 创建测试练习命令
        /// <summary>
        /// 创建测试练习命令
        /// </summary>
        private veldaza.DallaVel.WPF.Control.RelayCommand _createTestExercise = null;
        /// <summary>
        /// Opens the test window in the mode given by the command parameter, converted with
        /// Convert.ToInt32. For example, a parameter of "2" or 2 becomes (CreateTestMode)2, and a
        /// null parameter converts to 0. A parameter that cannot be converted throws before any
        /// window opens.
        /// </summary>
        public ICommand CreateTestExercise
        {
            get
            {
                if (this._createTestExercise == null)
                {
                    this._createTestExercise = new veldaza.DallaVel.WPF.Control.RelayCommand(
                        new System.Action<object>((object param) =>
                        {
                            CreateTestMode model = (CreateTestMode)Convert.ToInt32(param);
                            veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.CreateTestAndExerciseWindow CreateTestAndExercise = new  veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.CreateTestAndExerciseWindow(model, this.courseId, 0);
                            {
                                CreateTestAndExercise.Owner = Globals.mainWindowNew;
                                CreateTestAndExercise.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            }
                            // Reloads only when the window's result field is set after it closes.
                            CreateTestAndExercise.ShowDialog();
                            //判断是否保存成功
                            if (CreateTestAndExercise.result)
                            {
                                //加载数据
                                this.InitActivity();

                            }
                        }));
                }
                return this._createTestExercise;
            }
        }
        #endregion
    }
}
