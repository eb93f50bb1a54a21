/*
 * Loads and shows one group exercise's score records, as a member table, a per-group score chart
 * and a per-step accuracy chart, and exports the table to an Excel template. GetScoreSection
 * clears the three bound collections, then on a background task reads three server reports in
 * turn, each keyed by the exercise id, and hands every item to the UI dispatcher. Rows in
 * GroupScoreDetailList get AnswerDetailCommand attached so each row can open its answer record.
 * The export command writes whatever GroupScoreDetailList holds at that moment, so it reflects the
 * last GetScoreSection call.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage;
using veldaza.Communication;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using ssk.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using ExcelUtility;
using veldaza.DallaVel.WPF.Properties;
using System.IO;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// 小组实训分值明细页面VM
    /// </summary>
    public class GroupExerciseScoreRecordViewModel : abstractBaseInfo
    {
        #region 命令生成单实例对象

        private static GroupExerciseScoreRecordViewModel _instance = null;
        /// <summary>
        /// The getter creates the shared instance on first access; the setter lets callers replace
        /// it, and a null set makes the next get build a fresh one.
        /// </summary>
        public static GroupExerciseScoreRecordViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GroupExerciseScoreRecordViewModel();
                }

                return _instance;
            }
            set { _instance = value; }
        }

        #endregion

        #region 分值分布图

        private ChartValues<GroupScoreReportInfo> _groupScoreReportList = new ChartValues<GroupScoreReportInfo>();
        public ChartValues<GroupScoreReportInfo> GroupScoreReportList
        {
            get { return _groupScoreReportList; }
            set { _groupScoreReportList = value; }
        }

        /// <summary>
        /// One label per group, filled in the same order as GroupScoreReportList so label i names
        /// chart point i.
        /// </summary>
        public string[] GroupLabelsX { get; set; }

        #endregion

        #region 组内成员正确率

        private ChartValues<AccuracyReportInfo> _questionAccuracyList = new ChartValues<AccuracyReportInfo>();
        public ChartValues<AccuracyReportInfo> QuestionAccuracyList
        {
            get { return _questionAccuracyList; }
            set { _questionAccuracyList = value; }
        }

        /// <summary>
        /// Step labels for the accuracy chart, one per item in QuestionAccuracyList.
        /// </summary>
        public string[] LabelsX { get; set; }

        #endregion

        #region 组内成员分值明细

        private ObservableCollection<GroupExerciseUsersRecord> _groupScoreDetailList = new ObservableCollection<GroupExerciseUsersRecord>();
        public ObservableCollection<GroupExerciseUsersRecord> GroupScoreDetailList
        {
            get { return _groupScoreDetailList; }
            set { _groupScoreDetailList = value; }
        }

        private RelayCommand _answerDetailCommand = null;
        public ICommand AnswerDetailCommand
        {
            get
            {
                // The handler ignores a parameter that is not a GroupExerciseUsersRecord,
                // otherwise it passes the row's CubeTrainingId and GroupId on with the fixed
                // arguments 0 and 2.
                return _answerDetailCommand ?? new RelayCommand(param =>
                {
                    GroupExerciseUsersRecord record = param as GroupExerciseUsersRecord;

                    if (record == null) return;

                    ExerciseEvaluationViewModel.Instance.GroupShowAnswerRecord(0, record.CubeTrainingId, 2, record.GroupId);
                });
            }
        }

        #endregion

        #region 导出数据

        private ICommand _exportExcelCommand = null;
        public ICommand ExportExcelCommand
        {
            get
            {
                // The command is created once and cached in the field.
                return _exportExcelCommand ?? (_exportExcelCommand = new RelayCommand(param =>
                {
                    ObjectiveScoreExportExcel();
                }));
            }
        }

        #endregion

        public GroupExerciseScoreRecordViewModel()
        {
            Console.WriteLine("------GroupExerciseScoreRecordViewModel------");
        }

        public void GetScoreSection(int exerciseId)
        {
            // Clearing first means repeated calls replace the previous exercise's data instead of
            // appending to it.
            GroupScoreDetailList.Clear();
            GroupScoreReportList.Clear();
            QuestionAccuracyList.Clear();
            Task.Factory.StartNew(() =>
            {
                IEnumerable<GroupExerciseUsersRecord> list = TerminalPool.Read<IEnumerable<GroupExerciseUsersRecord>>(TerminalPool.CommandList["GetCubeTrainingUsersRecord"].SetValue(new string[] { exerciseId.ToString() }));

                // Any report that comes back null ends the task there, so later charts stay empty.
                if (list == null) return;

                foreach (var item in list)
                {
                    // Invoke is synchronous, so rows reach the bound collection one by one and in
                    // server order.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Attaching the command to each row lets the row's button raise
                        // AnswerDetailCommand with itself as the parameter.
                        item.AnswerDetailCommand = AnswerDetailCommand;
                        GroupScoreDetailList.Add(item);
                    }));
                }

                var groupScore = TerminalPool.Read<veldaza.DallaVel.Model.WebModel2.CubeReportModel>(TerminalPool.CommandList["GetReportTrainingGroup"].SetValue(new string[] { exerciseId.ToString() }));
                if (groupScore == null) return;
                // The array is sized to the item count before filling; with 3 groups it holds
                // indices 0, 1 and 2.
                this.GroupLabelsX = new string[groupScore.Items.Count()];
                var count = 0;
                foreach (var item in groupScore.Items)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        GroupScoreReportList.Add(new GroupScoreReportInfo() { GroupName = item.Key, Score = item.Value });
                        // This works because Invoke blocks until the delegate runs, so count is
                        // read before count++ below changes it.
                        this.GroupLabelsX[count] = item.Key;
                    }));
                    count++;
                }

                // Each point is plotted at its position in the list on X with its Score on Y.
                var memberStep = Mappers.Xy<GroupScoreReportInfo>()
                        .X((value, index) => index)
                        .Y(value => value.Score);
                // Charting.For registers this mapper for GroupScoreReportInfo in LiveCharts'
                // global configuration, not only for this chart.
                Charting.For<GroupScoreReportInfo>(memberStep, SeriesOrientation.All);

                var accuracyList = TerminalPool.Read<veldaza.DallaVel.Model.WebModel2.CubeReportModel>(TerminalPool.CommandList["GetReportTrainingItem"].SetValue(new string[] { exerciseId.ToString() }));
                if (accuracyList == null) return;
                var x = 0;
                this.LabelsX = new string[accuracyList.Items.Count()];
                foreach (var item in accuracyList.Items)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Accuracy is rounded to two decimals, so 0.8567 becomes 0.86.
                        QuestionAccuracyList.Add(new AccuracyReportInfo() { Title = item.Key, Accuracy = Math.Round(item.Value, 2) });
                        // Labels come from the position, not from item.Key: the first item becomes
                        // "步骤1", the second "步骤2".
                        this.LabelsX[x] = "步骤" + (x + 1);
                    }));
                    x++;
                }
                var memberAccuracy = Mappers.Xy<AccuracyReportInfo>()
                       .X((value, index) => index)
                       .Y(value => value.Accuracy);
                Charting.For<AccuracyReportInfo>(memberAccuracy, SeriesOrientation.All);
            });
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        private void ObjectiveScoreExportExcel()
        {
            // The template is looked up under the process's current directory, which is not always
            // the executable's folder.
            var templatePath = Environment.CurrentDirectory + "/ExcelTemplate/ExerciseDetail.xls";
            var builder = new ExcelUtility.Base.SheetFormatterContainer();

            var partBuilder = new ExcelUtility.Base.PartFormatterBuilder();
            // The sheet title is taken from the course project view model's current export title.
            partBuilder.AddFormatter("Title", CourseProjectViewModel.Instance.ExportTaskTitle);
            builder.AppendFormatterBuilder(partBuilder);

            var elementBuilder = new ExcelUtility.Base.CellFormatterBuilder();
            // The report time is stamped at export time, formatted to the minute.
            elementBuilder.AddFormatter("rptdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            builder.AppendFormatterBuilder(elementBuilder);

            // Rows come from the table currently shown, in its current order.
            var tableBuilder = new ExcelUtility.Base.TableFormatterBuilder<GroupExerciseUsersRecord>(GroupScoreDetailList, "UserName");
            tableBuilder.AddFormatters(new Dictionary<string, Func<GroupExerciseUsersRecord, object>>() {
                {"GroupName", r=>r.GroupName},
                {"UserName", r=>r.UserName},
                {"StudentNumber",r=>r.StudentNumber==null?"":r.StudentNumber},
                {"Score",r=>r.Score.ToString()},
                {"IsSubmit", r=>r.IsSubmit?"已提交":"未提交"}
                });
            builder.AppendFormatterBuilder(tableBuilder);
            var path = ExcelUtility.Export.ToExcelWithTemplate(templatePath, "table", builder, null);
            // Success is shown only when a file exists at the returned path, and nothing is shown
            // otherwise.
            if (File.Exists(path))
            {
                Globals.ShowToolTip("导出成功!");
            }
        }
    }
}
