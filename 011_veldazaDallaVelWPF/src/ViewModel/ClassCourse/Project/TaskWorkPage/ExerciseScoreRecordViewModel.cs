/*
 * Builds the score report for one objective exercise: it pulls per-student scores, per-question
 * accuracy, score-interval counts and cognition radar data from the server through TerminalPool,
 * and exposes them as bindable chart and list sources. GetScoreSection is the entry point; it
 * stores ExerciseId, TaskType and DiffType, which the row commands and the cognition command read
 * later, so it must run before those commands are used. Server reads run on a background task, and
 * each collection change is pushed back to the UI thread through the dispatcher. The loaded
 * student list is also the data source for the Excel export.
 */
using ExcelUtility;
using ExcelUtility.Base;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.Course;
using veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using LiveCharts.Wpf;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// 客观题测试(练习)分数详细
    /// </summary>
    public class ExerciseScoreRecordViewModel : abstractBaseInfo
    {
        /// <summary>
        /// 构造
        /// </summary>
        public ExerciseScoreRecordViewModel()
        {
            System.Console.WriteLine("------StudentScoreRecordViewModel------");
        }

        /// <summary>
        /// Backing field for the shared instance; it is created lazily on first read of Instance
        /// and can be replaced through the setter.
        /// </summary>
        private static ExerciseScoreRecordViewModel _instance = null;

        /// <summary>
        /// 练习id
        /// </summary>
        private int ExerciseId { get; set; }

        /// <summary>
        /// 练习类型 0：度趣练习  1：普通练习
        /// </summary>
        private int DiffType { get; set; }

        /// <summary>
        /// 单例
        /// </summary>
        public static ExerciseScoreRecordViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ExerciseScoreRecordViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// 任务类型
        /// </summary>
        private int TaskType { get; set; } = 0;

        /// <summary>
        /// Filled in place by GetScoreSection rather than replaced, so the chart sees changes
        /// through ChartValues notifications even though the setter raises none.
        /// </summary>
        private ChartValues<AccuracyReportInfo> _questionAccuracyList = new ChartValues<AccuracyReportInfo>();

        /// <summary>
        /// 每题正确率
        /// </summary>
        public ChartValues<AccuracyReportInfo> QuestionAccuracyList
        {
            get { return _questionAccuracyList; }
            set { _questionAccuracyList = value; }
        }

        /// <summary>
        /// 图片Y值百分比转换（根绝业务需要进行不同的值转换，这里是正确率显示）
        /// </summary>
        public Func<double, string> YFormatter
        {
            // Values reaching this formatter are already scaled to percent by GetScoreSection, so
            // 85 becomes "85.00 %" and no further multiplication is done here.
            get
            {
                return _yFormatter = val => val.ToString("0.00") + " %";
            }
        }
        private Func<double, string> _yFormatter;

        /// <summary>
        /// One label per question, for example "第1题" for index 0, written while the accuracy values
        /// are added.
        /// </summary>
        private string[] _labelsX;

        /// <summary>
        /// 每题X轴标签
        /// </summary>
        public string[] LabelsX
        {
            get { return _labelsX; }
            set
            {
                _labelsX = value;
                this.NotifyPropertyChanged("LabelsX");
            }
        }

        /// <summary>
        /// Holds one PieSeries per score interval; it is cleared and refilled in place, so its
        /// setter raises no notification.
        /// </summary>
        private SeriesCollection _scoreSectionSeriesList = new SeriesCollection();

        /// <summary>
        /// 分数区间人数
        /// </summary>
        public SeriesCollection ScoreSectionSeriesList
        {
            get { return _scoreSectionSeriesList; }
            set { _scoreSectionSeriesList = value; }
        }

        private string _totalScore;

        /// <summary>
        /// 总分标题
        /// </summary>
        public string TotalScore
        {
            get { return _totalScore; }
            set
            {
                _totalScore = value;
                this.NotifyPropertyChanged("TotalScore");
            }
        }

        /// <summary>
        /// Each row gets the view model's AnswerDetailCommand and ReAnswerCommand attached, so a
        /// row button passes its own StudentScoreInfo as the command parameter.
        /// </summary>
        private ObservableCollection<StudentScoreInfo> _studentScoreDetailList = new ObservableCollection<StudentScoreInfo>();

        /// <summary>
        /// 学生分数详情
        /// </summary>
        public ObservableCollection<StudentScoreInfo> StudentScoreDetailList
        {
            get { return _studentScoreDetailList; }
            set { _studentScoreDetailList = value; }
        }

        /// <summary>
        /// Replaced as a whole from the server result, which is why its setter notifies; the result
        /// may be null.
        /// </summary>
        private List<RadarCognitionModel> _radarDataList = new List<RadarCognitionModel>();

        /// <summary>
        /// 认知雷达图
        /// </summary>
        public List<RadarCognitionModel> RadarDataList
        {
            get { return _radarDataList; }
            set
            {
                _radarDataList = value;
                this.NotifyPropertyChanged("RadarDataList");
            }
        }


        /// <summary>
        /// 作答详情
        /// </summary>
        private RelayCommand _answerDetailCommand = null;
        public ICommand AnswerDetailCommand
        {
            get
            {
                // Uses the TaskType and DiffType stored by the last GetScoreSection call, together
                // with the clicked row's user and exercise ids; a parameter that is not a
                // StudentScoreInfo does nothing.
                return _answerDetailCommand ?? new RelayCommand(param =>
                {
                    var model = param as StudentScoreInfo;
                    if (model == null) return;
                    ExerciseEvaluationViewModel.Instance.ShowAnswerRecordNew(model.userId, model.cubeExerciseId, TaskType, model.UserName, DiffType);
                });
            }
        }

        private ICommand _exportExcelCommand = null;

        /// <summary>
        /// 导出表格
        /// </summary>
        public ICommand ExportExcelCommand
        {
            get
            {
                // The export reads whatever StudentScoreDetailList holds at the time of the click,
                // so it reflects the most recent load.
                return _exportExcelCommand ?? (_exportExcelCommand = new RelayCommand(param =>
                {
                    ObjectiveScoreExportExcel();
                }));
            }
        }

        /// <summary>
        /// 认知维度报告
        /// </summary>
        private ICommand _cognitionReportCommand = null;
        public ICommand CognitionReportCommand
        {
            get
            {
                return _cognitionReportCommand ?? (_cognitionReportCommand = new RelayCommand(param =>
                {
                    // Opens the exercise's cognition-setting web page for the current ExerciseId,
                    // which GetScoreSection sets.
                    string url = string.Format("{0}/ExerciseSetting/ExerciseSetting?id={1}&isapp=false", TerminalPool.WebApiAddress2, this.ExerciseId.ToString());
                    TestAndExerciseWebBrower.ShowWebBrowerDialog(url, "设置认知维度");
                    // Once the web dialog reports it is closed, the cognition data is re-read on a
                    // background task so the radar chart shows the new settings; a null reply
                    // leaves the old data in place.
                    if (TestAndExerciseWebBrower.IsWebClosed)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            var resultModel = TerminalPool.Read<ResultResponseModel<List<RadarCognitionModel>>>(TerminalPool.CommandList["GetCognitions"].SetValue(new string[] { this.ExerciseId.ToString() }));
                            if (resultModel == null) return;
                            this.RadarDataList = resultModel.Result;
                        });
                    }

                }));
            }
        }

        private RelayCommand _reAnswerCommand = null;

        /// <summary>
        /// 重新测试
        /// </summary>
        public ICommand ReAnswerCommand
        {
            get
            {
                // Asks for confirmation, then resets answer attempts for this one student on a
                // background task; a failed or null reply shows nothing.
                return _reAnswerCommand ?? new RelayCommand(param =>
                {
                    var model = param as StudentScoreInfo;
                    if (model == null) return;
                    if (CustomerMssageBox.Question($"是否要{model.UserName}重做该测试练习？", null))
                    {
                        // The reset input takes a list of user ids, and here the list holds only
                        // the clicked student.
                        var resetModel = new ResetEStuAnswertimesInput();
                        resetModel.ExerciseId = model.cubeExerciseId;
                        resetModel.UserIds = new List<Int64>();
                        resetModel.UserIds.Add(model.userId);
                        Task.Factory.StartNew(() =>
                        {
                            var result = TerminalPool.Read<ResultResponseModel<Object>>(TerminalPool.CommandList["ResetEStuAnswertimes"].SetValue(null, resetModel));
                            if (result != null && result.Success)
                            {
                                // The success message is shown through the dispatcher because this
                                // code runs on the background task.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    CustomerMssageBox.Info($"操作成功，{model.UserName}已获得重做一次该测试练习的机会", null);
                                }));
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 查询分数分布、正确率分布、学生分数详细列表
        /// </summary>
        /// <param name="exerciseId"></param>
        /// <param name="taskType"></param>
        public void GetScoreSection(int exerciseId, int taskType, int _diffType)
        {
            // These values are kept for the commands that run after the load, not only for this
            // call.
            ExerciseId = exerciseId;
            TaskType = taskType;
            DiffType = _diffType;
            ScoreSectionSeriesList.Clear();
            QuestionAccuracyList.Clear();
            StudentScoreDetailList.Clear();
            // Null-conditional because RadarDataList can be set to a null server result by an
            // earlier load.
            RadarDataList?.Clear();
            // Only task types 1, 3 and 4 load report data; type 2 and any other value leave the
            // just-cleared collections empty.
            switch (TaskType)
            {
                case 1:
                case 3:
                case 4:
                    Task.Factory.StartNew(() =>
                    {
                        //请求学生分数及对应分析数据
                        var studentScoreDetail = TerminalPool.Read<OutItemsModel<StudentScoreInfo>>(TerminalPool.CommandList["GetCubeExerciseUsersRecord"].SetValue(new string[] { exerciseId.ToString(), "0", "99" })
                            .SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", CourseProjectViewModel.Instance.ExportTaskTitle, "", ""));

                        // Each null reply ends the whole task, so a failed student read also skips
                        // the accuracy, score-distribution and radar sections.
                        if (studentScoreDetail == null) return;
                        foreach (var item in studentScoreDetail.Items)
                        {
                            // Dispatcher.Invoke is synchronous, so rows are added on the UI thread
                            // one at a time and in server order.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                item.AnswerDetailCommand = this.AnswerDetailCommand;
                                item.ReAnswerCommand = this.ReAnswerCommand;
                                this.StudentScoreDetailList.Add(item);
                            }));
                        }

                        //每题正确率和分数区域
                        var methodName = DiffType == 0 ? "GetCubeExerciseAccuracyReportNew" : "GetCubeExerciseAccuracyReport";//度趣新版指令
                        var questionAccuracyReport = TerminalPool.Read<IEnumerable<AccuracyReportInfo>>(TerminalPool.CommandList[methodName].SetValue(new string[] { exerciseId.ToString() }));//每题正确率分析

                        if (questionAccuracyReport == null) return;
                        //每题正确率分析
                        int x = 0;
                        // The array is sized to the report count up front, so each index written
                        // below is in range.
                        this.LabelsX = new string[questionAccuracyReport.Count()];
                        foreach (var item in questionAccuracyReport)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Server accuracy is a fraction and is multiplied by 100 here, so
                                // 0.85 is stored as 85 and later shown as "85.00 %".
                                this.QuestionAccuracyList.Add(new AccuracyReportInfo() { Title = item.Title, Accuracy = item.Accuracy * 100 });

                                // x is read inside the synchronous Invoke before x++ runs, so the
                                // third item gets index 2 and the label "第3题".
                                this.LabelsX[x] = "第" + (x + 1).ToString() + "题";
                            }));
                            x++;
                        }

                        // Maps each AccuracyReportInfo to a point whose X is its index in the
                        // series and whose Y is its percent accuracy.
                        var mapper = Mappers.Xy<AccuracyReportInfo>()
                        .X((value, index) => index)
                        .Y(value => value.Accuracy);
                        // Registers this mapper with LiveCharts for the AccuracyReportInfo type,
                        // so charts bound to QuestionAccuracyList can plot these objects without a
                        // per-series configuration.
                        Charting.For<AccuracyReportInfo>(mapper, LiveCharts.SeriesOrientation.All);


                        //分数分布
                        var scoreSectionInfo = TerminalPool.Read<ScoreIntervalReportInfo>(TerminalPool.CommandList["GetExerciseScoreIntervalReport"].SetValue(new string[] { exerciseId.ToString() }));
                        // A null interval report also skips the radar read below.
                        if (scoreSectionInfo == null) return;
                        //总分
                        this.TotalScore = "总分：" + scoreSectionInfo.TotalScore;
                        //分数分布
                        foreach (var item in scoreSectionInfo.ExerciseScoreIntervals)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Each interval becomes its own single-value slice, titled by the
                                // interval so it can be named in the chart legend.
                                this.ScoreSectionSeriesList.Add(new PieSeries()
                                {
                                    Title = item.Title,
                                    Values = new ChartValues<ObservableValue> { new ObservableValue(item.Value) },
                                    DataLabels = false
                                });
                            }));

                        }

                        //认知雷达数据
                        var radarCognitionModels = TerminalPool.Read<ResultResponseModel<List<RadarCognitionModel>>>(TerminalPool.CommandList["GetCognitions"].SetValue(new string[] { exerciseId.ToString() }));
                        // Without a reply the radar list stays as cleared at the start of the
                        // load.
                        if (radarCognitionModels == null) return;
                        this.RadarDataList = radarCognitionModels.Result;
                    });
                    break;
                // Nothing is loaded for type 2.
                case 2:
                    break;
            }
        }


        /// <summary>
        /// 导出表格
        /// excel模板中所有标签前都必须加上rpt，否则无法导出
        /// </summary>
        private void ObjectiveScoreExportExcel()
        {
            // The template is resolved against the process's current directory, not the
            // executable's folder.
            string templetFile = Environment.CurrentDirectory + "/ExcelTemplate/ObjectiveScoreDetail.xls";
            SheetFormatterContainer _container = new SheetFormatterContainer();

            // The sheet title comes from the course project's current export title, not from this
            // view model.
            PartFormatterBuilder _titleSheetFormatterBuilder = new PartFormatterBuilder().AddFormatter("Title", CourseProjectViewModel.Instance.ExportTaskTitle);
            _container.AppendFormatterBuilder(_titleSheetFormatterBuilder);
            // Stamps the export time in the template's rptdate cell, to the minute.
            CellFormatterBuilder _datetimeSheetFormatterBuilder = new CellFormatterBuilder()
                .AddFormatter("rptdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            _container.AppendFormatterBuilder(_datetimeSheetFormatterBuilder);

            // Rows come from StudentScoreDetailList in its current order; each dictionary key
            // names the template column that receives the mapped value.
            TableFormatterBuilder<StudentScoreInfo> _studentScoreTableFormatterBuilder = new TableFormatterBuilder<StudentScoreInfo>(StudentScoreDetailList, "UserName")
            .AddFormatters(new Dictionary<string, Func<StudentScoreInfo, object>>()
            {
                { "UserName", r => r.UserName},
                { "UserName2", r => r.UserName2==null?"":r.UserName2},
                { "Score",r=>r.Score.ToString() },
                { "EndDate",r=>r.EndDate.ToString() },
                { "IsSubmit", r =>r.IsSubmit?"已提交":"未提交"},
            });
            _container.AppendFormatterBuilder(_studentScoreTableFormatterBuilder);

            // The success tooltip is shown only when a file exists at the returned path; otherwise
            // the user gets no message.
            var path = Export.ToExcelWithTemplate(templetFile, "table", _container);
            if (File.Exists(path))
            {
                Globals.ShowToolTip("导出成功!");
            }
        }

    }
}
