/*
 * Shows per-task score statistics for one course as a chart and as a list, and exports the list
 * rows to an Excel workbook. A course comes either from the logged-in user at construction or from
 * a "SelectedCourse" message. Both paths set Cource and call InitData, which fetches records from
 * ResultCore and fills the chart series at once. InitData then streams list rows onto the UI
 * thread from a background task. The shared loadVersion counter makes an older background loop
 * drop its rows once a newer load starts. CheckedReport and IsChartChecked both write
 * CheckedChartVisibility, which switches between chart and list presentation.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using veldaza.DallaVel.Core;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using OfficeOpenXml;
using System.IO;
using System.Windows.Media;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Threading;
using LiveCharts;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.View;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class CollectionTestViewModel : ViewModelBase
    {

        /// <summary>
        /// DispatcherHelper.Initialize has to run before InitData, because InitData's background
        /// task marshals all its work through CheckBeginInvokeOnUI. The message handler is
        /// registered before the first load, so any later course selection reaches SelectedCourse.
        /// </summary>
        public CollectionTestViewModel()
        {
            DispatcherHelper.Initialize();
            Messenger.Default.Register<CourseHeaderModel>(this, "SelectedCourse", SelectedCourse);
            // The Code values matter: the CheckedReport setter compares Code with "Chart", so
            // these two entries give one chart style and one list style.
            ReportItems.Add(new CodeNamePair { Code = "Chart", Name = "图表样式" });
            ReportItems.Add(new CodeNamePair { Code = "List", Name = "列表样式" });
            // Assigning through the property runs its setter, and because the first item's Code is
            // "Chart", CheckedChartVisibility starts as Visible.
            CheckedReport = ReportItems.First();
            Cource = new CourseHeaderModel();
            try
            {
                // A CourseId below 1 means no initial load, and the view stays empty until a
                // "SelectedCourse" message arrives. Any exception thrown here is caught and
                // ignored.
                if (Globals.LoginUser.CourseId>=1)
                {
                    Cource.Id = Globals.LoginUser.CourseId;
                    Cource.Title= Globals.LoginUser.CourseName;
                InitData();
                }
            }
            catch (Exception)
            {
            }
        }

        #region Property

        /// <summary>
        /// Set Visible when a load starts. Set back to Collapsed when the first row arrives, or
        /// when the load ends with no rows.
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
        /// Made Visible only when the current load version finishes with zero rows. Each new load
        /// collapses it first.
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
        /// Both CheckedReport and IsChartChecked write this value, so whichever of the two was set
        /// last decides whether the chart shows.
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
        /// 报告样式模型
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
                // The value must not be null, since its Code is read right away. Any Code other
                // than exactly "Chart", such as "List", collapses the chart.
                if (CheckedReport.Code=="Chart")
                {
                    CheckedChartVisibility = Visibility.Visible;
                }
                else
                {
                    CheckedChartVisibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Each InitData call increments this on the calling thread. Background loops and queued UI
        /// callbacks compare their captured version with it and drop their work once a newer load
        /// has begun.
        /// </summary>
        private int loadVersion;
        /// <summary>
        /// SelectedCourse copies Id and Title into this same instance instead of replacing it, so
        /// the Cource setter runs only in the constructor.
        /// </summary>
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
        /// <summary>
        /// Rows for the list view. InitData clears and refills it on the UI thread, and ExportScore
        /// reads it through this backing field.
        /// </summary>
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
        /// Starts true, which matches the chart style being the first and default report item.
        /// </summary>
        private bool isChartChecked = true;

        public bool IsChartChecked
        {
            get
            {
                return isChartChecked;
            }

            set
            {
                isChartChecked = value;
                RaisePropertyChanged(() => IsChartChecked);
                CheckedChartVisibility = IsChartChecked ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        ObservableCollection<CodeNamePair> reportItems = new ObservableCollection<CodeNamePair>();

        /// <summary>
        /// 报告样式集合
        /// </summary>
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

        #region Command

        RelayCommand _outputScoreCommand;
        /// <summary>
        /// 导出成绩命令
        /// </summary>
        public RelayCommand OutputScoreCommand
        {
            get
            {
                return _outputScoreCommand ?? (_outputScoreCommand = new RelayCommand(() =>
                {
                    ExportScore();
                }));
            }

            set
            {
                _outputScoreCommand = value;
            }
        }
        RelayCommand _radioButtonCommand;
        /// <summary>
        /// 报告样式改变命令
        /// </summary>
        public RelayCommand RadioButtonCommand
        {
            get
            {
                return _radioButtonCommand ?? (_radioButtonCommand = new RelayCommand(() =>
                {

                }));
            }

            set
            {
                _radioButtonCommand = value;
            }
        }

        RelayCommand _switchCourseCommand;
        /// <summary>
        /// 切换实训任务列表命令
        /// </summary>
        public RelayCommand SwitchCourseCommand
        {
            get
            {
                return _switchCourseCommand ?? (_switchCourseCommand = new RelayCommand(() =>
                {
                    // This only broadcasts a request. A chosen course comes back to this view
                    // model only through the "SelectedCourse" registration made in the
                    // constructor.
                    Messenger.Default.Send<object>(this, "ChoiceCourse");
                }));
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
                return _viewItemCommand ?? (_viewItemCommand = new RelayCommand<ResultCourseModel>((ResultCourseModel p) =>
                {
                    // The task view is built on the first switch, and then takes the task.
                    Messenger.Default.Send(2, MessengerMsg.ChoiceTestCollection);
                    Messenger.Default.Send(p, "ControlCollection");
                }));
            }

            set
            {
                _viewItemCommand = value;
            }
        }
        #endregion


        #region Commad Excute
        /// <summary>
        /// Handler for "SelectedCourse". If a second selection arrives before the first load
        /// finishes, it bumps loadVersion and the earlier load stops adding rows.
        /// </summary>
        private void SelectedCourse(CourseHeaderModel model)
        {
            Cource.Id = model.Id;
            Cource.Title = model.Title;
            InitData();
        }

        private void InitData()
        {
            // Example: the first load captures 1. If the user switches course, the second call
            // makes loadVersion 2. The first loop's next check sees 1 != 2 and breaks, and its
            // queued callbacks return without touching the list.
            int version = ++loadVersion;
            ResultCore resultCore = new ResultCore();
            // The fetch runs synchronously on the calling thread before the task starts, so the
            // chart data is complete before any list row appears.
            List<RecordCollectionModel> scores = resultCore.AnalysisRateScoreExec(Cource.Id.ToString());
            //为报告呈现提供数据源
            InitChartData(scores);
            // The task only paces the row additions. Every collection and visibility change is
            // sent to the UI thread, because a WPF-bound ObservableCollection must be changed on
            // its dispatcher thread.
            Task.Factory.StartNew(() =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The check is repeated inside each queued callback. A callback queued by an
                    // older load can run after a newer load has started, and without the check it
                    // would clear or add rows in the new list.
                    if (version != loadVersion) return;
                    LoadingVisibility = Visibility.Visible;
                    NullVisibility = Visibility.Collapsed;
                    CourseCollection.Clear();
                });
                // Since C# 5, foreach declares a fresh variable on each iteration, so each queued
                // lambda sees its own score and not the last one.
                foreach (var score in scores)
                {
                    if (version != loadVersion) break;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (version != loadVersion) return;
                        ResultCourseModel item = new ResultCourseModel();
                        item.TaskId = score.TaskId;
                        item.TaskName = score.TaskName;
                        item.TaskType = score.TaskType;
                        item.AgvScore = score.AverageScore;
                        // ComplianceRate is scaled to a whole percent. For example, 0.856 gives
                        // 85.6, which rounds to 86 and shows as "86%". Convert.ToInt32 rounds
                        // halves to even, so 12.5 becomes 12.
                        item.StandardRate = Convert.ToInt32(score.ComplianceRate * 100);
                        item.StandardRateStr = item.StandardRate + "%";
                        item.StandardRateDouble = Convert.ToInt32(score.ComplianceRate * 100);
                        // A null PublishTime shows the fixed literal text instead of a date.
                        item.TaskDate = score.PublishTime != null ? score.PublishTime.Value.ToString("yyyy/MM/dd") : "未发布";
                        CourseCollection.Add(item);
                        // The loading indicator hides as soon as the first row is shown, not when
                        // all rows are in.
                        if (LoadingVisibility == Visibility.Visible && CourseCollection.Count >= 1)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                        }
                    });
                    // The 20 ms pause per record makes rows appear one by one. For example, 50
                    // records take about one second to queue.
                    Thread.Sleep(20);
                }
                // This callback is queued after every row callback, so the dispatcher runs it last
                // and sees the final count. If the version has moved on, it leaves the visibility
                // flags to the newer load.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (version == loadVersion && CourseCollection.Count <= 0)
                    {
                        LoadingVisibility = Visibility.Collapsed;
                        NullVisibility = Visibility.Visible;
                    }
                });

            });
        }



        /// <summary>
        /// Writes a header in row 1 and one row per list item from row 2 on, using only the rows
        /// present at the moment of the click. Cancelling the dialog returns without creating a
        /// file.
        /// </summary>
        private void ExportScore()
        {
            //创建保存文件会话框  
            SaveFileDialog sdg = new SaveFileDialog();
            //设置文件类型  
            sdg.Filter = "Microsoft Excel 2013|*.xlsx";
            // The default name carries a timestamp down to the second, so repeated exports suggest
            // different names.
            sdg.FileName = "导出成绩-" + DateTime.Now.ToString("yyyy年MM月dd日HHmmss");
            sdg.DefaultExt = "xlsx";
            sdg.AddExtension = true;
            sdg.Title = "Save Excel";
            if (sdg.ShowDialog() != true)
            {
                return;
            }

            // FileMode.Create truncates any existing file. If the file is in use or the user lacks
            // permission, a message is shown and the method returns before any workbook is built.
            FileStream stream = null;
            try
            {
                stream = new FileStream(sdg.FileName, FileMode.Create);
            }
            catch (IOException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            catch (UnauthorizedAccessException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            
            //excel 操作
            using (stream)
            {
                // The package writes into the stream on Save, and the enclosing using block closes
                // the stream after that.
                ExcelPackage excelPackage = new ExcelPackage(stream);
                excelPackage.Workbook.Worksheets.Add("Sheet1");
                ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets[1];
                worksheet.Cells[1, 1].Value = "项目名称";
                worksheet.Cells[1, 2].Value = "实训类型";
                worksheet.Cells[1, 3].Value = "平均分";
                worksheet.Cells[1, 4].Value = "合格率";
                worksheet.Cells[1, 5].Value = "考核日期";
                //设置header的背景色，宽度自适应
                using (ExcelRange rag = worksheet.Cells[1, 1, 1, 7])
                {
                    rag.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    rag.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Gray);
                    //单元格下边 实线 边框
                    rag.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thick;
                    rag.Style.Border.Bottom.Color.SetColor(System.Drawing.Color.Black);
                    //自适应表格
                    rag.AutoFitColumns(4d);
                }
                //生成类容
                int _row = 2;
                // If rows are still streaming in, only the rows added so far are exported.
                foreach (var _item in courseCollection)
                {
                    worksheet.Cells[_row, 1].Value = _item.TaskName;
                    // TaskType 1 maps to the first label, and any other value maps to the second.
                    worksheet.Cells[_row, 2].Value = _item.TaskType == 1 ? "拆卸安装" : "故障诊断";
                    worksheet.Cells[_row, 3].Value = _item.AgvScore;
                    // The sheet gets the integer percent without the "%" sign that StandardRateStr
                    // adds for display.
                    worksheet.Cells[_row, 4].Value = _item.StandardRate;
                    worksheet.Cells[_row, 5].Value = _item.TaskDate;
                    _row += 1;
                }
                //保存excel
                excelPackage.Save();
            }
            // The success message appears only after the using block has saved and closed the
            // file.
            JMessageBox.Show(true, "导出成功!");

        }


        #endregion

        #region 图表样式

        /// <summary>
        /// Whole-percent compliance per task. ChartValues2 and Labels are filled in the same loop,
        /// so the same index refers to the same task in all three.
        /// </summary>
        private ChartValues<int> chartValues;

        public ChartValues<int> ChartValues
        {
            get
            {
                return chartValues;
            }

            set
            {
                chartValues = value;
                RaisePropertyChanged(() => ChartValues);
            }
        }
        private ChartValues<ObservableValue> chartValues2;

        public ChartValues<ObservableValue> ChartValues2
        {
            get
            {
                return chartValues2;
            }

            set
            {
                chartValues2 = value;
                RaisePropertyChanged(() => ChartValues2);
            }
        }

        /// <summary>  
        /// 颜色集合  
        /// </summary>  
        public ColorsCollection ColorsCollection { get; set; }


        /// <summary>  
        /// X轴显示方式  
        /// </summary>  
        public Func<double, string> Formatter { get; set; }


        /// <summary>  
        /// 鼠标停在点上显示像值  
        /// </summary>  
        public Func<ChartPoint, string> LabelPoint { get; set; }
        public Func<ChartPoint, string> LabelPoint2 { get; set; }

        /// <summary>  
        /// 集合  
        /// </summary>  
        public IList<string> Labels { get; set; }

        /// <summary>  
        /// 百分比显示  
        /// </summary>  
        public Func<double, string> PercentFormatter { get; set; }

        /// <summary>  
        /// 集合  
        /// </summary>  
        public SeriesCollection SeriesCollection { get; set; }



        double _xPointer;
        public double XPointer
        {
            get { return _xPointer; }
            set
            {
                _xPointer = value;
                RaisePropertyChanged("XPointer");
            }
        }

        double _yPointer;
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
        /// Each call creates new series objects instead of clearing the old ones, so bindings
        /// receive them through the property setters. Inside this method the parameter ReportItems
        /// hides the property of the same name.
        /// </summary>
        private void InitChartData(List<RecordCollectionModel> ReportItems)
        {

            ChartValues = new ChartValues<int>();
            ChartValues2 = new ChartValues<ObservableValue>();
            // Labels and ColorsCollection are plain properties without change notification, so
            // it is raised for them once Labels is filled.
            Labels = new List<string>();

            // A fixed set of three colors, rebuilt on every load.
            ColorsCollection = new ColorsCollection() { Color.FromRgb(92, 107, 255), Color.FromRgb(55, 0, 0), Color.FromRgb(23, 100, 248)};

            foreach (var item in ReportItems)
            {
                // This uses the same rounding as the list rows, so the chart and the list show the
                // same percent for a task.
                ChartValues.Add(Convert.ToInt32(item.ComplianceRate * 100));
                ChartValues2.Add(new ObservableValue(item.AverageScore));
                Labels.Add(item.TaskName);
            }
            RaisePropertyChanged(() => Labels);
            RaisePropertyChanged(() => ColorsCollection);

            // Both pointer values are reset to fixed positions on every load.
            XPointer = -5;
            YPointer = 0;
            // These four delegates are plain properties with no change notification, so a view
            // picks them up only if it reads them after this assignment.
            Formatter = x => x.ToString("N2");
            // The long cast truncates: 85.7 shows as "85%".
            PercentFormatter = value => ((long)value) + "%";
            // The tooltip shows Y unformatted with "%". LabelPoint2 keeps one decimal, so 78.26
            // shows as 78.3 followed by the score suffix.
            LabelPoint = p => p.Y+ "%";
            LabelPoint2 = p => p.Y.ToString("F1") + "分";

        }
        #endregion
    }
}
