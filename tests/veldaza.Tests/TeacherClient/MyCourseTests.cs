/*
 * Tests the teacher client's course work against the platform server and an object store served by
 * BosServerFixture. It covers creating a course, joining one by invite code, editing the project
 * tree, and posting exercise and training files as tasks. Each test's constructor loads the
 * client, grants it the client right and logs in as PlatformFixture.Teacher. Most steps then run
 * in NoInlining static helpers. The view models are singletons shared across tests, so tests reset
 * or reload them before use. Posted records are checked in the server's data, and uploaded
 * pictures are read back from the store by their address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using Calnorex.BaiDuBCE;
using Newtonsoft.Json.Linq;
using veldaza.CloudCude.Evaluate;
using veldaza.CloudCude.Evaluate.Model;
using veldaza.Communication;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using veldaza.Tests.BaiDuBCE;
using veldaza.Tests.Communication;
using Xunit;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The teacher client's (011) courses through its own view models and classes: the create
    /// wizard and the course list, joining with an invite code, the project tree, and the task
    /// files of the exercise editor (012) that CreateTask turns into the course's exercises and
    /// trainings (their pictures to the BOS stand-in). The methods that name 011's types run after
    /// TeacherClientFixture.Load.
    /// </summary>
    [Collection("Platform")]
    public class MyCourseTests : IClassFixture<BosServerFixture>, IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder for the files it saves, and Dispose deletes it.
        /// </summary>
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mycourse-" + Guid.NewGuid().ToString("N"))).FullName;

        public MyCourseTests()
        {
            TeacherClientFixture.Load();
            TeacherClientFixture.GrantClient(true);
            LogIn();
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void LogIn()
        {
            CommanddOtherFuntion.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword);
        }

        /// <summary>
        /// Polls up to 200 times, 100 ms apart, about 20 seconds in all. It then asserts the
        /// condition once more, so a timeout fails the test instead of passing silently.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>The course list as a new my-courses page reads it from the platform.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static List<string> ListedCourses()
        {
            // Clearing the singleton makes the next Instance a new page that reads the list from
            // the platform again.
            PageMyCourseViewModel.Instance = null;
            var page = PageMyCourseViewModel.Instance;
            // The teacher's list ends with the create tile (Id -1) once it is read.
            Until(() => page.MyCourseList.Any(c => c.Id == -1));
            // Each course is returned as "Title|UniqueCode", with the create tile left out.
            return page.MyCourseList.Where(c => c.Id != -1).Select(c => c.Title + "|" + c.UniqueCode).ToList();
        }

        [Fact]
        public void CreatedCourseIsInTheCourseList()
        {
            CreateCourse();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CreateCourse()
        {
            // The random six-character suffix keeps this course's title apart from any created by
            // earlier runs.
            string title = "电工基础 " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The wizard's window (WPF's at compile time, the test's own declaration at run time).
            var wizard = (CreateCourseViewModel)Activator.CreateInstance(typeof(CreateCourseViewModel), new Window());
            wizard.myCourseInfo.Title = title;

            wizard.NextCreateCourseCommand.Execute(null);

            // The wizard leaves step 2 once the platform has answered, and it should land on step
            // 3.
            Until(() => wizard.CurrentStep != 2);
            Assert.Equal(3, wizard.CurrentStep);
            // InvitedCode holds the code in parts, which are concatenated into a six-character
            // string.
            string code = string.Concat(wizard.InvitedCode);
            Assert.Equal(6, code.Length);
            Assert.Contains(title + "|" + code, ListedCourses());
        }

        [Fact]
        public void WrongJoinCodeIsRefusedAndTheRightOneJoins()
        {
            Join();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Join()
        {
            // As the course list's join command sends the code typed in its dialog. The web terminal
            // turns a refusal into the WebException that TerminalPool hands on to the client's notice strip.
            Func<string, CommandInfo> join = code => TerminalPool.CommandList["JoinCourse"].SetValue(veldaza.DallaVel.WPF.Globals.LoginUserInfo.UserId.ToString(), code);
            // A WebTerminal is called directly so the refusal comes back as an exception rather
            // than through TerminalPool.
            ITerminal web = new WebTerminal { LoginUserInfo = TerminalPool.LoginUserInfo };
            Assert.Equal("邀请码不存在", Assert.Throws<System.Net.WebException>(() => web.Read<int>(join("000000"))).Message);
            Assert.DoesNotContain(ListedCourses(), c => c.StartsWith("机械制图|"));

            // Through TerminalPool, the right code returns 1, and the course then appears in the
            // list.
            Assert.Equal(1, TerminalPool.Read<int>(join("JX2024")));
            Assert.Contains("机械制图|JX2024", ListedCourses());
        }

        [Fact]
        public void ProjectTreeTakesANewFolderAndKeepsItsNewOrder()
        {
            ProjectTree();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ProjectTree()
        {
            var tree = CourseProjectViewModel.Instance;
            // Loads the tree of course 1.
            tree.Initializetion(1, true);
            // A function, not a variable, because Initializetion rebuilds the tree's list. Each
            // call finds the project afresh, on the UI thread.
            Func<TreeCourseProjectModel> project = () => TeacherClientFixture.OnUi(() => tree.TreeProjectList.Single(p => p.Name == "项目一 蓄电池检测"));
            string name = "拓展阅读 " + Guid.NewGuid().ToString("N").Substring(0, 6);

            Assert.True(tree.AddChildProject(project(), name, 3));

            var children = project().TreeCourseProjectModelList;
            Assert.Equal(name, children.Last().Name);
            // A folder added under a project is at level 1.
            Assert.Equal(1, children.Last().Level);
            Assert.NotNull(children.Last().TreeViewItemDeleteCommand);
            // Dragged to the top, as the tree control does: the siblings' ids in their new order.
            var order = new[] { children.Last() }.Concat(children.Take(children.Count - 1)).Select(c => c.Id).ToList();
            tree.SetUpDownDirectory(new UpDownDirectoryModel { PackageDirIds = order });

            // Reloading from the platform shows the order was saved, not just changed in memory.
            tree.Initializetion(1, true);
            Assert.Equal(order, project().TreeCourseProjectModelList.Select(c => c.Id));
            // The resource folder opens with its resources.
            tree.OpenProjectCommand.Execute(TeacherClientFixture.OnUi(() => project().TreeCourseProjectModelList.Single(c => c.Name == "学习资料")));
            // Opening the folder shows the resource pane with the folder's one resource.
            Assert.Equal("Visible", tree.ResourceVisibility.ToString());
            Assert.Equal(new[] { "蓄电池结构" }, tree.ResourceList.Select(r => r.Name));
        }

        /// <summary>
        /// Writes a five-byte picture file: four fixed header bytes and a marker byte. The marker
        /// lets each upload be told apart when it is read back.
        /// </summary>
        string Image(string name, byte content)
        {
            string path = Path.Combine(root, name);
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, content });
            return path;
        }

        /// <summary>
        /// Removes the store's address prefix to get the object's key, then reads its first five
        /// bytes, the whole file that Image wrote.
        /// </summary>
        static byte[] Stored(string url)
        {
            const string prefix = "http://bj.bcebos.com/v1/mediapublic/";
            Assert.StartsWith(prefix, url);
            return new BosClient("mediapublic").GetObjectBytes(url.Substring(prefix.Length), 0, 5);
        }

        /// <summary>
        /// Clones the record under the lock, so the copy does not change after the lock is
        /// released.
        /// </summary>
        static JObject LastPosted(string list)
        {
            lock (PlatformServer.Server.Data)
                return (JObject)PlatformServer.Server.Data.List(list).Last().DeepClone();
        }

        [Fact]
        public void ExerciseFileIsPostedWithItsQuestionsScoresAndUploadedPictures()
        {
            // The exercise editor saves an exercise with a picture in a question and one in an option.
            var editor = new EvaluateViewModel("jgw");
            // TaskType 1 is the exercise kind that is asserted after loading.
            editor.pageViewModel.TaskType = 1;
            editor.pageViewModel.EName = "蓄电池检测练习二";
            var choice = new IExclusiveChoiceViewModel { IContent = "蓄电池的额定电压是？", Score = 5, URLImage = Image("question.png", 1) };
            choice.MyAnswer.Add(new IAnswer(1, choice) { IContent = "12V", IsTrue = true, URLImage = Image("option.png", 2) });
            choice.MyAnswer.Add(new IAnswer(2, choice) { IContent = "220V", IsTrue = false });
            editor.pageViewModel.Items.Add(choice);
            var judge = new ITorFViewModel { IContent = "电解液液面应高于极板。", Score = 3 };
            judge.MyAnswer.Add(new IAnswer(1, judge) { IContent = "正确", IsTrue = true });
            judge.MyAnswer.Add(new IAnswer(2, judge) { IContent = "错误", IsTrue = false });
            editor.pageViewModel.Items.Add(judge);
            string file = Path.Combine(root, "练习.jgw");
            editor.Save(file);
            // Save leaves Globals.lockLocalFileStream open. It is disposed and cleared before the
            // file is read again.
            Assert.True(editor.IsSuccess);
            veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Dispose();
            veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream = null;

            PostExercise(file);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void PostExercise(string file)
        {
            // As the create wizard builds an imported task file (CreateCourseViewModel.BuildTask).
            var exercise = CreateTask.ObjectiveJgwLoadPath(file, "练习");
            Assert.Equal("蓄电池检测练习二", exercise.Name);
            Assert.Equal(1, exercise.TaskType);
            // Uploading replaces each picture's local path with its stored address, as the bytes
            // read back from the two addresses show, with markers 1 and 2.
            Assert.True(CreateTask.ObjectiveJgwUploadImages(exercise));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1 }, Stored(exercise.Questions[0].Url));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 2 }, Stored(exercise.Questions[0].Options[0].Url));

            // The third argument, 3, is the folder the exercise is posted to, as
            // CoursePackageDirId shows. The returned id is the platform's record id.
            int id = CreateTask.ObjectiveJgwData(exercise, 1, 3, "http://bj.bcebos.com/v1/vecloud/task/练习.jgw", true);

            Assert.NotEqual(0, id);
            JObject posted = LastPosted("classExercises");
            Assert.Equal(id, (int)posted["Id"]);
            Assert.Equal(3, (int)posted["CoursePackageDirId"]);
            Assert.Equal(new[] { "蓄电池的额定电压是？", "电解液液面应高于极板。" }, posted["QuestionModels"].Select(q => (string)q["Name"]));
            Assert.Equal(new[] { 5m, 3m }, posted["QuestionModels"].Select(q => (decimal)q["Score"]));
            // Only the first option of the choice question is marked as the answer.
            Assert.Equal(new[] { true, false }, posted["QuestionModels"][0]["Options"].Select(o => (bool)o["IsAnswer"]));
            Assert.Equal(exercise.Questions[0].Url, (string)posted["QuestionModels"][0]["Url"]);
            // The exercise is now a task of its folder.
            var tree = CourseProjectViewModel.Instance;
            tree.Initializetion(1, true);
            // Folder 3 is looked up across every project of course 1, and opening it lists its
            // tasks.
            tree.OpenProjectCommand.Execute(tree.TreeProjectList.SelectMany(p => p.TreeCourseProjectModelList).Single(c => c.Id == 3));
            Assert.Contains(tree.TaskList, t => t.TaskId == id && t.Name == "蓄电池检测练习二" && t.TaskType == 1);
        }

        [Fact]
        public void TrainingFileIsPostedAsAGroupTraining()
        {
            var training = PageTrainingViewModel.Instance;
            // The page's singleton list is cleared, so no item from another test is saved into
            // this file.
            training.TrainingList.Clear();
            training.Title = "小组测评：更换蓄电池";
            var step = new TrainingInfo { ItemType = TrainingItemType.Item, Title = "断开负极", Score = 10 };
            // Each picture is keyed by a new Guid, with its local path as the value.
            step.ImageKeyList.Add(new KeyValuePair<Guid, string>(Guid.NewGuid(), Image("step.jpg", 7)));
            training.TrainingList.Add(step);
            training.TrainingList.Add(new TrainingInfo { ItemType = TrainingItemType.Item, Title = "装上新电池", Score = 5 });
            string file = Path.Combine(root, "更换.jgt");
            training.Save(file);
            // The saved file's lock stream is disposed and cleared here too, before the file is
            // loaded again.
            veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream.Dispose();
            veldaza.CloudCude.Evaluate.Globals.lockLocalFileStream = null;

            PostTraining(file);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void PostTraining(string file)
        {
            var model = CreateTask.SubjectiveJgtLoadPath(file, "更换", 1, 3, "http://bj.bcebos.com/v1/vecloud/task/更换.jgt");
            Assert.Equal("小组测评：更换蓄电池", model.Title);

            int id = CreateTask.SubjectiveJgtData(model);

            Assert.NotEqual(0, id);
            JObject posted = LastPosted("classTrainings");
            Assert.Equal(new[] { "断开负极", "装上新电池" }, posted["CubeTrainingList"].Select(t => (string)t["Title"]));
            Assert.Equal(new[] { 10f, 5f }, posted["CubeTrainingList"].Select(t => (float)t["Score"]));
            // The step's picture went to object storage; the item keeps its address.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 7 }, Stored(((string)posted["CubeTrainingList"][0]["ImageUrl"]).TrimEnd(',')));
            var tree = CourseProjectViewModel.Instance;
            tree.Initializetion(1, true);
            tree.OpenProjectCommand.Execute(tree.TreeProjectList.SelectMany(p => p.TreeCourseProjectModelList).Single(c => c.Id == 3));
            // A training shows in the folder's task list as TaskType 2.
            Assert.Contains(tree.TaskList, t => t.TaskId == id && t.TaskType == 2);
        }

        [Fact]
        public void TrainingMadeInATaskFolderIsPostedThereAndEditedInPlace()
        {
            var training = PageTrainingViewModel.Instance;
            training.TrainingList.Clear();
            training.Title = "小组测评：检查电解液";
            training.TrainingList.Add(new TrainingInfo { ItemType = TrainingItemType.Item, Title = "检查液面", Score = 10 });

            MakeAndEditTraining(training);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void MakeAndEditTraining(PageTrainingViewModel training)
        {
            // As the task folder's create and edit commands post what CreateTaskWindow saved and uploaded.
            var tree = CourseProjectViewModel.Instance;
            tree.Initializetion(1, true);
            tree.OpenProjectCommand.Execute(tree.TreeProjectList.SelectMany(p => p.TreeCourseProjectModelList).Single(c => c.Id == 3));
            const string url = "http://bj.bcebos.com/v1/vecloud/task/检查.jgt";

            // With no task given, SaveTraining posts a new training into the open folder and adds
            // it to the task list.
            int id = tree.SaveTraining(training, url, null);

            ProjectTaskModel task = TeacherClientFixture.OnUi(() => tree.TaskList.Single(t => t.TaskId == id && t.TaskType == 2));
            Assert.Equal("小组测评：检查电解液", task.Name);
            int count = tree.TaskList.Count;
            training.Title = "小组测评：检查电解液密度";

            // Given the existing task, SaveTraining keeps the same id and renames the task in
            // place, so the task count stays the same.
            Assert.Equal(id, tree.SaveTraining(training, url, task));

            Assert.Equal(count, tree.TaskList.Count);
            Assert.Equal("小组测评：检查电解液密度", TeacherClientFixture.OnUi(() => tree.TaskList.Single(t => t.TaskId == id && t.TaskType == 2).Name));
            JObject posted;
            lock (PlatformServer.Server.Data)
                posted = (JObject)PlatformServer.Server.Data.List("classTrainings").Single(t => (int)t["Id"] == id).DeepClone();
            Assert.Equal("小组测评：检查电解液密度", (string)posted["Title"]);
            Assert.Equal(new[] { "检查液面" }, posted["CubeTrainingList"].Select(t => (string)t["Title"]));
        }
    }
}
