/*
 * Shows one course's per-task results for the logged-in student, both as a score trend chart and
 * as a list that fills in row by row. Loading starts either when the constructor finds a course id
 * on the login user or when a course is broadcast under the "StuSelectedCourse" token. Both paths
 * set Cource and call InitData. InitData fetches the records once, builds the chart from them
 * synchronously, then starts a background task that clears and refills CourseCollection through
 * the UI dispatcher. The loadVersion counter ties every queued UI callback to the load that
 * started it, so a newer load stops an older one from changing the list.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using LiveCharts;
using LiveCharts.Wpf;
using System.Threading.Tasks;
using System.Threading;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 学员汇总页
    /// </summary>
    public class StuCollectionTestViewModel : ViewModelBase
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public StuCollectionTestViewModel()
        {
            // Captures the UI thread's dispatcher; every DispatcherHelper.CheckBeginInvokeOnUI
            // call below depends on this having run on that thread.
            DispatcherHelper.Initialize();

            // Course choices made elsewhere arrive here; the handler copies them into Cource and
            // reloads.
            Messenger.Default.Register<CourseHeaderModel>(this, "StuSelectedCourse", StuSelectedCourse);

            //报表
            ReportItems.Add(new CodeNamePair() { Code = "Chart", Name = "图表样式" });
            // Both options must be added before the next line, since First throws on an empty
            // collection; choosing "Chart" first makes the chart visible from the start.
            ReportItems.Add(new CodeNamePair() { Code = "List", Name = "列表样式" });
            CheckedReport = ReportItems.First();

            Cource = new CourseHeaderModel();
            // An id below 1 means no course is known yet, so nothing is loaded and Cource keeps
            // its blank values until a "StuSelectedCourse" message arrives.
            if (Globals.LoginUser.CourseId >= 1)
            {
                Cource.Id = Globals.LoginUser.CourseId;
                Cource.Title = Globals.LoginUser.CourseName;
                //获取数据
                InitData();
            }
            
        }

        private CourseHeaderModel cource;
        
        /// <summary>
        /// The Visibility fields start at the enum default, Visible, until a load sets them.
        /// </summary>
        private Visibility loadingVisibility;

        private Visibility nullVisibility;

        private Visibility checkedChartVisibility;

        public CourseHeaderModel Cource
        {
            get { return cource; }
            set
            {
                cource = value;
                RaisePropertyChanged(() => Cource);
            }
        }

        /// <summary>
        /// 图表样式可见性
        /// </summary>
        public Visibility CheckedChartVisibility
        {
            get { return checkedChartVisibility; }
            set
            {
                checkedChartVisibility = value;
                RaisePropertyChanged(() => CheckedChartVisibility);
            }
        }

        private CodeNamePair checkedReport = new CodeNamePair();

        /// <summary>
        /// 已选报表类型
        /// </summary>
        public CodeNamePair CheckedReport
        {
            get { return checkedReport; }
            set
            {
                checkedReport = value;
                RaisePropertyChanged(() => CheckedReport);

                // Only the code "Chart" shows the chart; any other code, such as "List", collapses
                // it.
                CheckedChartVisibility = CheckedReport.Code == "Chart" ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private ObservableCollection<CodeNamePair> reportItems = new ObservableCollection<CodeNamePair>();

        /// <summary>
        /// 报表类型
        /// </summary>
        public ObservableCollection<CodeNamePair> ReportItems
        {
            get { return reportItems; }
            set
            {
                reportItems = value;
                RaisePropertyChanged(() => ReportItems);
            }
        }

        private ObservableCollection<ResultCourseModel> courseCollection = new ObservableCollection<ResultCourseModel>();

        /// <summary>
        /// 课程集合
        /// </summary>
        public ObservableCollection<ResultCourseModel> CourseCollection
        {
            get { return courseCollection; }
            set
            {
                courseCollection = value;
                RaisePropertyChanged(() => CourseCollection);
            }
        }

        /// <summary>
        /// 加载动画可见性
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return loadingVisibility; }
            set
            {
                loadingVisibility = value;
                RaisePropertyChanged(() => LoadingVisibility);
            }
        }

        /// <summary>
        /// 暂无数据提示可见性
        /// </summary>
        public Visibility NullVisibility
        {
            get { return nullVisibility; }
            set
            {
                nullVisibility = value;
                RaisePropertyChanged(() => NullVisibility);
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private int loadVersion;
        /// <summary>
        /// Each call takes a new version number, and callbacks from an earlier call compare theirs
        /// with loadVersion and drop out. For example, if call 1 is still queuing rows when a
        /// course switch raises loadVersion to 2, call 1 adds nothing further. The fetch and the
        /// chart build run on the calling thread; only the list filling runs on a worker.
        /// </summary>
        private void InitData()
        {
            int version = ++loadVersion;
            ResultCore core = new ResultCore();
            //获取数据
            var scores = core.GetExecAnalysis_Stu(Cource.Id.ToString());

            #region 初始化图表数据

            // The chart is rebuilt in full before the list starts, so it already shows the new
            // course while the list is still filling.
            InitChartData(scores);

            #endregion

            #region 初始化列表数据

            //列表样式
            Task.Factory.StartNew(() =>
            {
                //更新UI
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Queued ahead of this task's row additions, so the previous course's rows are
                    // gone before the first new row appears.
                    if (version != loadVersion) return;
                    LoadingVisibility = Visibility.Visible;
                    NullVisibility = Visibility.Collapsed;
                    CourseCollection.Clear();
                });

                foreach (var score in scores)
                {
                    // Checked on the worker so an outdated load stops queuing rows instead of
                    // running through the whole list.
                    if (version != loadVersion) break;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Checked again on the UI thread, because the version may change between
                        // queuing this callback and running it.
                        if (version != loadVersion) return;
                        // Dates are shown as yyyy/MM/dd, and each record's RadarMap value is
                        // turned into its string form and parsed as JSON into a RadarMap.
                        CourseCollection.Add(new ResultCourseModel()
                        {
                            TaskId = score.Id,
                            TaskName = score.TaskTitle,
                            TaskType = score.TaskType,
                            AgvScore = score.Score,
                            TaskDate = score.CreateTime.ToString("yyyy/MM/dd"),
                            RadarMap = JsonConvert.DeserializeObject<RadarMap>(score.RadarMap.ToString())
                        });

                        // The loading indicator goes away as soon as the first row appears rather
                        // than at the end.
                        if (LoadingVisibility == Visibility.Visible && CourseCollection.Count >= 1)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                        }
                    });

                    // The 20 ms pause paces the rows so they appear one after another; 50 records
                    // take about one second to list.
                    Thread.Sleep(20);
                }

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Runs after every row callback queued by this task, so Count reflects the
                    // finished load; an empty result swaps the loading indicator for the no-data
                    // hint.
                    if (version == loadVersion && CourseCollection.Count <= 0)
                    {
                        LoadingVisibility = Visibility.Collapsed;
                        NullVisibility = Visibility.Visible;
                    }
                });
            });

            #endregion
        }

        /// <summary>
        /// 课程绑定事件
        /// </summary>
        /// <param name="model"></param>
        private void StuSelectedCourse(CourseHeaderModel model)
        {
            // Cource is updated in place, so the same instance stays bound, and its new Id is then
            // used by the reload.
            Cource.Id = model.Id;
            Cource.Title = model.Title;
            //获取数据
            InitData();
        }

        private RelayCommand _switchCourseCommand;

        public RelayCommand SwitchCourseCommand
        {
            get
            {
                // Created on first read and reused; it sends this view model under
                // "StuChoiceCourse" to ask for the course list.
                return _switchCourseCommand
                    ?? (_switchCourseCommand = new RelayCommand(() =>
                    {
                        //显示课程列表清单
                        Messenger.Default.Send<object>(this, "StuChoiceCourse");
                    }));
            }
            set
            {
                _switchCourseCommand = value;
            }
        }

        private RelayCommand<ResultCourseModel> _viewItemCommand;

        public RelayCommand<ResultCourseModel> ViewItemCommand
        {
            get
            {
                return _viewItemCommand
                    ?? (_viewItemCommand = new RelayCommand<ResultCourseModel>(p =>
                    {
                        //显示列表汇总
                        Messenger.Default.Send<int>(2, "StuChoiceTestCollection");
                        // Sent after the int 2 on "StuChoiceTestCollection", so receivers get that
                        // switch before the selected row.
                        Messenger.Default.Send<ResultCourseModel>(p, "StuControlCollection");
                    }));
            }
            set
            {
                _viewItemCommand = value;
            }
        }

        /// <summary>
        /// X轴位置
        /// </summary>
        private double _xPointer;

        public double XPointer
        {
            get { return _xPointer; }
            set
            {
                _xPointer = value;
                // Raised by name string rather than by expression, so renaming the property also
                // requires changing this string.
                RaisePropertyChanged("XPointer");
            }
        }

        /// <summary>
        /// Y轴位置
        /// </summary>
        private double _yPointer;

        public double YPointer
        {
            get { return _yPointer; }
            set
            {
                _yPointer = value;
                RaisePropertyChanged("YPointer");
            }
        }

        private ChartValues<int> chartValues;

        /// <summary>
        /// 图表分数走势链接图序列
        /// </summary>
        public ChartValues<int> ChartValues
        {
            get { return chartValues; }
            set
            {
                chartValues = value;
                RaisePropertyChanged(() => ChartValues);
            }
        }

        /// <summary>
        /// 坐标轴分片
        /// </summary>
        public Func<double, string> Formatter { get; set; }

        /// <summary>
        /// 坐标模板
        /// </summary>
        public Func<ChartPoint, string> LabelPoint { get; set; }

        /// <summary>
        /// 坐标标签(X轴)
        /// </summary>
        public IList<string> Labels { get; set; }

        /// <summary>
        /// 初始化图表数据
        /// </summary>
        private void InitChartData(List<DallaVel.Model.RecordItemModel> items)
        {
            // New ChartValues and Labels instances replace the old ones on each load, so no values
            // from a previous course remain.
            ChartValues = new ChartValues<int>();
            Labels = new List<string>();
            foreach (var score in items)
            {
                // Each score becomes an int point and is paired by position with its task title as
                // the X label, so point 0 and label 0 belong to the same record.
                ChartValues.Add(Convert.ToInt32(score.Score));
                Labels.Add(score.TaskTitle);
            }
            // Both pointer values are reset on every load.
            XPointer = -5;
            YPointer = 0;
            // N2 gives two decimals with group separators for the current culture, e.g. 1234.5
            // becomes 1,234.50 in en-US; a point's label is its Y value followed by 分, e.g. 88分.
            Formatter = val => String.Format("{0:N2}", val);
            LabelPoint = p => p.Y + "分";
            // Labels and Formatter have no notifying setters, so the view learns of the new
            // instances only through these explicit notifications.
            RaisePropertyChanged(() => Labels);
            RaisePropertyChanged(() => Formatter);
        }
    }
}
