/*
 * Presents a student's per-task exam results for one course as a chart series and as a list, and a
 * display-mode choice switches between the two. The course comes either from the logged-in user at
 * construction or from a StuSelectedCourse message, and both paths end in InitData. InitData
 * fetches the scores synchronously and fills the chart at once. It then feeds the list from a
 * background task that posts each row to the UI thread. A version counter shared by those posted
 * callbacks stops an older load from touching the list once a newer one has begun. Picking a row
 * passes it by message to the task analysis view model.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.Model;
using LiveCharts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 学员成绩综合分析
    /// </summary>
    public class StuCollectionExamViewModel : ViewModelBase
    {
        CourseHeaderModel cource;
        public CourseHeaderModel Cource
        {
            get
            {
                return cource;
            }
            set
            {
                cource = value;
                RaisePropertyChanged(() => Cource);
            }
        }
        #region ComboBox 控件显示值事件 
        /// <summary>
        /// 图表和列表的显示与隐藏切换
        /// </summary>
        Visibility checkedChartVisibility;
        public Visibility CheckedChartVisibility
        {
            get
            {
                return checkedChartVisibility;
            }
            set
            {
                checkedChartVisibility = value;
                RaisePropertyChanged(() => CheckedChartVisibility);
            }
        }
        CodeNamePair checkedReport = new CodeNamePair();
        /// <summary>
        /// 显示模式(图表/列表)
        /// </summary>
        public CodeNamePair CheckedReport
        {
            get
            {
                return checkedReport;
            }
            set
            {
                checkedReport = value;
                RaisePropertyChanged(() => CheckedReport);
                // Only the code "Chart" makes the chart visible; "List" or any other code
                // collapses it, so the view shows one presentation at a time.
                CheckedChartVisibility = CheckedReport.Code == "Chart" ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        ObservableCollection<CodeNamePair> reportItems = new ObservableCollection<CodeNamePair>();
        public ObservableCollection<CodeNamePair> ReportItems
        {
            get
            {
                return reportItems;
            }
            set
            {
                reportItems = value;
                RaisePropertyChanged(() => ReportItems);
            }
        }
        #endregion   

        ObservableCollection<ResultCourseModel> courseCollection = new ObservableCollection<ResultCourseModel>();
        public ObservableCollection<ResultCourseModel> CourseCollection
        {
            get
            {
                return courseCollection;
            }
            set
            {
                courseCollection = value;
                RaisePropertyChanged(() => CourseCollection);
            }
        }

        /// <summary>
        /// Shown while rows are being streamed in, and hidden once the first row lands or the load
        /// finishes.
        /// </summary>
        Visibility loadingVisibility;
        public Visibility LoadingVisibility
        {
            get
            {
                return loadingVisibility;
            }
            set
            {
                loadingVisibility = value;
                RaisePropertyChanged(() => LoadingVisibility);
            }
        }
        /// <summary>
        /// Made visible only when a finished load produced no rows.
        /// </summary>
        Visibility nullVisibility;
        public Visibility NullVisibility
        {
            get
            {
                return nullVisibility;
            }
            set
            {
                nullVisibility = value;
                RaisePropertyChanged(() => NullVisibility);
            }
        }

        /// <summary>
        /// 学员个人分配课程中的考核及总得分
        /// </summary>
        int loadVersion;
        /// <summary>
        /// Each call increments loadVersion and captures the new value. Every UI callback compares
        /// its captured version with the current one and returns early if a later call has started,
        /// so rows from two loads never mix. For example, a load holding version 3 stops adding
        /// rows once a new course selection moves loadVersion to 4.
        /// </summary>
        void InitData()
        {
            ResultCore resultCore = new ResultCore();
            int version = ++loadVersion;
            // Fetched on the calling thread before the task starts, so the chart is filled from
            // the same list before any row appears.
            List<veldaza.DallaVel.Model.RecordItemModel> scores = resultCore.GetExamAnalysis_Stu(Cource.Id.ToString());
            InitChartData(scores);

            // CheckBeginInvokeOnUI queues work in order, so the clear runs before the row
            // additions and the final step runs after them.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (version != loadVersion) return;
                    LoadingVisibility = Visibility.Visible;
                    NullVisibility = Visibility.Collapsed;
                    CourseCollection.Clear();
                });
                // Each row is posted separately, with a 20 ms pause between posts, so rows appear
                // one at a time rather than in one batch.
                foreach (veldaza.DallaVel.Model.RecordItemModel score in scores)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (version != loadVersion) return;
                        // RadarMap is turned into text and parsed as JSON. The date is kept as a
                        // yyyy/MM/dd string, which the task view parses back.
                        var result = new ResultCourseModel
                        {
                            TaskName = score.TaskTitle,
                            TaskType = score.TaskType,
                            AgvScore = score.Score,
                            TaskDate = score.CreateTime.ToString("yyyy/MM/dd"),
                            RadarMap = JsonConvert.DeserializeObject<RadarMap>(score.RadarMap.ToString())
                        };
                        CourseCollection.Add(result);

                        // The loading indicator is hidden as soon as the first row is in, not at
                        // the end.
                        if (LoadingVisibility == Visibility.Visible)
                        {
                            if (CourseCollection.Count >= 1) LoadingVisibility = Visibility.Collapsed;
                        }
                    });             
                    Thread.Sleep(20);
                }
                // Queued after every row callback; an empty score list ends here with the
                // empty-state element shown.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (version != loadVersion) return;
                    LoadingVisibility = Visibility.Collapsed;
                    if (CourseCollection.Count <= 0)
                        NullVisibility = Visibility.Visible;
                });
            });
        }
        /// <summary>
        /// Copies the chosen course into the existing Cource object instead of replacing it, so the
        /// Cource setter's notification is not raised. It then reloads.
        /// </summary>
        void StuSelectedCourse(CourseHeaderModel model)
        {
            Cource.Id = model.Id;
            Cource.Title = model.Title;
            InitData();
        }
        /// <summary>
        /// 学员成绩综合分析
        /// </summary>
        public StuCollectionExamViewModel()
        {
            // Must run before any CheckBeginInvokeOnUI call, because it captures the current
            // thread's dispatcher, which those calls post to.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            Messenger.Default.Register<CourseHeaderModel>(this, "StuSelectedCourse", StuSelectedCourse);

            ReportItems.Add(new CodeNamePair { Code = "Chart", Name = "图表样式" });
            ReportItems.Add(new CodeNamePair { Code = "List", Name = "列表样式" });
            // Selecting the first item, Chart, through the setter makes the chart visible from the
            // start.
            CheckedReport = ReportItems.First();


            Cource = new CourseHeaderModel();
            // A CourseId of 1 or more loads immediately. Otherwise StuChoiceCourse is broadcast,
            // and loading waits for a StuSelectedCourse message.
            if (Globals.LoginUser.CourseId >= 1)
            {
                Cource.Id = Globals.LoginUser.CourseId;
                Cource.Title = Globals.LoginUser.CourseName;

                InitData();
            }
            else
            {
                Messenger.Default.Send<object>(this, "StuChoiceCourse");
            }

        }

        RelayCommand _switchCourseCommand;
        public RelayCommand SwitchCourseCommand
        {
            get
            {
                // When no command has been assigned, each read of the getter builds a new command,
                // which only broadcasts StuChoiceCourse.
                return _switchCourseCommand ?? new RelayCommand(() =>
                {
                    Messenger.Default.Send<object>(this, "StuChoiceCourse");
                });
            }
            set
            {
                _switchCourseCommand = value;
            }
        }


        RelayCommand<ResultCourseModel> _viewItemCommand;
        public RelayCommand<ResultCourseModel> ViewItemCommand
        {
            get
            {
                return _viewItemCommand ?? new RelayCommand<ResultCourseModel>(
                    p =>
                    {
                        // The view-switch message carrying 2 goes first. The row follows on
                        // StuControlCollection, where the task analysis view model builds its
                        // breadcrumb and radar chart from it.
                        Messenger.Default.Send(2, "StuChoiceExamCollection");
                        Messenger.Default.Send(p, "StuControlCollection");
                    });
            }
            set
            {
                _viewItemCommand = value;
            }
        }


        #region 显示图表
        private ChartValues<int> chartValues;
        public ChartValues<int> ChartValues
        {
            get { return chartValues; }
            set
            {
                chartValues = value;
                RaisePropertyChanged(() => ChartValues);
            }
        }
        public Func<double, string> Formatter { get; set; }
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public IList<string> Labels { get; set; }
        private double _xPointer;
        public double XPointer
        {
            get { return _xPointer; }
            set
            {
                _xPointer = value;
                RaisePropertyChanged("XPointer");
            }
        }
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
        /// <summary>
        /// Rebuilds the chart series and the task-title labels in score order. Each score is
        /// converted to int by Convert.ToInt32, so the chart holds whole numbers. Labels has no
        /// notifying setter, so it is raised by hand.
        /// </summary>
        void InitChartData(List<veldaza.DallaVel.Model.RecordItemModel> items)
        {
            ChartValues = new ChartValues<int>();
            Labels = new List<string>();
            foreach (var item in items)
            {
                ChartValues.Add(Convert.ToInt32(item.Score));
                Labels.Add(item.TaskTitle);
            }
            RaisePropertyChanged(() => Labels);

            XPointer = -5;
            YPointer = 0;
            // Axis values show two decimals, and point labels show the Y value followed by the 分
            // suffix.
            Formatter = value => value.ToString("N2");
            LabelPoint = p => p.Y + "分";
        }
        #endregion
    }
}
