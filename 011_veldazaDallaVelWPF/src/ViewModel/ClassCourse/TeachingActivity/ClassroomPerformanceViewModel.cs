/*
 * Backs the classroom-performance view of a course: it loads a ranked student list and, for the
 * selected student, a pie chart of score-report counts. Initializetion clears both collections and
 * fetches the ranking on a background task. It adds each student on the UI dispatcher and runs
 * SelectStudentReportCommand for the first student, which fetches that student's report in turn.
 * Two counters, _loadVersion and _reportVersion, tag each request so that results for a superseded
 * course or student are dropped when they arrive. CourseID is shared state: the report and
 * score-level commands read whatever value the last Initializetion stored.
 */
namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    using veldaza.DallaVel.WPF.Control;
    using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity;
    using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
    using LiveCharts;
    using LiveCharts.Defaults;
    using LiveCharts.Wpf;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    public class ClassroomPerformanceViewModel : BaseViewModel
    {
        #region 实例
        /// <summary>
        /// Backing field for the lazily created shared instance; the setter of Instance can replace
        /// it, and the next read after setting it to null builds a new one.
        /// </summary>
        public static ClassroomPerformanceViewModel _instance = null;
        
        /// <summary>
        /// 实例
        /// </summary>
        public static ClassroomPerformanceViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClassroomPerformanceViewModel();
                }

                return _instance;
            }
            set 
            {
                _instance = value;
            }
        } 
        #endregion

        #region 成员
        /// <summary>
        /// 课程ID
        /// </summary>
        private int CourseID{ get; set; }
        /// <summary>
        /// Incremented once per Initializetion; a ranking load writes to the collections only while
        /// its captured copy still equals this, so if loads 1 and 2 start in quick succession, load
        /// 1's results are ignored.
        /// </summary>
        private int _loadVersion = 0;
        /// <summary>
        /// Incremented once per student selection with Interlocked.Increment; chart updates from an
        /// older selection compare unequal and are skipped.
        /// </summary>
        private int _reportVersion = 0;
        private int _selectedStudentIndex = 0;
        /// <summary>
        /// ListBox选中的序号
        /// </summary>
        public int SelectedStudentIndex
        {
            get { return _selectedStudentIndex; }
            set {
                _selectedStudentIndex = value;
                RaisePropertyChanged("SelectedStudentIndex");
            }
        }

        /// <summary>
        /// 折线图显示
        /// </summary>
        private Visibility _lineVisibility = Visibility.Visible;
        /// <summary>
        /// 折线图显示
        /// </summary>
        public Visibility LineVisibility
        {
            get { return _lineVisibility; }
            set
            {
                _lineVisibility = value;
                RaisePropertyChanged("LineVisibility");
            }
        }
        /// <summary>
        /// 学生排名列表
        /// </summary>
        private ObservableCollection<CourseStudentsRankingModel> _courseStudentsRankingList = new ObservableCollection<CourseStudentsRankingModel>();
        /// <summary>
        /// 学生排名列表
        /// </summary>
        public ObservableCollection<CourseStudentsRankingModel> CourseStudentsRankingList
        {
            get { return _courseStudentsRankingList; }
            set { _courseStudentsRankingList = value; }
        }
        /// <summary>
        /// 选中学生
        /// </summary>
        private CourseStudentsRankingModel _selectedStudentRanking = null;
        /// <summary>
        /// 选中学生
        /// </summary>
        public CourseStudentsRankingModel SelectedStudentRanking
        {
            get { return _selectedStudentRanking; }
            set
            {
                _selectedStudentRanking = value;
                RaisePropertyChanged("SelectedStudentRanking");
            }
        }
        /// <summary>
        /// 成绩报告图表
        /// </summary>
        private SeriesCollection _studentScoreReportList = new SeriesCollection();
        /// <summary>
        /// 成绩报告图表
        /// </summary>
        public SeriesCollection StudentScoreReportList
        {
            get { return _studentScoreReportList; }
            set { _studentScoreReportList = value; }
        } 
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassroomPerformanceViewModel" /> class.
        /// 课堂表现模块
        /// </summary>
        public ClassroomPerformanceViewModel()
        {

        }

        /// <summary>
        /// 取Rule/GetCourseStudentsRanking 学生排名
        /// </summary>
        /// <param name="courseId">课程ID</param>
        public void Initializetion(int courseId)
        {
            // State is reset before the background fetch starts, so the view shows an empty list
            // and chart while loading.
            SelectedStudentRanking = null;
            CourseID = courseId;
            // Captures this load's number; every later write to the collections checks it first.
            int version = ++_loadVersion;
            CourseStudentsRankingList.Clear();
            StudentScoreReportList.Clear();

            Task.Factory.StartNew(() =>
            {
                // Index -1 clears the list selection until data arrives, and the no-data message
                // is hidden meanwhile.
                SelectedStudentIndex = -1;
                IsNoDataVisibility = Visibility.Collapsed;
                LineVisibility = Visibility.Visible;

                var dataList = GetDataList<IEnumerable<CourseStudentsRankingModel>>("GetCourseStudentsRanking", new string[] { CourseID.ToString(), "0" });
                // A null result or a newer load leaves the collections as they were cleared above.
                if (dataList != null && version == _loadVersion)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Checked again on the dispatcher because another Initializetion may have
                        // started while the fetch was running.
                        if (version != _loadVersion) return;
                        CourseStudentsRankingList.Clear();
                    }), null);
                    // Points the list at its first entry, matching the student whose report is
                    // requested next.
                    SelectedStudentIndex = 0;

                    // The first student's report is requested before the list is filled, so the
                    // chart load runs alongside the additions below; an empty result shows the
                    // no-data message and hides the chart instead.
                    if (dataList.Any())
                    {
                        //选中第一个学生
                        SelectStudentReportCommand.Execute(dataList.First());
                    }
                    else
                    {
                        IsNoDataVisibility = Visibility.Visible;
                        LineVisibility = Visibility.Collapsed;
                    }

                    // Ranks follow the order the service returns, starting at 1. Dispatcher.Invoke
                    // is synchronous, so each closure reads rank before it is incremented again:
                    // three students get 1, 2 and 3.
                    int rank = 0;

                    foreach (var item in dataList)
                    {
                        rank++;
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (version != _loadVersion) return;
                            // Each row gets the shared command, so clicking it selects that
                            // student and reloads the chart.
                            item.SelectStudentReportCommand = SelectStudentReportCommand;
                            item.Ranking = rank;
                            CourseStudentsRankingList.Add(item);
                        }), null);
                    }
                }
            });
        }


        private RelayCommand _selectStudentReportCommand = null;
        /// <summary>
        /// 选中学生
        /// </summary>
        public ICommand SelectStudentReportCommand
        {
            get
            {
                if (_selectStudentReportCommand == null)
                {
                    _selectStudentReportCommand = new RelayCommand((param) =>
                    {
                        // A null or non-ranking parameter does nothing; the current selection and
                        // chart stay as they are.
                        if (param == null) return;

                        CourseStudentsRankingModel studenModel = param as CourseStudentsRankingModel;
                        if (studenModel != null)
                        {
                            SelectedStudentRanking = studenModel;
                            // The returned value identifies this selection; later checks compare
                            // it with the field's current value.
                            int reportVersion = Interlocked.Increment(ref _reportVersion);
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // The chart is cleared at once, before the fetch, so the previous
                                // student's slices do not stay visible.
                                StudentScoreReportList.Clear();
                            }), null);

                            Task.Factory.StartNew(() =>
                            {
                                // Uses CourseID as it is when the task runs, together with the
                                // selected student's UserId.
                                var dataList = GetDataList<IEnumerable<GetCourseScoreReportOutput>>("GetCourseScoreReport", new string[] { CourseID.ToString(), studenModel.UserId.ToString() });
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Only the newest selection may clear or fill the chart; a
                                    // slower earlier request stops here.
                                    if (reportVersion != _reportVersion) return;
                                    StudentScoreReportList.Clear();
                                }), null);

                                if (dataList != null)
                                {
                                    foreach (var item in dataList)
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            if (reportVersion != _reportVersion) return;
                                            // Each report row becomes one pie slice holding its
                                            // Count, so rows A=3 and B=5 give two slices sized 3
                                            // and 5.
                                            StudentScoreReportList.Add(
                                                   new PieSeries
                                                   {
                                                       Title = item.Name,
                                                       Values = new ChartValues<ObservableValue> { new ObservableValue(item.Count) },
                                                       DataLabels = false
                                                   }
                                               );
                                        }), null);

                                    }
                                }
                            });
                        }
                    });
                }

                return _selectStudentReportCommand;
            }
        }


        private RelayCommand _setScoreLevelCommand = null;
        /// <summary>
        /// 设置查看优秀率、良好及格率
        /// </summary>
        public ICommand SetScoreLevelCommand
        {
            get
            {
                if (_setScoreLevelCommand == null)
                {
                    _setScoreLevelCommand = new RelayCommand((param) =>
                        {
                            // Opens a modal window for the current course; ShowDialog blocks this
                            // command until the window closes.
                            SetCourseScoreLevelWindow wd = new SetCourseScoreLevelWindow(CourseID);
                            wd.ShowDialog();
                        });
                }
                return _setScoreLevelCommand;
            }
        }
    }
}
