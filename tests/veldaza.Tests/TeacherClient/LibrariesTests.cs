/*
 * Drives the teacher client's cloud course package, school course library and cloud training
 * package tabs from their view models down to the platform server's JSON data. Each fact hands its
 * folder to a NoInlining static helper. The helper logs in through LogIn, clears the tab's
 * singleton view model, builds a fresh one on the UI thread with OnUi and polls with Until while
 * loads finish on worker threads. Helpers change shared seeded data (trial status, share status,
 * training package rights, built courses), always under a lock on Data, and Dispose puts each
 * change back so later tests in the "Platform" collection see the seed.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Calnorex.BaiDuBCE;
using Newtonsoft.Json.Linq;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse;
using veldaza.DallaVel.WPF.View.CloudTrainingPackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using veldaza.DallaVel.WPF.ViewModel.CloudTrainingPackage;
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;
using veldaza.Tests.BaiDuBCE;
using Xunit;
using static veldaza.Tests.TeacherClient.TeacherClientFixture;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The teacher client's (011) cloud course packages, cloud training packages and school course
    /// library, each from its tab's view model to the platform stand-in, as a logged-in teacher
    /// of the seeded school. The methods that name 011's types run after TeacherClientFixture.Load.
    /// </summary>
    [Collection("Platform")]
    public class LibrariesTests : IDisposable
    {
        /// <summary>
        /// A fresh folder under the temp path with a random name, used as the download destination;
        /// Dispose deletes it with everything in it.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public LibrariesTests()
        {
            // Runs the fixture's static constructor, which hooks assembly resolution and starts
            // the UI thread, before a NoInlining helper is compiled and so resolves the client's
            // types.
            TeacherClientFixture.Load();
        }

        public void Dispose()
        {
            // The folder goes first, then the shared data is restored under the same lock the
            // tests take.
            Directory.Delete(dir, true);
            lock (PlatformServer.Server.Data)
            {
                // CoursePackages sets package 101's TrialStatus to 0 (bought) to build a course; 1
                // puts it back on trial.
                SchoolAuth(101)["TrialStatus"] = 1;
                // SharedCourses deletes share course 301, which leaves its Status at -1; 0 makes
                // it listed again.
                PlatformServer.Server.Data.List("shareCourses").OfType<JObject>().Single(c => (int)c["Id"] == 301)["Status"] = 0;
                // Empties the list, removing the right that TrainingPackages adds for package 201.
                PlatformServer.Server.Data.List("schoolPTPackages").Clear();
                // Every course built from package 101 goes, with its folder rows matched by
                // CubeCourseId; ToList snapshots each sequence first, so removals don't change
                // what is being enumerated.
                foreach (JObject course in PlatformServer.Server.Data.List("classCourses").OfType<JObject>().Where(c => (int?)c["CoursePackageId"] == 101).ToList())
                {
                    PlatformServer.Server.Data.List("classCourseDirs").Where(p => (int)p["CubeCourseId"] == (int)course["Id"]).ToList().ForEach(p => p.Remove());
                    course.Remove();
                }
            }
        }

        /// <summary>Waits (10 s at most) until condition, seen from the UI thread, holds.</summary>
        internal static void Until(Func<bool> condition)
        {
            // Up to 100 checks 100 ms apart, about 10 s. The condition runs on the UI thread
            // because that thread fills the collections it reads. The final assertion checks once
            // more, so a timeout fails the test.
            for (int i = 0; i < 100 && !OnUi(condition); i++)
                Thread.Sleep(100);
            Assert.True(OnUi(condition));
        }

        /// <summary>The teacher logs in, with the main window on the tab of that name, downloads going to folder.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogIn(string tab, string folder)
        {
            // The teacher client's paid right is granted to every seeded user before logging in.
            TeacherClientFixture.GrantClient(true);
            CommanddOtherFuntion.Login("teacher01", "Teach#2024");
            // Built without its constructor, so no WPF window code runs; only selectNavigation is
            // set, parsed from the tab name, and Enum.Parse throws on a name that is not a member.
            Globals.mainWindowNew = (MainWindowNew)FormatterServices.GetUninitializedObject(typeof(MainWindowNew));
            Globals.mainWindowNew.selectNavigation = (SelectNavigationButtonEnum)Enum.Parse(typeof(SelectNavigationButtonEnum), tab);
            // Downloads land here, which is why the tests check that LocalPath starts with dir.
            Globals.LocalFilePath = folder;
            // Cleared so that Messages.Last() in the test is a message of this test's own actions.
            lock (TeacherClientFixture.Messages)
                TeacherClientFixture.Messages.Clear();
        }

        static JObject SchoolAuth(int packageId)
        {
            // Single throws if the seed holds no authorization for the package, or more than one.
            return PlatformServer.Server.Data.List("schoolAuthCourses").OfType<JObject>().Single(a => (int)a["CoursePackageId"] == packageId);
        }

        [Fact]
        public void LicensedPackagesListTheirFoldersAndOnlyABoughtOneBuildsACourse()
        {
            CoursePackages(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CoursePackages(string dir)
        {
            // The tab's singleton is cleared so Instance builds a new view model that loads from
            // the server, not one cached by an earlier test.
            LogIn("CloudCoursePackage", dir);
            PageCloudCoursePackageViewModel._instance = null;
            var page = OnUi(() => PageCloudCoursePackageViewModel.Instance);
            // The seed holds one major, whose group carries packages 101 and 102.
            Until(() => page.CloudAuthCoursePackageList.Count == 1);
            var major = OnUi(() => page.CloudAuthCoursePackageList.Single());
            Assert.Equal("电气自动化技术", major.Major);
            var trial = OnUi(() => major.SchoolAuthCourses.Single(c => c.Id == 101));
            var refused = OnUi(() => major.SchoolAuthCourses.Single(c => c.Id == 102));
            // Per the seed, package 101 is on trial (1) and package 102 is refused (2).
            Assert.Equal(1, trial.TrialStatus);
            Assert.Equal(2, refused.TrialStatus);

            // A refused package does not open; one on trial lists its folders and resources.
            OnUi(() => refused.OpenCommand.Execute(refused));
            Assert.Equal("试用期已过，您没有该权限!", TeacherClientFixture.Messages.Last());
            OnUi(() => trial.OpenCommand.Execute(trial));
            var item = OnUi(() => CloudCoursePackageItemViewModel.Instance);
            // Waits until both top folders and the first folder's one child have arrived.
            Until(() => item.CoursePackageDirectoryList.Count == 2 && item.CoursePackageDirectoryList[0].Children.Count == 1);
            Assert.Equal(new[] { "项目一 安全用电", "项目二 直流电路" }, OnUi(() => item.CoursePackageDirectoryList.Select(d => d.Name).ToList()));
            Assert.Equal("任务1 触电急救", OnUi(() => item.CoursePackageDirectoryList[0].Children.Single().Name));
            // Opening a package switches the page's shown control to the package item control.
            Assert.Same(page.CloudCoursePackageItemControl, page.ShowSchoolCourseControl);
            OnUi(() => item.SelectedDirectoryCommand.Execute(item.CoursePackageDirectoryList[0]));
            Until(() => item.ResourceOrFolderModelList.Count == 2);
            // The navigation trail runs from the root through the package to the selected folder.
            Assert.Equal(new[] { "云立方课程包", "电工技术基础", "项目一 安全用电" }, item.NavigateList.Select(n => n.Name));

            // Its resources download as a trial's, through the download pool.
            var rules = OnUi(() => item.ResourceOrFolderModelList.Single(r => r.Name == "安全用电规范"));
            // The resource carries its package's trial status.
            Assert.Equal(1, rules.TrialStatus);
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Root["files"]["safety-rules.pdf"] = "停电、验电、挂接地线";
            OnUi(() => item.DownloadCommand.Execute(rules));
            Until(() => rules.IsDownloaded);
            Assert.Equal("停电、验电、挂接地线", File.ReadAllText(rules.LocalPath));
            Assert.StartsWith(dir, rules.LocalPath);

            // Only a package the school has bought (TrialStatus 0) builds a course: the wizard opens
            // with the package's projects as the course's content, and creates the course with them.
            foreach (var package in new[] { trial, refused })
            {
                // Trial (1) and refused (2) packages both meet the same refusal.
                page.CurrentSelectCoursePackage = package;
                Thread.Sleep(350);
                OnUi(() => page.BuildCourseCommand.Execute(null));
                Assert.Equal("试用和过期课程包不能生成课程!", TeacherClientFixture.Messages.Last());
            }
            lock (PlatformServer.Server.Data)
                SchoolAuth(101)["TrialStatus"] = 0;
            // The refresh reloads the list. The old objects still hold TrialStatus 1, so package
            // 101 is picked again from the new list.
            OnUi(() => page.RefreshCommand.Execute(null));
            Until(() => page.CloudAuthCoursePackageList.Count == 1);
            page.CurrentSelectCoursePackage = OnUi(() => page.CloudAuthCoursePackageList.Single().SchoolAuthCourses.Single(c => c.Id == 101));
            Assert.Equal(0, page.CurrentSelectCoursePackage.TrialStatus);
            Thread.Sleep(350);
            OnUi(() => page.BuildCourseCommand.Execute(null));
            // The wizard is the newest dialog shown, and its DataContext is the creation view
            // model.
            var wizard = (CreateCourseViewModel)((CreateCourseWindow)(object)System.Windows.Window.Dialogs.Last()).DataContext;
            Assert.Equal(101, wizard.CurrentImportCourseContent.CoursePackage.ID);
            // The package's two projects, 1101 and 1102, in order, become the course's content.
            Assert.Equal(new[] { 1101, 1102 }, wizard.CurrentImportCourseContent.ProjectPackageList.Select(p => p.ID));
            Assert.Equal("电工技术基础", wizard.myCourseInfo.Title);
            Thread.Sleep(350);
            OnUi(() => wizard.NextCreateCourseCommand.Execute(null));
            // Step 3 is reached once the course has been created on the server.
            Until(() => wizard.CurrentStep == 3);
            lock (PlatformServer.Server.Data)
            {
                // The course just created is the last row, and Dispose later finds it by
                // CoursePackageId 101.
                JObject course = PlatformServer.Server.Data.List("classCourses").OfType<JObject>().Last();
                Assert.Equal("电工技术基础", (string)course["Title"]);
                Assert.Equal(101, (int)course["CoursePackageId"]);
                // UniqueCode is a digit string, and c - '0' turns each character into its number:
                // "0427" gives 0, 4, 2, 7, which must equal InvitedCode.
                Assert.Equal(wizard.InvitedCode, ((string)course["UniqueCode"]).Select(c => c - '0'));
                // One folder row per project, named after it, under the new course's Id.
                Assert.Equal(new[] { "项目一 安全用电", "项目二 直流电路" }, PlatformServer.Server.Data.List("classCourseDirs").Where(p => (int)p["CubeCourseId"] == (int)course["Id"]).Select(p => (string)p["Name"]));
            }
        }
    
        [Fact]
        public void SharedCoursesOpenToTheirFoldersAndTasksAndOnlyTheirSharerDeletesOne()
        {
            SharedCourses(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SharedCourses(string dir)
        {
            LogIn("SchoolCourseLibrary", dir);
            PageSchoolCourseLibraryViewModel._instance = null;
            var page = OnUi(() => PageSchoolCourseLibraryViewModel.Instance);
            // Waits for the teacher's own shared course and for one major group holding another
            // teacher's course.
            Until(() => page.SchoolCourseLibraryList.Count == 1 && page.SchoolCourseLibraryMajor.Count == 1);
            var own = OnUi(() => page.SchoolCourseLibraryList.Single());
            var other = OnUi(() => page.SchoolCourseLibraryMajor.Single().SchoolCourseLibraryList.Single());
            Assert.Equal("电工基础（共享）", own.Title);
            Assert.Equal("王老师", other.ShareUserName);

            // A course opens on its folders and the resources at its root; a task folder lists its
            // tasks, whose exercise previews in the exercise editor's window.
            OnUi(() => own.OpenCommand.Execute(own));
            var item = OnUi(() => SchoolCourseLibraryItemViewModel.Instance);
            // An opened course shows two folders and one resource at its root.
            Until(() => item.CoursePackageDirectoryList.Count == 2 && item.ResourceOrFolderModelList.Count == 1);
            Assert.Same(page.schoolCourseLibraryItemControl, page.ShowSchoolCourseLibraryControl);
            OnUi(() => item.SelectedDirectoryCommand.Execute(item.CoursePackageDirectoryList[0]));
            Until(() => item.ResourceOrFolderModelList.Count == 1 && item.ResourceOrFolderModelList[0].Name == "课程标准");
            // A resource of it, copied, is pasted into the teacher's space.
            OnUi(() => item.CopyCommand.Execute(item.ResourceOrFolderModelList[0]));
            var space = OnUi(() => new PageCourseSpaceViewModel());
            // The space is brought to its loaded state by CourseSpaceTests.Loaded before pasting.
            CourseSpaceTests.Loaded(space);
            OnUi(() => space.PasteCommand.Execute(null));
            Until(() => space.SelectedList.Any(f => f.Name == "课程标准"));
            lock (PlatformServer.Server.Data)
                Assert.Contains(PlatformServer.Server.Data.List("spaceItems").OfType<JObject>(), f => (string)f["Name"] == "课程标准" && (string)f["Url"] == "http://127.0.0.1:18080/files?name=course-outline.pdf");
            OnUi(() => item.SelectedDirectoryCommand.Execute(item.CoursePackageDirectoryList[1]));
            // The second folder is a task folder, so it lists tasks and shows the task list
            // control.
            Until(() => item.TaskModelList.Count == 1);
            Assert.Same(item.taskListControl, item.ShowItemControl);
            // (The window itself needs WPF past its first lines, after the exercise is read.)
            Record.Exception(() => OnUi(() => item.ShowPreviewCommand.Execute(item.TaskModelList[0])));
            // The exercise editor's singleton holds the record that the preview read before the
            // window failed.
            Assert.Equal("安全用电练习", ExerciseEvaluationViewModel.Instance.ExerciseAnswerRecordsDetail.CubeExerciseName);

            // Only its sharer deletes a course; it leaves the library.
            OnUi(() => page.DeleteCourseCommand.Execute(other));
            // Another teacher's course is refused with a message, and nothing is deleted.
            Assert.Equal("只能删除自己共享的课程", TeacherClientFixture.Messages.Last());
            OnUi(() => page.DeleteCourseCommand.Execute(own));
            // The teacher's own course leaves the list at once. After a refresh the major group is
            // back while the own list stays empty.
            Until(() => page.SchoolCourseLibraryList.Count == 0);
            OnUi(() => page.RefreshCommand.Execute(null));
            Until(() => page.SchoolCourseLibraryMajor.Count == 1);
            Assert.Empty(page.SchoolCourseLibraryList);
            lock (PlatformServer.Server.Data)
                Assert.Equal(-1, (int)PlatformServer.Server.Data.List("shareCourses").OfType<JObject>().Single(c => (int)c["Id"] == 301)["Status"]);
        }
    
        [Fact]
        public void ACourseSharedFromMyCoursesOpensInTheSchoolLibraryOnItsProjects()
        {
            ShareAndBrowse(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ShareAndBrowse(string dir)
        {
            LogIn("SchoolCourseLibrary", dir);
            const string title = "汽车电气系统检修（共享）";
            // Shares course 1 under a title unique to this test, so its row can be found and
            // removed again.
            var share = new ShareCourseViewModel(new ShareCourseInput { CourseId = 1, Title = title, CourseExplain = "" });
            string cover = Path.Combine(dir, "封面.png");
            // A few bytes written as the cover file, read back from object storage later for
            // comparison.
            byte[] image = Encoding.ASCII.GetBytes("\x89PNG cover");
            File.WriteAllBytes(cover, image);
            // The process-wide default proxy is saved and put back in finally, so whatever it
            // holds after this test doesn't reach later tests.
            System.Net.IWebProxy proxy = System.Net.WebRequest.DefaultWebProxy;
            // The object storage server starts with the secret key from the app settings.
            Stubs.BosServer storage = BosServerFixture.Start(System.Configuration.ConfigurationManager.AppSettings["BaiduBosSK"]);
            try
            {
                // The cover that BrowsePictureCommand's dialog picks (its preview, a WPF bitmap, is not made here).
                typeof(ShareCourseViewModel).GetProperty("ThumbnailPath", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(share, cover);
                // ShareCourseCommand takes a window as its parameter, and a new one is passed
                // here.
                OnUi(() => share.ShareCourseCommand.Execute(new System.Windows.Window()));
                // The share ends with its notice, once it has posted the course to the library's page
                // that was open: the new page is made after that, and lists the course once.
                Until(() => { lock (Messages) return Messages.Contains("共享成功!"); });
                // The picked cover went to object storage, and the course was shared with its address.
                const string pictures = "http://bj.bcebos.com/v1/mediapublic/";
                string courseImg;
                lock (PlatformServer.Server.Data)
                    courseImg = (string)PlatformServer.Server.Data.List("shareCourses").OfType<JObject>().Single(c => (string)c["Title"] == title)["CourseImg"];
                Assert.StartsWith(pictures, courseImg);
                // The object key is the address past the bucket prefix; the stored bytes must
                // equal the cover's.
                Assert.Equal(image, new BosClient("mediapublic").GetObjectBytes(courseImg.Substring(pictures.Length), 0, image.Length));
                // The page is rebuilt after the share so its load lists the new course from the
                // server.
                PageSchoolCourseLibraryViewModel._instance = null;
                var page = OnUi(() => PageSchoolCourseLibraryViewModel.Instance);
                Until(() => page.SchoolCourseLibraryList.Any(c => c.Title == title));
                var own = OnUi(() => page.SchoolCourseLibraryList.Single(c => c.Title == title));
                OnUi(() => own.OpenCommand.Execute(own));
                var item = OnUi(() => SchoolCourseLibraryItemViewModel.Instance);
                // The shared course opens on the projects of course 1.
                Until(() => item.CoursePackageDirectoryList.Any(d => d.Name == "项目一 蓄电池检测"));
            }
            finally
            {
                // Runs whether or not the assertions pass: the proxy, the storage server and the
                // share row are all cleaned up.
                System.Net.WebRequest.DefaultWebProxy = proxy;
                storage.Dispose();
                lock (PlatformServer.Server.Data)
                    PlatformServer.Server.Data.List("shareCourses").OfType<JObject>().Where(c => (string)c["Title"] == title).ToList().ForEach(c => c.Remove());
            }
        }

        [Fact]
        public void TheSchoolsTrainingPackagesListAndTheirResourcesDownloadThroughThePool()
        {
            TrainingPackages(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void TrainingPackages(string dir)
        {
            LogIn("CloudTrainingPackage", dir);
            PageCloudTrainingPackageViewModel._instance = null;
            var page = OnUi(() => PageCloudTrainingPackageViewModel.Instance);
            // With no training package right yet, the page first shows its empty state.
            Until(() => page.IsNoDataVisibility.ToString() == "Visible");

            // The school's package (a right that no seed grants) lists its folders.
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.List("schoolPTPackages").Add(new JObject { ["EnterpriseId"] = 1, ["PTPackageId"] = 201 });
            OnUi(() => page.RefreshCommand.Execute(null));
            Until(() => page.TrainingPackageList.Count == 1);
            // The package has a single folder, and opening it selects it and shows the item
            // control.
            var folder = OnUi(() => page.TrainingPackageList.Single().ptPackageDirs.Single());
            OnUi(() => folder.OpenCommand.Execute(folder));
            Assert.Same(folder, page.SelectedPackageDir);
            Assert.Same(page.cloudTrainingPackageItemControl, page.ShowContentControl);

            // A resource downloads (its menu's "下载") through the download pool into the folder chosen.
            var guide = OnUi(() => folder.PTDirRess.Single(r => r.Name == "照明电路安装指导书"));
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Root["files"]["lighting-guide.pdf"] = "单控开关接线";
            // DownloadModel is the item control's non-public handler behind the resource menu's
            // download, so reflection calls it with the resource, as the menu would.
            typeof(CloudTrainingPackageItemControl).GetMethod("DownloadModel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(page.cloudTrainingPackageItemControl, new object[] { guide });
            Until(() => guide.IsDownloaded);
            Assert.Equal("单控开关接线", File.ReadAllText(guide.LocalPath));
            // The file lands in the folder that LogIn set as Globals.LocalFilePath.
            Assert.StartsWith(dir, guide.LocalPath);
        }
    }
}
