/*
 * Checks two parts of the training centre's analysis against the in-process platform server. The
 * first part sends lists of records over the Messenger under "InitChartData" and checks the radar
 * and safety chart view models, which must exist before the send. The second part logs a teacher
 * in and seeds a task, an exercise and two exec records into Server.Data. It then runs the score
 * export into a temporary workbook and reads the sheet back, removing the seeded data and the file
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using PlatformServer;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using FileInfo = System.IO.FileInfo;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using veldaza.Tests.Evaluate;
using Xunit;

namespace veldaza.Tests.TrainingCenter
{
    /// <summary>
    /// The training centre's analysis: the charts averaged from the records' radar
    /// maps, and the export of a course's scores. The view models hold WPF types: they are only
    /// named in methods that run after EvaluateFixture is in place.
    /// </summary>
    [Collection("Platform")]
    public class AnalysisTests
    {
        /// <summary>
        /// Each test gets a fresh fixture before its body runs, so the WPF-dependent types resolve
        /// only after this.
        /// </summary>
        public AnalysisTests()
        {
            new EvaluateFixture();
        }

        /// <summary>A record whose radar map has the five skills (time control left out) and two safety rules.</summary>
        static RecordItemModel RecordOf(double score, double tool, double process, double operation, double safety, double gear, double goggles, double gloves, double power)
        {
            var radar = new JObject
            {
                ["ToolUse"] = new JObject { ["RadarValue"] = tool },
                ["OperatingProcess"] = new JObject { ["RadarValue"] = process },
                ["OperationSpecification"] = new JObject { ["RadarValue"] = operation },
                ["SafetySpecification"] = new JObject
                {
                    ["RadarValue"] = safety,
                    ["EvaluativeItemList"] = new JArray
                    {
                        new JObject { ["Name"] = "佩戴防护", ["RadarValue"] = gear, ["Details"] = new JArray(new JObject { ["Name"] = "护目镜", ["Value"] = goggles }, new JObject { ["Name"] = "手套", ["Value"] = gloves }) },
                        new JObject { ["Name"] = "断电操作", ["RadarValue"] = power }
                    }
                }
            };
            return new RecordItemModel { Score = score, TaskType = 1, CreateTime = DateTime.Now, RadarMap = radar.ToString() };
        }

        [Fact]
        public void RadarAndSafetyChartsAverageEachSkillAndRuleOverTheRecords()
        {
            AverageRecords();
        }

        /// <summary>
        /// Kept out of line so that the view model types are loaded only when this method is
        /// compiled, which happens after the constructor has set up the fixture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AverageRecords()
        {
            // Both view models are built before the send, so they are already listening when the
            // message arrives.
            var radar = new ChartRadarViewModel();
            var safety = new ChartSafetyViewModel();
            Messenger.Default.Send<object>(new List<RecordItemModel>
            {
                RecordOf(80, 1.0, 0.8, 0.5, 0.9, 0.9, 1.0, 0.8, 0.6),
                RecordOf(60, 0.6, 0.4, 0.7, 0.5, 0.5, 0.6, 0.4, 1.0)
            }, "InitChartData");

            // Scores 80 and 60 give a mean of 70.
            Assert.Equal(70, radar.AvgScore, 6);
            List<double> skills = radar.ChartItems.Single().DataList.Select(d => d.Data).ToList();
            // Tool (1.0+0.6)/2 gives 80, process (0.8+0.4)/2 gives 60, operation (0.5+0.7)/2 gives
            // 60 and safety (0.9+0.5)/2 gives 70. Only four axes are compared because the fifth is
            // absent.
            Assert.Equal(new[] { 80.0, 60, 60, 70 }, skills.Take(4).Select(d => Math.Round(d, 6)));
            // Time control is in no record: its axis is disabled.
            Assert.Equal(new[] { true, true, true, true, false }, radar.ArgModelList.Select(a => a.IsEnabled));

            // Each rule is the mean of its own items, not a running sum over all rules.
            Assert.Equal(new[] { "佩戴防护", "断电操作" }, safety.SafetyModels.Select(m => m.Name));
            // Protection (0.9+0.5)/2 gives 70 and power-off (0.6+1.0)/2 gives 80.
            Assert.Equal(new[] { 70.0, 80 }, safety.SafetyModels.Select(m => m.Percent));
            // The first rule's details are averaged one by one: goggles (1.0+0.6)/2 gives 80 and
            // gloves (0.8+0.4)/2 gives 60.
            Assert.Equal(new[] { 80.0, 60 }, safety.SafetyModels[0].Items.Select(i => Math.Round(i.Percent, 6)));

            // A rule whose first record has no sub-rules is still averaged; an empty list leaves both charts as they are.
            RecordItemModel bare = RecordOf(90, 1, 1, 1, 1, 0.4, 1, 1, 0.2);
            // RadarMap is cast to string here; the first rule's Details are then dropped from this
            // record only.
            JObject map = JObject.Parse((string)bare.RadarMap);
            ((JObject)map["SafetySpecification"]["EvaluativeItemList"][0]).Remove("Details");
            bare.RadarMap = map.ToString();
            Messenger.Default.Send<object>(new List<RecordItemModel> { bare, RecordOf(70, 1, 1, 1, 1, 0.6, 1, 1, 1.0) }, "InitChartData");
            // Protection (0.4+0.6)/2 gives 50 and power-off (0.2+1.0)/2 gives 60.
            Assert.Equal(new[] { 50.0, 60 }, safety.SafetyModels.Select(m => m.Percent));
            Messenger.Default.Send<object>(new List<RecordItemModel>(), "InitChartData");
            // Still the mean of the previous send, (90+70)/2, because the empty list changed
            // nothing.
            Assert.Equal(80, radar.AvgScore, 6);
            Assert.Equal(new[] { 50.0, 60 }, safety.SafetyModels.Select(m => m.Percent));
        }

        [Fact]
        public void ExportWritesTheCoursesExercisesWithTheirTypeAverageAndPassRate()
        {
            var teacher = new LoginCore().NormalLogin("teacher01", "Teach#2024");
            // Course 1 is the course used by the task and the records seeded below.
            teacher.CourseId = 1;
            teacher.CourseName = "汽车发动机拆装实训";
            Globals.LoginUser = teacher;
            var core = new TaskCore();
            int taskId = core.CreateVirTask(new CreateVirTaskParam
            {
                CourseId = 1, ProjectId = 1, TaskType = 2, ToolCode = "ENGINE01",
                Tasklist = new List<TaskInputItem> { new TaskInputItem { TaskCode = "T002", Title = "点火系统故障诊断" } }
            }).Single().Id;
            // The task type given here, 2, is the type that appears as "故障诊断" in the sheet.
            Assert.True(core.CreateVirToolExercise(new CreateVirToolExerciseParam { VirToolTaskId = taskId, TaskType = 2 }));
            var records = new[]
            {
                new JObject { ["VirExecId"] = taskId, ["ExecType"] = 1, ["CourseId"] = 1, ["UserId"] = 2001, ["Score"] = 80, ["ComplianceRate"] = 0.8 },
                new JObject { ["VirExecId"] = taskId, ["ExecType"] = 1, ["CourseId"] = 1, ["UserId"] = 2001, ["Score"] = 60, ["ComplianceRate"] = 0.4 }
            };
            // The records go straight into the server's shared data, under its lock.
            lock (Server.Data)
                foreach (JObject record in records)
                    Server.Data.Add("virRecords", record);
            // A unique temporary path keeps runs from colliding.
            string file = Path.Combine(Path.GetTempPath(), "veldaza-scores-" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                Exception shown = Export(file);
                // The success box ("导出成功!") comes last; it is a WPF window, whose XAML (the
                // message's element) is not loaded here.
                Assert.Contains("InfoMessageBox..ctor", shown.InnerException.StackTrace);
                using (var package = new ExcelPackage(new FileInfo(file)))
                {
                    ExcelWorksheet sheet = package.Workbook.Worksheets[1];
                    Assert.Equal(new[] { "项目名称", "实训类型", "平均分", "合格率", "考核日期" }, Enumerable.Range(1, 5).Select(c => sheet.Cells[1, c].Text));
                    // The row is found by its title rather than by its position, since other tasks
                    // in course 1 may also have rows.
                    int row = Enumerable.Range(2, sheet.Dimension.End.Row - 1).Single(r => sheet.Cells[r, 1].Text == "点火系统故障诊断");
                    // The average is (80+60)/2 = 70. The pass rate of 60 matches the mean
                    // ComplianceRate, (0.8+0.4)/2.
                    Assert.Equal(new[] { "故障诊断", "70", "60", DateTime.Now.ToString("yyyy/MM/dd") }, Enumerable.Range(2, 4).Select(c => sheet.Cells[row, c].Text));
                }
            }
            finally
            {
                // Cleanup removes the two records and the created task from the shared data, so
                // later tests in the collection do not see them.
                lock (Server.Data)
                {
                    foreach (JObject record in records)
                        record.Remove();
                    Server.Data.List("virTasks").OfType<JObject>().First(t => (int)t["Id"] == taskId).Remove();
                }
                File.Delete(file);
                // Clearing Chosen stops a later dialog from returning this deleted path.
                SaveFileDialog.Chosen = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Exception Export(string file)
        {
            CollectionTestViewModel vm = null;
            // The view model is made on the inline scheduler's thread, which the dispatcher treats
            // as the UI thread.
            LoginTests.OnUiThread(() => vm = new CollectionTestViewModel());
            // Setting Chosen makes the save dialog answer with this path.
            SaveFileDialog.Chosen = file;
            // Record.Exception catches what the command throws and returns it instead of failing
            // the test here.
            return Record.Exception(() => vm.OutputScoreCommand.Execute(null));
        }
    }
}
