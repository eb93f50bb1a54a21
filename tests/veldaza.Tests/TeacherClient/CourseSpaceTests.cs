using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;
using veldaza.Communication;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using veldaza.Tests.BaiDuBCE;
using DownloadPool = veldaza.Transmission.DownloadPool;
using Xunit;
using FileInfo = veldaza.DallaVel.Model.FileInfo;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The teacher's cloud space (011's PageCourseSpaceViewModel) as its page drives it: files dropped
    /// on it go to object storage (the BOS stand-in, reached as the proxy) and are recorded on the
    /// platform stand-in, which keeps the space's folders and files for the next read.
    /// </summary>
    [Collection("Platform")]
    public class CourseSpaceTests : TeacherClientTests, IClassFixture<BosServerFixture>
    {
        /// <summary>The space (PageCourseSpaceViewModel) of the teacher, logged in, once its top folder is listed.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenSpace()
        {
            // Set before the login on every space this helper opens, including the refused cloud
            // import below.
            TeacherClientFixture.GrantClient(true);
            CommanddOtherFuntion.Login(veldaza.Tests.Communication.PlatformFixture.Teacher, veldaza.Tests.Communication.PlatformFixture.TeacherPassword);
            // The constructor starts listing the top folder; Loaded waits for that.
            var space = new PageCourseSpaceViewModel();
            Loaded(space);
            return space;
        }

        /// <summary>Waits for the space's list (the signatures name no type of 011, which loads after discovery).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Loaded(object space)
        {
            // task is a non-public instance property, so it is read by reflection. A faulted or
            // cancelled Task also counts as completed, so Until does not wait on those.
            PropertyInfo task = typeof(PageCourseSpaceViewModel).GetProperty("task", BindingFlags.Instance | BindingFlags.NonPublic);
            Until(() => ((Task)task.GetValue(space)).IsCompleted);
        }

        /// <summary>Opens a folder of the list, as a double click does, and waits for its items.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Open(object space, object folder)
        {
            ((FileInfoViewModel)folder).OpenCommand.Execute(null);
            // Waits until the navigation path ends at this folder before waiting on the new
            // listing task, so the old listing is not mistaken for it.
            Until(() => ((PageCourseSpaceViewModel)space).Navigate.Last() == folder);
            Loaded(space);
        }

        /// <summary>Adds a record to the teacher's space on the platform stand-in (what an earlier session left there).</summary>
        static JObject Stored(string name, int type, int parentId, string url = null)
        {
            // Type 1 is a file with a .txt extension; any other type is a folder with no FileType.
            // Parent 0 is the top folder, and Data.Add sets the Id that tests read back.
            var item = new JObject { ["Name"] = name, ["Type"] = type, ["ParentId"] = parentId, ["CustomerId"] = 501, ["FileType"] = type == 1 ? ".txt" : null, ["Url"] = url };
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Add("spaceItems", item);
            return item;
        }

        [Fact]
        public void AFileDroppedOnTheSpaceIsStoredListedRenamedAndDeleted()
        {
            UploadRenameDelete(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UploadRenameDelete(string dir)
        {
            var space = (PageCourseSpaceViewModel)OpenSpace();
            string file = Path.Combine(dir, "电路图讲义.txt");
            File.WriteAllText(file, "第一课：串联与并联");

            // The drop carries the file's path; the drop command uploads it and records it on the
            // platform.
            space.DropCommand.Execute(new ExCommandParameter { EventArgs = new DragEventArgs(file) });

            // Until returns the item once it is listed with a positive Id, which it gets when the
            // platform records it.
            var model = (FileInfoViewModel)Until(() => space.SelectedList.FirstOrDefault(m => m.Name == "电路图讲义" && m.Id > 0));
            // A .txt file is stored under the "other" folder of the bucket.
            Assert.StartsWith("http://bj.bcebos.com/v1/vecloud/VECloud/Resources/other/", model.Url);
            var next = (PageCourseSpaceViewModel)OpenSpaceAgain();
            Assert.Contains(next.SelectedList, m => m.Id == model.Id && m.Url == model.Url && m.Extend == ".txt");

            // UpdateModeling refuses the name the item already has and a name containing a colon,
            // and accepts a new plain name.
            Assert.False(space.UpdateModeling("电路图讲义"));
            Assert.False(space.UpdateModeling("讲义:第一课"));
            Assert.True(space.UpdateModeling("串联电路讲义"));
            model.Name = "串联电路讲义";
            space.UpdateModel(model);
            Until(() => ((PageCourseSpaceViewModel)OpenSpaceAgain()).SelectedList.Any(m => m.Id == model.Id && m.Name == "串联电路讲义"));

            // Answers yes to the delete confirmation.
            TeacherClientFixture.Answer = true;
            space.DeleteModel(model);
            Until(() => !space.SelectedList.Contains(model));
            Assert.DoesNotContain(((PageCourseSpaceViewModel)OpenSpaceAgain()).SelectedList, m => m.Id == model.Id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenSpaceAgain()
        {
            var space = new PageCourseSpaceViewModel();
            Loaded(space);
            return space;
        }

        [Fact]
        public void AFileCopiedIsPastedIntoAnotherFolderButAFolderNotIntoItself()
        {
            CopyAndPaste();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CopyAndPaste()
        {
            JObject source = Stored("复制源讲义", 1, 0, "http://bj.bcebos.com/v1/vecloud/VECloud/Resources/other/copy.txt");
            JObject target = Stored("复制目标", 0, 0);
            var space = (PageCourseSpaceViewModel)OpenSpace();
            // SelectedList is read on the UI thread through OnUi.
            var file = (FileInfoViewModel)TeacherClientFixture.OnUi(() => space.SelectedList.Single(m => m.Id == (int)source["Id"]));
            FileInfo folder = TeacherClientFixture.OnUi(() => space.SelectedList.Single(m => m.Id == (int)target["Id"]));

            file.CopyCommand.Execute(null);
            Open(space, folder);
            // The paste goes into the folder that is open, the target.
            space.PasteCommand.Execute(null);

            FileInfo copy = TeacherClientFixture.OnUi(() => space.SelectedList.Single());
            // The copy keeps the name and the same URL, so it points at the same stored object.
            Assert.Equal(new object[] { "复制源讲义", (string)source["Url"] }, new object[] { copy.Name, copy.Url });
            var again = (PageCourseSpaceViewModel)OpenSpaceAgain();
            Open(again, TeacherClientFixture.OnUi(() => again.SelectedList.Single(m => m.Id == folder.Id)));
            Assert.Equal(copy.Id, TeacherClientFixture.OnUi(() => again.SelectedList.Single().Id));
            // Navigate[0] is the top folder; the original is still among its children, so copying
            // did not move it.
            Assert.Contains(again.Navigate[0].Children, m => m.Id == file.Id);

            // The open folder itself, copied, is not pasted into itself.
            ((FileInfoViewModel)folder).CopyCommand.Execute(null);
            // Pasting the open folder into itself is refused, and the list still holds only the
            // copy.
            space.PasteCommand.Execute(null);
            Assert.Single(space.SelectedList);
        }

        [Fact]
        public void DownloadingAFolderQueuesEachOfItsFilesUnderItsPath()
        {
            DownloadFolder(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DownloadFolder(string dir)
        {
            // Replaces every served file, so the downloads below read exactly these texts.
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Root["files"] = new JObject { ["unit-a.txt"] = "单元一 第一节", ["unit-b.txt"] = "单元一 第二节" };
            string files = TerminalPool.WebApiAddress2 + "files?name=";
            // The tree is 单元一 holding 第一节 and the folder 实验, which holds 第二节.
            JObject unit = Stored("单元一", 0, 0);
            Stored("第一节", 1, (int)unit["Id"], files + "unit-a.txt");
            JObject lab = Stored("实验", 0, (int)unit["Id"]);
            Stored("第二节", 1, (int)lab["Id"], files + "unit-b.txt");
            Globals.LocalFilePath = Directory.CreateDirectory(Path.Combine(dir, "下载")).FullName;
            var space = (PageCourseSpaceViewModel)OpenSpace();

            space.DownloadModelCommand.Execute(TeacherClientFixture.OnUi(() => space.SelectedList.Single(m => m.Id == (int)unit["Id"])));

            // Local paths repeat the folder tree under the download root, and each file name gets
            // the record's .txt extension.
            string first = Path.Combine(dir, "下载", "单元一", "第一节.txt"), second = Path.Combine(dir, "下载", "单元一", "实验", "第二节.txt");
            Until(() => File.Exists(first) && File.Exists(second));
            Assert.Equal("单元一 第一节", File.ReadAllText(first));
            Assert.Equal("单元一 第二节", File.ReadAllText(second));
            // Also waits until the pool lists the nested file as complete, so no download is still
            // running when this test ends.
            Until(() => DownloadPool.DownloadCompleteList.Any(m => m.LocalPath.EndsWith("第二节.txt")));
        }

        [Fact]
        public void ImportingFromTheCloudNeedsAPaidClientRight()
        {
            CloudImportRefused();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CloudImportRefused()
        {
            var space = (PageCourseSpaceViewModel)OpenSpace();
            // Cleared after OpenSpace, so only messages raised by the import remain.
            lock (TeacherClientFixture.Messages)
                TeacherClientFixture.Messages.Clear();

            space.AddCloudCommand.Execute(null);

            // Exactly one message is shown, the refusal, and no import starts.
            Assert.Equal(new[] { "没有权限导入" }, TeacherClientFixture.Messages);
        }
    }
}
