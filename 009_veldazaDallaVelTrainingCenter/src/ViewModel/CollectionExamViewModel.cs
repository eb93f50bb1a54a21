/*
 * Drives a WPF screen that shows exam results for one course as a chart or as a list, and exports
 * the list to an Excel file. A course id comes from the logged-in user at construction or from a
 * "SelectedCourse" message, and either path runs InitData. InitData fetches the per-task records
 * synchronously and feeds them to InitChartData, then a background task adds list rows one at a
 * time through the UI dispatcher. A version counter lets a newer load cancel an older one still in
 * flight. ExportScore writes whatever rows CourseCollection holds at that moment, so an export
 * made during a load contains only the rows added so far.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using NLog;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class CollectionExamViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        Logger logger = LogManager.GetCurrentClassLogger();
        private Visibility checkedChartVisibility;
        private Visibility loadingVisibility;
        private Visibility nullVisibility;
        /// <summary>
        /// Starts as an empty pair, and the constructor replaces it with the first report item
        /// before any binding reads it.
        /// </summary>
        private CodeNamePair checkedReport = new CodeNamePair();
        private CourseHeaderModel cource;
        private RelayCommand _outputScoreCommand;
        private RelayCommand _radioButtonCommand;
        private RelayCommand _switchCourseCommand;
        private RelayCommand<ResultCourseModel> _viewItemCommand;
        private ObservableCollection<ResultCourseModel> courseCollection = new ObservableCollection<ResultCourseModel>();
        private ObservableCollection<CodeNamePair> reportItems = new ObservableCollection<CodeNamePair>();
        public CollectionExamViewModel()
        {
            // Captures the dispatcher of the thread that builds this view model, so the
            // CheckBeginInvokeOnUI calls made later from the background load reach that thread.
            DispatcherHelper.Initialize();
            // Messages sent with the "SelectedCourse" token reload this view for the course they
            // carry.
            Messenger.Default.Register<CourseHeaderModel>(this, "SelectedCourse", SelectedCourse);

            ReportItems.Add(new CodeNamePair() { Code = "Chart", Name = "图表样式" });
            ReportItems.Add(new CodeNamePair() { Code = "List", Name = "列表样式" });
            // Setting this through the property, not the field, also sets CheckedChartVisibility,
            // so the chart view is the one shown first.
            CheckedReport = ReportItems.First();

            Cource = new CourseHeaderModel();
            try
            {
                // A course id below 1 means no course is set, so nothing loads and the collections
                // stay empty until a course is chosen.
                if (Globals.LoginUser.CourseId >= 1)
                {
                    Cource.Id = Globals.LoginUser.CourseId;
                    Cource.Title = Globals.LoginUser.CourseName;
                    InitData();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and the view model stays usable, with whatever state
                // it reached before the exception.
                logger.Error(ex.Message);
            }

        }
        /// <summary>
        /// 加载中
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
        /// 展示类型 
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
        /// <summary>
        /// 展示类型定义的选中项
        /// </summary>
        public CodeNamePair CheckedReport
        {
            get { return checkedReport; }
            set
            {
                // The value must not be null, because its Code is read just below to choose which
                // view is shown.
                checkedReport = value;
                this.RaisePropertyChanged(() => CheckedReport);

                // Only the code "Chart" shows the chart, and any other code, such as "List",
                // collapses it.
                CheckedChartVisibility = CheckedReport.Code == "Chart" ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public CourseHeaderModel Cource
        {
            get { return cource; }
            set
            {
                cource = value;
                RaisePropertyChanged(() => Cource);
            }
        }
        public ObservableCollection<ResultCourseModel> CourseCollection
        {
            get { return courseCollection; }
            set
            {
                courseCollection = value;
                RaisePropertyChanged(() => CourseCollection);
            }
        }
        public ObservableCollection<CodeNamePair> ReportItems
        {
            get { return reportItems; }
            set
            {
                reportItems = value;
                RaisePropertyChanged(() => ReportItems);
            }
        }
        public RelayCommand OutputScoreCommand
        {
            get
            {
                // Until a command is assigned through the setter, each get builds a new
                // RelayCommand around ExportScore.
                return _outputScoreCommand
                    ?? new RelayCommand(
                    () =>
                    {
                        ExportScore();
                    });
            }

            set
            {
                _outputScoreCommand = value;
            }
        }
        public RelayCommand RadioButtonCommand
        {
            get
            {
                return _radioButtonCommand
                    ?? new RelayCommand(
                    () =>
                    {
                    });
            }

            set
            {
                _radioButtonCommand = value;
            }
        }
        public RelayCommand SwitchCourseCommand
        {
            get
            {
                return _switchCourseCommand
                    ?? new RelayCommand(
                    () =>
                    {
                        // The view model itself goes out as the message under the "ChoiceCourse"
                        // token, and a course picked in response comes back through the
                        // "SelectedCourse" registration.
                        Messenger.Default.Send<object>(this, "ChoiceCourse");
                    });
            }

            set
            {
                _switchCourseCommand = value;
            }
        }
        public RelayCommand<ResultCourseModel> ViewItemCommand
        {
            get
            {
                return _viewItemCommand
                    ?? new RelayCommand<ResultCourseModel>(
                    p =>
                    {
                        // The task view is built on the first switch, and then takes the exam.
                        Messenger.Default.Send(2, View.MessengerMsg.ChoiceExamCollection);
                        // The clicked row goes out under the "ControlCollection" token, after the
                        // message that switches the view.
                        Messenger.Default.Send(p, "ControlCollection");
                    });
            }

            set
            {
                _viewItemCommand = value;
            }
        }

        /// <summary>
        /// 加载课程考试记录
        /// </summary>
        private int loadVersion;
        /// <summary>
        /// The version is incremented here on the calling thread, and every step queued below
        /// compares its own copy with loadVersion. For example, if a second course arrives while
        /// the first is still loading, loadVersion goes from 1 to 2. The first task then stops its
        /// loop, and any of its callbacks still in the dispatcher queue return without touching the
        /// collection.
        /// </summary>
        private void InitData()
        {
            int version = ++loadVersion;
            ResultCore resultCore = new ResultCore();
            //完成情况统计
            List<RecordCollectionModel> scores = resultCore.AnalysisRateScoreExam(Cource.Id.ToString());
            InitChartData(scores);

            Task.Factory.StartNew(() =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (version != loadVersion) return;
                    LoadingVisibility = Visibility.Visible; NullVisibility = Visibility.Collapsed;
                    // The list is cleared on the UI thread, and a stale version skips this step as
                    // well.
                    CourseCollection.Clear();
                });
                foreach (RecordCollectionModel score in scores)
                {
                    if (version != loadVersion) break;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (version != loadVersion) return;
                        ResultCourseModel task = new ResultCourseModel();
                        task.TaskId = score.VirExecId;
                        task.TaskName = score.TaskName;
                        task.TaskType = score.TaskType;
                        task.AgvScore = score.AverageScore;
                        // The rate is scaled to a whole percent with rounding, so 0.856 becomes
                        // 85.6 and then 86, which is shown as "86%".
                        task.StandardRate = Convert.ToInt32(score.ComplianceRate * 100);
                        task.StandardRateStr = task.StandardRate + "%";
                        // Records with no publish time show the placeholder text in place of a
                        // date.
                        task.TaskDate = score.PublishTime.HasValue ? score.PublishTime.Value.ToString("yyyy/MM/dd") : "未发布";

                        CourseCollection.Add(task);
                        //更改状态
                        if (LoadingVisibility == Visibility.Visible && CourseCollection.Count >= 1)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                        }
                    });
                    // The 20 ms pause between queued rows makes the list fill in visibly, one row
                    // at a time.
                    Thread.Sleep(20);
                }

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The empty-state indicator is shown only when the current load ends with no
                    // rows.
                    if (version == loadVersion && CourseCollection.Count <= 0)
                    {
                        LoadingVisibility = Visibility.Collapsed;
                        NullVisibility = Visibility.Visible;
                    }
                });
            });
        }
        private void ExportScore()
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "Microsoft Excel 2013|*.xlsx";
            dialog.FileName = "导出成绩-" + DateTime.Now.ToString("yyyy年MM月dd日HHmmss");
            dialog.DefaultExt = "xlsx";
            dialog.AddExtension = true;
            dialog.Title = "Save Excel";
            bool? result = dialog.ShowDialog();
            // A cancelled or dismissed dialog returns false or null, and in both cases nothing is
            // written.
            if (result == false || result == null)
            {
                return;
            }

            FileStream stream = null;
            try
            {
                // FileMode.Create overwrites a file that already exists at the chosen path.
                stream = new FileStream(dialog.FileName, FileMode.Create);
            }
            catch (IOException ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only IO and access errors are caught and shown to the user; any other exception
                // from opening the file propagates out of the command.
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
            using (stream)
            {
                ExcelPackage package = new ExcelPackage(stream);
                package.Workbook.Worksheets.Add("Sheet1");

                // Fetches back, by index 1, the single sheet added on the line above.
                ExcelWorksheet worksheet = package.Workbook.Worksheets[1];
                worksheet.Cells[1, 1].Value = "项目名称";
                worksheet.Cells[1, 2].Value = "实训类型";
                worksheet.Cells[1, 3].Value = "平均分";
                worksheet.Cells[1, 4].Value = "合格率";
                worksheet.Cells[1, 5].Value = "考核日期";
                // The header style covers columns 1 through 7 of row 1.
                using (var range = worksheet.Cells[1, 1, 1, 7])
                {
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor(Color.Gray);
                    range.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thick;
                    range.Style.Border.Bottom.Color.SetColor(Color.Black);
                    range.AutoFitColumns(4);
                }

                int rowIndex = 2;
                foreach (ResultCourseModel model in courseCollection)
                {
                    worksheet.Cells[rowIndex, 1].Value = model.TaskName;
                    // A task type of 1 gets the first label, and any other value gets the second.
                    worksheet.Cells[rowIndex, 2].Value = model.TaskType == 1 ? "拆卸安装" : "故障诊断";
                    worksheet.Cells[rowIndex, 3].Value = model.AgvScore;
                    // The rate is written as the integer percent without the "%" sign, so 86 lands
                    // in the cell as the number 86.
                    worksheet.Cells[rowIndex, 4].Value = model.StandardRate;
                    worksheet.Cells[rowIndex, 5].Value = model.TaskDate;
                    rowIndex++;
                }
                package.Save();
            }

            // The message appears only after the using block has saved the package and closed the
            // stream.
            View.JMessageBox.Show(true, "导出成功!");
        }
        private void SelectedCourse(CourseHeaderModel model)
        {
            // The existing Cource object is updated in place instead of being replaced, so the
            // setter's change notification does not fire for this update.
            Cource.Id = model.Id;
            Cource.Title = model.Title;
            InitData();
        }

        #region 图表
        private LiveCharts.ChartValues<int> chartValues;

        public LiveCharts.ChartValues<int> ChartValues
        {
            get { return chartValues; }
            set
            {
                chartValues = value;
                RaisePropertyChanged(() => ChartValues);
            }
        }


        private LiveCharts.ChartValues<LiveCharts.Defaults.ObservableValue> chartValues2;

        public LiveCharts.ChartValues<LiveCharts.Defaults.ObservableValue> ChartValues2
        {
            get { return chartValues2; }
            set
            {
                chartValues2 = value;
                RaisePropertyChanged(() => ChartValues2);
            }
        }


        /// <summary>
        /// This and the delegate and label properties below are plain auto-properties, so assigning
        /// them raises no change notification on its own.
        /// </summary>
        public LiveCharts.Wpf.ColorsCollection ColorsCollection { get; set; }
        public Func<double, string> Formatter { get; set; }
        public Func<LiveCharts.ChartPoint, string> LabelPoint { get; set; }
        public Func<LiveCharts.ChartPoint, string> LabelPoint2 { get; set; }
        public IList<String> Labels { get; set; }
        public Func<double, string> PercentFormatter { get; set; }
        public LiveCharts.SeriesCollection SeriesCollection { get; set; }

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
        /// 图表初始化数据
        /// </summary>
        private void InitChartData(List<RecordCollectionModel> ReportItems)
        {
            // New value collections are created on every load and set through the notifying
            // setters, so the chart drops the previous course's data.
            ChartValues = new LiveCharts.ChartValues<int>();
            ChartValues2 = new LiveCharts.ChartValues<LiveCharts.Defaults.ObservableValue>();
            Labels = new List<string>();
            var collection = new LiveCharts.Wpf.ColorsCollection();
            collection.Add(System.Windows.Media.Color.FromRgb(92, 107, 255));
            collection.Add(System.Windows.Media.Color.FromRgb(55, 000, 000));
            collection.Add(System.Windows.Media.Color.FromRgb(023, 100, 248));
            ColorsCollection = collection;
           

            foreach (RecordCollectionModel item in ReportItems)
            {
                // Uses the same rounding as the list rows, so the bar for a rate of 0.856 has the
                // value 86.
                ChartValues.Add(Convert.ToInt32(item.ComplianceRate * 100));

                ChartValues2.Add(new LiveCharts.Defaults.ObservableValue(item.AverageScore));
                Labels.Add(item.TaskName);
            }

            // Labels and ColorsCollection raise no notification when assigned, so the change is
            // announced here once they are filled.
            RaisePropertyChanged(() => Labels);
            RaisePropertyChanged(() => ColorsCollection);
            // Both pointers are reset to -5 on each load, through setters that notify.
            XPointer = -5;
            YPointer = -5;

            Formatter = x => x.ToString("N2");
            // The cast to long truncates, so 85.7 is shown as "85%".
            PercentFormatter = value => (long)value + "%";
            LabelPoint = p => p.Y+"%";
            // Averages are shown with one decimal, so 78.26 becomes "78.3分".
            LabelPoint2 = p => p.Y.ToString("F1") + "分";
        }
        #endregion
    }
}
