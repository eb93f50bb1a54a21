using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using Newtonsoft.Json.Linq;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using Xunit;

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
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public LibrariesTests()
        {
            TeacherClientFixture.Load();
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            lock (PlatformServer.Server.Data)
                SchoolAuth(101)["TrialStatus"] = 1;
        }

        internal static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>The teacher logs in, with the main window on the tab of that name, downloads going to folder.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogIn(string tab, string folder)
        {
            TeacherClientFixture.GrantClient(true);
            CommanddOtherFuntion.Login("teacher01", "Teach#2024");
            Globals.mainWindowNew = (MainWindowNew)FormatterServices.GetUninitializedObject(typeof(MainWindowNew));
            Globals.mainWindowNew.selectNavigation = (SelectNavigationButtonEnum)Enum.Parse(typeof(SelectNavigationButtonEnum), tab);
            Globals.LocalFilePath = folder;
            lock (TeacherClientFixture.Messages)
                TeacherClientFixture.Messages.Clear();
        }

        static JObject SchoolAuth(int packageId)
        {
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
            LogIn("CloudCoursePackage", dir);
            PageCloudCoursePackageViewModel._instance = null;
            var page = PageCloudCoursePackageViewModel.Instance;
            Until(() => page.CloudAuthCoursePackageList.Count == 1);
            var major = page.CloudAuthCoursePackageList.Single();
            Assert.Equal("电气自动化技术", major.Major);
            var trial = major.SchoolAuthCourses.Single(c => c.Id == 101);
            var refused = major.SchoolAuthCourses.Single(c => c.Id == 102);
            Assert.Equal(1, trial.TrialStatus);
            Assert.Equal(2, refused.TrialStatus);

            // A refused package does not open; one on trial lists its folders and resources.
            refused.OpenCommand.Execute(refused);
            Assert.Equal("试用期已过，您没有该权限!", TeacherClientFixture.Messages.Last());
            trial.OpenCommand.Execute(trial);
            var item = CloudCoursePackageItemViewModel.Instance;
            Until(() => item.CoursePackageDirectoryList.Count == 2 && item.CoursePackageDirectoryList[0].Children.Count == 1);
            Assert.Equal(new[] { "项目一 安全用电", "项目二 直流电路" }, item.CoursePackageDirectoryList.Select(d => d.Name));
            Assert.Equal("任务1 触电急救", item.CoursePackageDirectoryList[0].Children.Single().Name);
            Assert.Same(page.CloudCoursePackageItemControl, page.ShowSchoolCourseControl);
            item.SelectedDirectoryCommand.Execute(item.CoursePackageDirectoryList[0]);
            Until(() => item.ResourceOrFolderModelList.Count == 2);
            Assert.Equal(new[] { "云立方课程包", "电工技术基础", "项目一 安全用电" }, item.NavigateList.Select(n => n.Name));

            // Its resources download as a trial's, through the download pool.
            var rules = item.ResourceOrFolderModelList.Single(r => r.Name == "安全用电规范");
            Assert.Equal(1, rules.TrialStatus);
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Root["files"]["safety-rules.pdf"] = "停电、验电、挂接地线";
            item.DownloadCommand.Execute(rules);
            Until(() => rules.IsDownloaded);
            Assert.Equal("停电、验电、挂接地线", File.ReadAllText(rules.LocalPath));
            Assert.StartsWith(dir, rules.LocalPath);

            // Only a package the school has bought (TrialStatus 0) builds a course: the wizard opens
            // with the package's projects as the course's content.
            foreach (var package in new[] { trial, refused })
            {
                page.CurrentSelectCoursePackage = package;
                Thread.Sleep(350);
                page.BuildCourseCommand.Execute(null);
                Assert.Equal("试用和过期课程包不能生成课程!", TeacherClientFixture.Messages.Last());
            }
            lock (PlatformServer.Server.Data)
                SchoolAuth(101)["TrialStatus"] = 0;
            page.RefreshCommand.Execute(null);
            Until(() => page.CloudAuthCoursePackageList.Count == 1);
            page.CurrentSelectCoursePackage = page.CloudAuthCoursePackageList.Single().SchoolAuthCourses.Single(c => c.Id == 101);
            Assert.Equal(0, page.CurrentSelectCoursePackage.TrialStatus);
            Thread.Sleep(350);
            page.BuildCourseCommand.Execute(null);
            var wizard = (CreateCourseViewModel)((CreateCourseWindow)(object)System.Windows.Window.Dialogs.Last()).DataContext;
            Assert.Equal(101, wizard.CurrentImportCourseContent.CoursePackage.ID);
            Assert.Equal(new[] { 1101, 1102 }, wizard.CurrentImportCourseContent.ProjectPackageList.Select(p => p.ID));
            Assert.Equal("电工技术基础", wizard.myCourseInfo.Title);
        }
    }
}
