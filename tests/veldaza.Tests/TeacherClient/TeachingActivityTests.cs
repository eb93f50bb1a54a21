/*
 * Integration tests that drive the teacher client's view models, services and one window against
 * the in-process platform server, then check what the server stored or what a freshly built screen
 * reads back. Each test instance logs in as the teacher, selects course 1 and gets its own
 * temporary folder. Tests put student-side data straight into PlatformServer.Server.Data under its
 * lock and read it back as deep-cloned snapshots. Loads that finish asynchronously are awaited
 * with Until, which polls on the UI thread. Each Fact hands its work to a NoInlining static
 * helper, so the client's types are resolved only after the constructor has run Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using veldaza.Communication;
using veldaza.Communication.Services;
using veldaza.DallaVel.Model.Homework;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.ExportWord;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity;
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest;
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign;
using veldaza.DallaVel.WPF.Model.TrainingTask;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.Tests.Communication;
using Xunit;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The teacher client's (011) teaching activities and task work pages, through its own view
    /// models and classes as its screens drive them (a screen's own code, WPF's, sends what the
    /// screen would: the same commands with the client's models). What students do on their phones
    /// (hand in homework, answer an exercise) the tests put in the platform stand-in's store. The
    /// methods that name 011's types run after TeacherClientFixture.Load.
    /// </summary>
    [Collection("Platform")]
    public class TeachingActivityTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own uniquely named temp
        /// folder for its exports; Dispose deletes it recursively.
        /// </summary>
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "activity-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// The order matters: Load must come before LogIn, because LogIn is the first method here
        /// that names the client's types.
        /// </summary>
        public TeachingActivityTests()
        {
            TeacherClientFixture.Load();
            TeacherClientFixture.Display();
            TeacherClientFixture.GrantClient(true);
            // LogIn is a separate NoInlining method, so it is compiled only when it is called,
            // after Load has run.
            LogIn();
        }

        public void Dispose()
        {
            // SaveFile is cleared so that a later test doesn't export to a path in a folder that
            // has just been deleted.
            TeacherClientFixture.SaveFile = null;
            Directory.Delete(root, true);
            // Removes the package grant that CreateTrainingTask adds, so that other tests in the
            // "Platform" collection start without it. ToList takes a snapshot first, because
            // removing tokens while the JArray is being enumerated would break the enumeration.
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.List("schoolPTPackages").Where(g => (int)g["PTPackageId"] == 1).ToList().ForEach(g => g.Remove());
        }

        /// <summary>
        /// NoInlining keeps this method's references to client types out of the constructor's
        /// compiled body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void LogIn()
        {
            CommanddOtherFuntion.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword);
            // Every test in this class works on course 1, so that course is selected once for the
            // session.
            PageMyCourseViewModel.Instance.SelectedCourseInfo = new MyCourseInfo { Id = 1, Title = "汽车电气系统检修" };
        }

        /// <summary>Waits until condition, seen from the UI thread, holds.</summary>
        static void Until(Func<bool> condition)
        {
            // Tries up to 200 times with 50 ms between tries, so it waits about ten seconds. The
            // condition runs on the UI thread because the collections it reads are bound to WPF.
            for (int i = 0; i < 200 && !TeacherClientFixture.OnUi(condition); i++)
                Thread.Sleep(50);
            // The last check is asserted so that a timeout shows up as a test failure instead of
            // passing silently.
            Assert.True(TeacherClientFixture.OnUi(condition));
        }

        /// <summary>
        /// Returns deep clones taken under the store's lock, so assertions run on a snapshot that
        /// server threads can't change while it is being read.
        /// </summary>
        static List<JObject> Stored(string list)
        {
            lock (PlatformServer.Server.Data)
                return PlatformServer.Server.Data.List(list).OfType<JObject>().Select(i => (JObject)i.DeepClone()).ToList();
        }

        /// <summary>
        /// Server threads also use the store, so additions take the same lock.
        /// </summary>
        static void Store(string list, JObject item)
        {
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Add(list, item);
        }

        /// <summary>
        /// Creates homework of course 1 as its dialog does; answers its activity's id and the
        /// homework's, after the homework list shows it not started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Tuple<int, int> CreateHomework(string name)
        {
            // Task id 0 creates new homework. The detail read later in HomeworkAndMark passes an
            // existing homework's id instead.
            var dialog = new CreateHomeworkViewModel(1, 0) { TaskName = name, TaskContent = "测量并记录蓄电池电压。" };
            dialog.ConfirmCommand.Execute(null);
            // The dialog's result is set only after the asynchronous save completes, so the test
            // waits for it before it lists activities.
            Until(() => dialog.DialogResult == true);
            // A new list view model loads the course's homework activities itself, so the new row
            // appears without a refresh call.
            var list = new TeachingActivityItemViewModel(1, ActivityTypeEnum.Homework);
            Until(() => list.ActivityViewModels.Any(a => a.Name == name));
            var row = TeacherClientFixture.OnUi(() => list.ActivityViewModels.Single(a => a.Name == name));
            Assert.Equal("NotStart", row.Status);
            // Item1 is the activity row's id, used to publish and stop. Item2 is the homework's
            // own id, used to read back and mark it.
            return Tuple.Create(row.Id, (int)row.webModel.ActivityForeignId);
        }

        [Fact]
        public void PublishedThenStoppedActivityShowsEachStatus()
        {
            PublishAndStop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void PublishAndStop()
        {
            // The random suffix keeps names unique across runs, so Single finds only this test's
            // row in lists that keep earlier data.
            string name = "课后作业 " + Guid.NewGuid().ToString("N").Substring(0, 6);
            int id = CreateHomework(name).Item1;
            // A second list, built after the row exists, is used so that its own first load
            // includes the new homework.
            var list = new TeachingActivityItemViewModel(1, ActivityTypeEnum.Homework);
            // The list's first load (its own, as it opens) ends before the row's commands are used.
            Until(() => list.IsWaitVisibility.ToString() != "Visible");
            // Each call reloads the list and waits for the wait indicator to hide, so the status
            // returned reflects the server after the latest service call.
            Func<string> status = () =>
            {
                list.InitActivity();
                Until(() => list.IsWaitVisibility.ToString() != "Visible");
                return TeacherClientFixture.OnUi(() => list.ActivityViewModels.Single(a => a.Id == id).Status);
            };
            // The test publishes and stops the activity through the service that the row's commands
            // call once confirmed (the commands' confirmations are WPF windows).
            var service = new MyCourseGroupActivityV3Services();
            // The test expects 1 back from both the publish call and the stop call. The status
            // then moves from NotStart to Executing to End.
            Assert.Equal(1, service.PublishCubeExercise(id, Globals.OperationSystem, Globals.SoftVersion, "我的课群", name, "", "5"));
            Assert.Equal("Executing", status());
            Assert.Equal(1, service.StopCubeExercise(id, Globals.OperationSystem, Globals.SoftVersion, "我的课群", name, "", "5"));
            Assert.Equal("End", status());
        }

        [Fact]
        public void HomeworkReadsBackAndAStudentsReplyIsMarked()
        {
            HomeworkAndMark();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void HomeworkAndMark()
        {
            string name = "蓄电池电压测量 " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Item2, the homework id, is used both for the detail view and for the reply's TaskId.
            int taskId = CreateHomework(name).Item2;
            // Passing the homework id makes the dialog load the stored homework, and the name and
            // content are then compared with what was created.
            var detail = new CreateHomeworkViewModel(1, taskId);
            Until(() => detail.TaskName == name);
            Assert.Equal("测量并记录蓄电池电压。", detail.TaskContent);

            // The student hands it in from the phone.
            Store("classHomeworkReplies", new JObject { ["TaskId"] = taskId, ["StuId"] = 2001, ["JobContent"] = "12.6V", ["ReplayTime"] = DateTime.Now });
            var marking = new HomeworkAppraiseViewModel(taskId);
            // Selecting the unevaluated filter makes TaskSubmitStudent the student who has just
            // handed in, since only that reply has no mark yet.
            marking.HomeworkType = marking.HomeworkTypes.Single(t => t.Value == "未评价");
            Assert.Equal("张同学", marking.TaskSubmitStudent.StuName);
            marking.TaskSubmitStudent.TeacherGrade = TaskReplayGrade.优;
            // The unique name is appended so that the later CommentTemps check can only match the
            // comment from this run.
            marking.TaskSubmitStudent.TeacherComment = "数据准确。" + name;
            marking.ConfirmCommand.Execute(null);
            Assert.Contains("提交完成", TeacherClientFixture.Messages);

            var again = new HomeworkAppraiseViewModel(taskId);
            TaskSubmitStudentModel marked = again.TaskSubmitStudents.Single(s => s.StuId == 2001);
            // A fresh view model reads the reply from the server again, so these checks prove that
            // the mark and comment were stored and not only held in memory.
            Assert.Equal(2, marked.Statue);
            Assert.Equal(TaskReplayGrade.优, marked.TeacherGrade);
            Assert.Equal("数据准确。" + name, marked.TeacherComment);
            Assert.Contains(again.CommentTemps, c => c.Value == "数据准确。" + name);
        }

        [Fact]
        public void AutomaticTestPaperTakesTheAskedNumberOfEachType()
        {
            AutomaticTestPaper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AutomaticTestPaper()
        {
            string title = "自动组卷 " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The paper opens on the teacher's first structure of the bank, 电工基础: two single-choice questions and one true/false.
            var paper = new AotoTestViewModel(new SubmitAutoQuestionBankInput { TaskType = 4, CourseId = 1, QuestionTitle = title, AutoQuestionBankItems = new List<AutoQuestionBankItem>() });
            // Sums the pool sizes of the current draw, and counts 0 while the item is still null
            // during loading.
            Func<int> drawn = () => paper.AutoTestQuestionItem?.QuestionbanksItems.Sum(p => p.QuestionNumber) ?? 0;
            // Every point starts ticked.
            Until(() => paper.QuestionBankKnowledgePointList.Count > 0 && drawn() == 3);
            Assert.Equal(new[] { "全部", "交流电", "电路基础", "未设置" }, TeacherClientFixture.OnUi(() => paper.QuestionBankKnowledgePointList.Select(k => k.Title).ToList()));
            // Without the alternating current's: those of circuits; then every point again.
            TeacherClientFixture.OnUi(() => paper.QuestionBankKnowledgePointList.Single(k => k.Title == "交流电").IsChecked = false);
            // Without 交流电, three questions drop to two, which are those of 电路基础.
            Until(() => drawn() == 2);
            // Unticking one point also unticks 全部, the first entry.
            Assert.False(paper.QuestionBankKnowledgePointList[0].IsChecked);
            // Ticking 全部 ticks every point again and so brings back all three questions.
            TeacherClientFixture.OnUi(() => paper.QuestionBankKnowledgePointList[0].IsChecked = true);
            // Once the paper has put its chosen counts (none yet) back on the new pools.
            Until(() => drawn() == 3 && paper.AutoTestQuestionItem.QuestionbanksItems.All(p => p.AutoQuestionNumber == 0));
            var pools = paper.AutoTestQuestionItem.QuestionbanksItems;
            // The two pools hold 2 and 1 questions. These match the two single-choice questions
            // and the one true/false question in the structure.
            Assert.Equal(new[] { 2, 1 }, pools.Select(p => p.QuestionNumber));
            // As the paper's count and score boxes set them.
            pools[0].AutoQuestionNumber = 1;
            pools[1].AutoQuestionNumber = 1;
            pools[1].Score = 2;
            // The totals are recomputed explicitly, as the count and score boxes would trigger.
            // One question at the single-choice pool's score of 5 plus one at the score of 2 set
            // here gives 2 questions and 1 × 5 + 1 × 2 = 7 points.
            paper.ComputeChoiceQuetionStr();
            Assert.Equal(2, paper.QuestionCount);
            Assert.Equal(7, paper.QuestionScore);

            // Build posts the exercise, and the test then waits for it to appear in the store,
            // matched by its unique title.
            paper.BuildCommand.Execute(new object());

            Until(() => Stored("classExercises").Any(e => (string)e["CubeExerciseModel"]["Name"] == title));
            JObject exercise = Stored("classExercises").Single(e => (string)e["CubeExerciseModel"]["Name"] == title);
            var questions = exercise["QuestionModels"].ToList();
            JToken single = questions.Single(q => (int)q["Pattern"] == 0), judge = questions.Single(q => (int)q["Pattern"] == 2);
            // Either of the two single-choice questions may be drawn, so the test accepts both
            // names.
            Assert.Contains((string)single["Name"], new[] { "我国工频交流电的频率是多少？", "电阻两端电压为 10V、电流为 2A 时，电阻是多少？" });
            Assert.Equal(new[] { true, false, false }, single["Options"].Select(o => (bool)o["IsAnswer"]));
            Assert.Equal(5, (double)single["Score"]);
            Assert.Equal("电流的单位是安培。", (string)judge["Name"]);
            Assert.True((bool)judge["JudgeAnswer"]);
            Assert.Equal(2, (double)judge["Score"]);
            // Building also creates the activity that points at the stored exercise through
            // ActivityForeignId.
            Assert.Contains(Stored("classActivities"), a => (int)a["Type"] == 3 && (int)a["ActivityForeignId"] == (int)exercise["Id"]);

            // Built again (as after a refused submit, the window still open), the paper draws anew.
            paper.BuildCommand.Execute(new object());
            // A second build adds a second exercise with the same title instead of replacing the
            // first one, and it again holds the two questions that were asked for.
            Until(() => Stored("classExercises").Count(e => (string)e["CubeExerciseModel"]["Name"] == title) == 2);
            Assert.Equal(2, Stored("classExercises").Last(e => (string)e["CubeExerciseModel"]["Name"] == title)["QuestionModels"].Count());
        }

        [Fact]
        public void ScoreLevelsAreSubmittedAndReadBack()
        {
            ScoreLevels();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ScoreLevels()
        {
            // Opening the view model loads course 1's levels, including the seeded 回答正确 level
            // worth 2.
            var levels = new SetCourseScoreLevelViewModel(1);
            Assert.Contains(levels.CoursePlusScoreLevelsList, l => l.Name == "回答正确" && l.Score == 2);
            string name = "作业优秀" + Guid.NewGuid().ToString("N").Substring(0, 4);
            // As the add window puts a new level before the add button.
            levels.CoursePlusScoreLevelsList.Insert(levels.CoursePlusScoreLevelsList.Count - 1, new CourseScoreLevelsModel { Name = name, Score = 3 });
            // The seeded 迟到 level is removed from the list of deductions, and the save should
            // delete it on the server.
            levels.CourseReduceScoreLevelsList.Remove(levels.CourseReduceScoreLevelsList.Single(l => l.Name == "迟到"));

            // The command is given a new Window as its parameter.
            levels.SaveCommand.Execute(new Window());

            Until(() => Stored("classScoreLevels").Any(l => (string)l["Name"] == name));
            var again = new SetCourseScoreLevelViewModel(1);
            // LevelId > 0 shows that the server assigned an id, so the level was really created
            // and not just kept in the list.
            Assert.Contains(again.CoursePlusScoreLevelsList, l => l.Name == name && l.Score == 3 && l.LevelId > 0);
            Assert.DoesNotContain(again.CourseReduceScoreLevelsList, l => l.Name == "迟到");

            // A level whose score the edit window turned negative is still deleted from its list.
            CourseScoreLevelsModel edited = again.CoursePlusScoreLevelsList.Single(l => l.Name == name);
            edited.Score = -3;
            again.DeleteCommand.Execute(edited);
            // The row is removed from the positive list even though its negative score would no
            // longer fit that list.
            Assert.DoesNotContain(edited, again.CoursePlusScoreLevelsList);
        }

        [Fact]
        public void SignInIsCheckedThenCorrected()
        {
            SignIn();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SignIn()
        {
            string name = "签到" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The test posts the sign-in that the create window (WPF) would post: the course's students, each late.
            var roster = TerminalPool.Read<GetCourseSignRecords>(TerminalPool.CommandList["GetCourseSignRecords"].SetValue(new[] { "1" }));
            // The time is sent as a "yyyy-MM-dd HH:mm" string fixed at 08:00 today, and every
            // student is marked late.
            var create = new CreateSignRecordModel
            {
                CourseId = 1, SignName = name, SignTime = DateTime.Today.ToString("yyyy-MM-dd") + " 08:00",
                SignRecords = roster.UserCourseSignRecords.Select(r => new SignRecordModel { CourseId = 1, UserId = r.UserId, SignStatue = SignStatue.迟到, SignTime = DateTime.Today }).ToList()
            };
            TerminalPool.Read<int>(TerminalPool.CommandList["CreateSignRecords"].SetValue(null, create));

            var attendance = AttendanceCheckViewModel.Instance;
            // The view model is a shared singleton, so it is reinitialised for course 1 and the
            // test looks for its own row by the unique name.
            attendance.Initializetion(1);
            Until(() => attendance.SignRecordsList.Any(s => s.Name == name));
            EducationActivityModel activity = TeacherClientFixture.OnUi(() => attendance.SignRecordsList.Single(s => s.Name == name));
            // The course's one student, marked late, counts as submitted: 1 submitted and 0 not
            // submitted.
            Assert.Equal(1, activity.SubmitNumber);
            Assert.Equal(0, activity.UnSubmitNumber);

            // The test reads the sign-in and posts it corrected, as the update window (WPF) would.
            var record = TerminalPool.Read<GetCourseSignRecordById>(TerminalPool.CommandList["GetCourseSignRecordById"].SetValue(new[] { "1", activity.ActivityForeignId.ToString() })).CourseUserSignRecords.Single();
            // The record's own Id and UserId are sent with it so that the update changes that row,
            // now set to not signed in.
            var update = new UpdateSignRecordModel { SignId = (int)activity.ActivityForeignId, SignName = name, SignTime = DateTime.Today, models = new List<SignRecordModel> { new SignRecordModel { CourseId = 1, Id = record.Id, UserId = record.UserId, SignStatue = SignStatue.未签到 } } };
            TerminalPool.Read<int>(TerminalPool.CommandList["UpdateCourseSignRecord"].SetValue(null, update));
            // The singleton is reloaded so that the row's counts reflect the corrected record, and
            // the test waits until it counts 1 not submitted.
            attendance.Initializetion(1);
            Until(() => attendance.SignRecordsList.Any(s => s.Name == name && s.UnSubmitNumber == 1));
        }

        [Fact]
        public void ClassroomPerformanceRanksTheStudentsByTheirPoints()
        {
            Ranking();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Ranking()
        {
            // The singleton is reinitialised, and the wait also covers the automatic selection of
            // a student, which drives the pie chart below.
            var performance = ClassroomPerformanceViewModel.Instance;
            performance.Initializetion(1);
            // Course 1 has exactly one ranked student, so the list must settle at one row.
            Until(() => performance.CourseStudentsRankingList.Count == 1 && performance.SelectedStudentRanking != null);
            CourseStudentsRankingModel first = TeacherClientFixture.OnUi(() => performance.CourseStudentsRankingList[0]);
            Assert.Equal("张同学", first.UserName);
            Assert.Equal(1, first.Ranking);
            Assert.Equal(5, first.TotalScore);
            // The selected student's pie chart: a slice for each level of the points given.
            Until(() => performance.StudentScoreReportList.Count == 2);
            Assert.Equal(new[] { "回答正确", "积极发言" }, TeacherClientFixture.OnUi(() => performance.StudentScoreReportList.Select(p => p.Title).ToList()));
        }

        /// <summary>
        /// A training task of course 1 on the section 蓄电池拆装 of the school's training package (a
        /// right that no seed grants), picked from the list of the create window's picker; the test
        /// posts CreatePTTask itself with what that window (WPF) would send. Answers the task's id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int CreateTrainingTask(string name)
        {
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.List("schoolPTPackages").Add(new JObject { ["EnterpriseId"] = 1, ["PTPackageId"] = 1 });
            // The picker is a cached singleton, so it is reset to force a new instance that loads
            // packages with the grant just added.
            ChoiceTrainingTaskViewModel._instance = null;
            // The view model is created on the UI thread because its collections are bound to WPF.
            var picker = TeacherClientFixture.OnUi(() => ChoiceTrainingTaskViewModel.Instance);
            Until(() => picker.SelectedPackage != null);
            // The section is chosen by name from the one package the school can now see.
            var section = TeacherClientFixture.OnUi(() => picker.TrainingPackageList.Single().ptPackageDirs.Single(d => d.PTPackDirName == "蓄电池拆装"));
            var result = TerminalPool.Read<ResultResponseModel<int>>(TerminalPool.CommandList["CreatePTTask"].SetValue(obj: new CompletePTTaskInput
            {
                CourseId = 1, Name = name, PTPackDirId = section.PTPackDirId, PTPackDirName = section.PTPackDirName, PTPackDirIntro = section.PTPackDirIntro,
                GroupLimitCount = 4, PTReportRate = 40, PTProcessRate = 60
            }));
            // The task's id comes back in Result, and a value above 0 means the task was created.
            Assert.True(result.Result > 0);
            return result.Result;
        }

        [Fact]
        public void WordExportOfATrainingTaskHoldsTheStudentsAndTheirScores()
        {
            // The file has a .doc name but is opened as a zip package, so the export writes the
            // Office Open XML format whatever the extension.
            string file = Path.Combine(root, "实训记录.doc");
            WordExport(file);
            string text;
            // The document's body XML is read as plain text, which is enough for substring checks.
            using (ZipArchive document = ZipFile.OpenRead(file))
            using (var reader = new StreamReader(document.GetEntry("word/document.xml").Open()))
                text = reader.ReadToEnd();
            Assert.Contains("蓄电池拆装实训", text);
            Assert.Contains("张同学", text);
            // The mark of 90 at 60 % of the total, with no report yet.
            Assert.Contains("54", text);
            // No merge field is left in the body, so every field of the template was filled.
            Assert.DoesNotContain("MERGEFIELD", text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void WordExport(string file)
        {
            // The same task name is checked for in the exported text.
            int ptTaskId = CreateTrainingTask("蓄电池拆装实训");
            // The test posts the teacher's mark itself, as the student's score window (WPF) would.
            var marked = TerminalPool.Read<ResultResponseModel<double>>(TerminalPool.CommandList["StuEvaluate"].SetValue(null, new StuEvaluateInput { StuId = 2001, PTTaskId = ptTaskId, PTScore = 90, PTComment = "操作规范" }));
            Assert.Equal(54, marked.Result);
            var students = TerminalPool.Read<ResultResponseModel<GetPTTaskStuResultOutput>>(TerminalPool.CommandList["GetPTTaskStuResult"].SetValue(new[] { ptTaskId.ToString() })).Result;
            // SaveFile gives the export the path it writes to, which the calling test then opens.
            TeacherClientFixture.SaveFile = file;
            bool? exported = null;
            // The export runs from the program folder so that its template is found by a relative
            // path.
            InProgramFolder(() => exported = new TrainingRecordScore().StudentListExportWord(students));
            Assert.True(exported);
        }

        [Fact]
        public void ExcelExportOfExerciseScoresHasARowForEachStudent()
        {
            // The calling test opens this file with NPOI after the export.
            string file = Path.Combine(root, "成绩.xls");
            ExcelExport(file);
            IWorkbook workbook;
            using (var input = File.OpenRead(file))
                workbook = WorkbookFactory.Create(input);
            ISheet sheet = workbook.GetSheetAt(0);
            // Reads rows from index 3 through LastRowNum. For example, LastRowNum 4 gives Range(3,
            // 2), which is rows 3 and 4, one row per student. Empty rows are skipped.
            var rows = Enumerable.Range(3, sheet.LastRowNum - 2).Select(r => sheet.GetRow(r)).Where(r => r != null).ToList();
            Assert.Equal(new[] { "张同学", "王同学" }, rows.Select(r => r.GetCell(0).StringCellValue));
            // The score column is stored as text and is parsed before the comparison.
            Assert.Equal(new[] { 8.0, 4.0 }, rows.Select(r => double.Parse(r.GetCell(2).StringCellValue)));
            Assert.Equal(new[] { "已提交", "已提交" }, rows.Select(r => r.GetCell(4).StringCellValue));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ExcelExport(string file)
        {
            // A test of two questions that two students answered.
            var exercise = new JObject
            {
                ["CubeExerciseModel"] = new JObject { ["Name"] = "蓄电池小测", ["TaskType"] = 4, ["CubeCourseId"] = 1 },
                ["QuestionModels"] = new JArray(
                    new JObject { ["Name"] = "额定电压", ["Pattern"] = 0, ["Score"] = 4, ["Options"] = new JArray() },
                    new JObject { ["Name"] = "先拆负极", ["Pattern"] = 2, ["Score"] = 4, ["Options"] = new JArray() })
            };
            // The exercise's Id is read from the same object right after it is stored, so this
            // depends on Add putting an Id on the item.
            Store("classExercises", exercise);
            // The id links the two answer records below to this exercise.
            int exerciseId = (int)exercise["Id"];
            Store("classExerciseRecords", new JObject { ["ExerciseId"] = exerciseId, ["UserId"] = 2001, ["Score"] = 8, ["IsSubmit"] = true, ["EndDate"] = DateTime.Now, ["Answers"] = new JArray(true, true) });
            Store("classExerciseRecords", new JObject { ["ExerciseId"] = exerciseId, ["UserId"] = 2002, ["UserName"] = "王同学", ["Score"] = 4, ["IsSubmit"] = true, ["EndDate"] = DateTime.Now, ["Answers"] = new JArray(false, true) });

            var record = ExerciseScoreRecordViewModel.Instance;
            // Loads the score section for this exercise and course 1.
            record.GetScoreSection(exerciseId, 4, 1);
            Until(() => record.TotalScore == "总分：8");
            // Accuracy is worked out per question from the stored answers. The first question is
            // right for 1 of 2 students (true, false), which gives 50. The second is right for
            // both, which gives 100.
            Assert.Equal(new[] { 50.0, 100.0 }, record.QuestionAccuracyList.Select(a => a.Accuracy));
            Assert.Equal(2, record.StudentScoreDetailList.Count);

            TeacherClientFixture.SaveFile = file;
            InProgramFolder(() => record.ExportExcelCommand.Execute(null));
        }

        /// <summary>Runs an export from the program's folder, where its templates are, as the program runs.</summary>
        static void InProgramFolder(Action export)
        {
            // The current directory belongs to the whole process, so it is saved and then restored
            // in finally, even when the export throws.
            string directory = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = TeacherClientFixture.Output;
                export();
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
        }

        [Fact]
        public void ATrainingTasksGroupIsScoredInItsWindowAndKeepsItsScore()
        {
            GroupScore();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void GroupScore()
        {
            int ptTaskId = CreateTrainingTask("起动机检修实训");
            // The window opens on the task's first group; the teacher types its mark and comment and submits.
            var window = (GroupScoreWindow)OpenGroupScore(ptTaskId);
            // Before any mark is given, the first group's score box shows 0.0.
            Assert.Equal("0.0", TeacherClientFixture.Element<TextBox>(window, "tBoxScore").Text);
            TeacherClientFixture.Element<TextBox>(window, "tBoxScore").Text = "85";
            // The trailing space is typed on purpose. Reopening the window shows the comment
            // without it.
            TeacherClientFixture.Element<TextBox>(window, "tBoxComment").Text = "分工明确 ";
            // Messages is filled from other threads, so it is cleared under its lock, and the
            // success message waited for below can only come from this submit.
            lock (TeacherClientFixture.Messages)
                TeacherClientFixture.Messages.Clear();
            // The button's private click handler is called by reflection with null sender and
            // arguments, because a real click would need user input.
            typeof(GroupScoreWindow).GetMethod("btnSubmitGroupEvaluate_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { null, null });
            Until(() => { lock (TeacherClientFixture.Messages) return TeacherClientFixture.Messages.Contains("提交成功"); });
            // diaResult is set to true by a successful submit.
            Assert.True(window.diaResult);
            // Each student of the group takes the group's mark.
            var students = TeacherClientFixture.OnUi(() => ((IEnumerable<TaskStuInfo>)TeacherClientFixture.Element<ListBox>(window, "studentListBox").ItemsSource).ToList());
            // The group's one student gets the group's 85 both as PTScore and as PTProcessS.
            Assert.Equal(new[] { "张同学:85:85.0" }, students.Select(s => s.StuName + ":" + s.PTScore + ":" + s.PTProcessS));

            // The window opened again shows the group's mark and comment as stored.
            var again = (GroupScoreWindow)OpenGroupScore(ptTaskId);
            // A new window loads the stored group mark, formatted with one decimal place.
            Assert.Equal("85.0", TeacherClientFixture.Element<TextBox>(again, "tBoxScore").Text);
            // The comment comes back trimmed.
            Assert.Equal("分工明确", TeacherClientFixture.Element<TextBox>(again, "tBoxComment").Text);
        }

        /// <summary>GroupScoreWindow of a task as TrainingScoreWindow opens it, once its first group's mark is in its box.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenGroupScore(int ptTaskId)
        {
            // The window is built on the UI thread, as any WPF element must be.
            var window = TeacherClientFixture.OnUi(() => new GroupScoreWindow(ptTaskId, "起动机检修实训"));
            // The score box is still null until the first group's mark is loaded, so a non-null
            // text means the window is ready.
            Until(() => TeacherClientFixture.Element<TextBox>(window, "tBoxScore").Text != null);
            return window;
        }
    }
}
