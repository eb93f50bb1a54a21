/*
 * Saves editor documents through their view models, opens them again and compares what comes back.
 * Each test writes into its own temporary folder. A save leaves a lock on the written file in
 * Globals.lockLocalFileStream, so tests that reopen a file release that lock first, and Dispose
 * releases it before deleting the folder. Image files differ only in their last byte, so a
 * reopened image can be matched to the one that was saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using veldaza.CloudCude.Evaluate;
using veldaza.CloudCude.Evaluate.Model;
using Xunit;

namespace veldaza.Tests.Evaluate
{
    /// <summary>
    /// The editor's files, saved and opened again through its view models: exercises (.jgw) and
    /// tests (.jgs) through EvaluateViewModel, training files (.jgt) through PageTrainingViewModel.
    /// </summary>
    [Collection("Evaluate")]
    public class EvaluateFileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own fresh folder.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "evaluate-" + Guid.NewGuid().ToString("N"));

        public EvaluateFileTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            // The open file stays locked by the editor.
            Globals.lockLocalFileStream?.Dispose();
            Globals.lockLocalFileStream = null;
            // Deletion works only once the lock above is released, which is why the stream is
            // disposed first.
            Directory.Delete(root, true);
            // Where PageTrainingViewModel unpacks a training file opened by its full path.
            string unpacked = Path.GetTempPath() + root.TrimStart('/');
            // The unpacked folder mirrors the file's full path inside the temp folder and may not
            // exist, hence the check.
            if (Directory.Exists(unpacked))
            {
                Directory.Delete(unpacked, true);
            }
        }

        /// <summary>
        /// Writes five bytes, the last one given, so each image can be told apart by its content
        /// after reopening.
        /// </summary>
        string Image(string name, byte content)
        {
            string path = Path.Combine(root, name);
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, content });
            return path;
        }

        /// <summary>
        /// Sets the item's text and score, then appends one answer per option, numbered from 1
        /// through MyAnswer.Count + 1 and each pointing back to item.
        /// </summary>
        static IItem Choice(IItem item, string content, float score, params (string text, bool right)[] options)
        {
            item.IContent = content;
            item.Score = score;
            foreach (var (text, right) in options)
            {
                item.MyAnswer.Add(new IAnswer(item.MyAnswer.Count + 1, item) { IContent = text, IsTrue = right });
            }
            return item;
        }

        [Fact]
        public void ExerciseWithEachKindOfItemSavesAndReopens()
        {
            var editor = new EvaluateViewModel("jgw");
            editor.pageViewModel.TaskType = 1;
            editor.pageViewModel.EName = "制动系统练习";
            var page = editor.pageViewModel;
            // The option rows of choice items are WPF controls, so these are built by hand.
            page.Items.Add(Choice(new IExclusiveChoiceViewModel(), "哪个部件产生制动力？", 5, ("制动盘", true), ("雨刮器", false)));
            page.Items.Add(Choice(new IMultipleChoiceViewModel(), "哪些属于制动系统？", 4, ("制动钳", true), ("制动液", true), ("喇叭", false)));
            page.Items.Add(Choice(new ITorFViewModel(), "ABS能防止车轮抱死。", 2, ("正确", true), ("错误", false)));
            page.Items.Add(Choice(new ICompletionViewModel(), "制动液应每__年更换。", 3, ("2", false)));
            page.Items[0].URLImage = Image("question.png", 1);
            page.Items[0].MyAnswer[0].URLImage = Image("option.png", 2);
            IItem text = null, picture = null;
            // The first item raised is the text item from AddItem(4), and the second is the image
            // item from AddItem(5).
            editor.OnItemAdd += item => { if (text == null) text = item; else picture = item; };
            editor.AddItem(4);
            editor.AddItem(5);
            // Text items hold FlowDocument markup; after reopening, only its text is compared
            // through DocumentText.
            text.Document = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"><Paragraph>先阅读说明</Paragraph></FlowDocument>";
            picture.URLImage = Image("diagram.png", 3);
            string file = Path.Combine(root, "制动.jgw");

            editor.Save(file);

            Assert.True(editor.IsSuccess);
            Assert.Equal(file, Globals.LocalPath);
            Assert.False(Globals.IsChange);
            // The editor keeps the open file locked; the teacher client releases it before it reads the file.
            Assert.Throws<IOException>(() => File.OpenRead(file).Dispose());
            // Released by hand so that ZipFile and the reopen below can read the file.
            Globals.lockLocalFileStream.Dispose();
            Globals.lockLocalFileStream = null;
            // The layout 011's CreateTask reads: Data.dat, item images at the top, option images in myBagItems.
            using (var zip = new ZipFile(file))
            {
                // Only file entries are kept, so folder entries do not mix into the names.
                var names = zip.Cast<ZipEntry>().Where(e => e.IsFile).Select(e => e.Name).ToList();
                Assert.Contains("Data.dat", names);
                Assert.Contains(page.Items[0].ImageFileName, names);
                Assert.Contains(picture.ImageFileName, names);
                Assert.Contains("myBagItems/" + page.Items[0].MyAnswer[0].ImageFileName, names);
            }

            var reopened = new EvaluateViewModel("jgw");
            reopened.FillPageViewModel(file);

            var items = reopened.pageViewModel.Items;
            Assert.Equal("制动系统练习", reopened.pageViewModel.EName);
            Assert.Equal(1, reopened.pageViewModel.TaskType);
            // Items come back in saved order, with ItemType 0 to 5 and the matching view model
            // type for each.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, items.Select(i => i.ItemType));
            Assert.Equal(new[] { typeof(IExclusiveChoiceViewModel), typeof(IMultipleChoiceViewModel), typeof(ITorFViewModel), typeof(ICompletionViewModel), typeof(ITextViewModel), typeof(IImageViewModel) }, items.Select(i => i.GetType()));
            // SortInfo.Order is set from each item's position.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, items.Select(i => i.SortInfo.Order));
            Assert.Equal("哪些属于制动系统？", items[1].IContent);
            // Only the first four items have scores; the text and image items are left out.
            Assert.Equal(new float[] { 5, 4, 2, 3 }, items.Take(4).Select(i => i.Score));
            Assert.Equal(new[] { "制动钳", "制动液", "喇叭" }, items[1].MyAnswer.Select(a => a.IContent));
            Assert.Equal(new[] { true, true, false }, items[1].MyAnswer.Select(a => a.IsTrue));
            // Reloaded answers point back to their own item as parent.
            Assert.Same(items[2], items[2].MyAnswer[0].Parent);
            Assert.Equal("先阅读说明", items[4].DocumentText);
            // Images come back unpacked, each under its own path.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1 }, File.ReadAllBytes(items[0].URLImage));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 2 }, File.ReadAllBytes(items[0].MyAnswer[0].URLImage));
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 3 }, File.ReadAllBytes(items[5].URLImage));
            Assert.Equal(file, Globals.LocalPath);
        }

        [Fact]
        public void TestFileKeepsItsTimeLimitThroughTheTeacherClientsSave()
        {
            // As the teacher client's task window hosts the editor: a new test, saved with TaskSave.
            var editor = new EvaluateViewModel("jgs");
            // The task type, time limit and redo flag must all survive the round trip.
            editor.pageViewModel.TaskType = 4;
            editor.pageViewModel.EName = "期中测试";
            editor.pageViewModel.TimeLimit = 45;
            editor.pageViewModel.IsRedoAllowed = true;
            string file = Path.Combine(root, "期中.jgs");

            // TaskSave returns true on success and sets editor.Path to the saved file.
            Assert.True(editor.TaskSave(file));
            Assert.Equal(file, editor.Path);

            Globals.lockLocalFileStream.Dispose();
            Globals.lockLocalFileStream = null;
            var reopened = new EvaluateViewModel("jgs");
            reopened.FillPageViewModel(file);
            Assert.Equal(45, reopened.pageViewModel.TimeLimit);
            Assert.Equal(4, reopened.pageViewModel.TaskType);
            Assert.True(reopened.pageViewModel.IsRedoAllowed);
            Assert.Equal("期中测试", reopened.pageViewModel.EName);
        }

        [Fact]
        public void TaskSaveReportsAFileThatCannotBeWritten()
        {
            var editor = new EvaluateViewModel("jgw");
            // The missing folder makes the write fail; TaskSave then returns false and leaves
            // IsSuccess false instead of throwing.
            Assert.False(editor.TaskSave(Path.Combine(root, "no-such-folder", "a.jgw")));
            Assert.False(editor.IsSuccess);
        }

        [Fact]
        public void TrainingFileWithImagesSavesAndReopens()
        {
            // PageTrainingViewModel is one shared instance, so its list is cleared first to drop
            // what earlier uses left.
            var training = PageTrainingViewModel.Instance;
            training.TrainingList.Clear();
            training.Title = "小组测评：更换制动片";
            var task = new TrainingInfo { ItemType = TrainingItemType.Item, Title = "拆下卡钳", Score = 10 };
            task.ImageKeyList.Add(new KeyValuePair<Guid, string>(Guid.NewGuid(), Image("step.jpg", 7)));
            training.TrainingList.Add(task);
            training.TrainingList.Add(new TrainingInfo { ItemType = TrainingItemType.Image, ImageUrl = Image("caliper.png", 8) });
            training.TrainingList.Add(new TrainingInfo { ItemType = TrainingItemType.Item, Title = "装回卡钳", Score = 5 });
            string file = Path.Combine(root, "制动片.jgt");

            training.Save(file);

            // Training saves report success on WindowMainViewModel.Instance.IsSuccess, not on the
            // training view model.
            Assert.True(WindowMainViewModel.Instance.IsSuccess);
            Globals.lockLocalFileStream.Dispose();
            Globals.lockLocalFileStream = null;
            // Clearing before Load makes sure the asserted values come from the file.
            training.TrainingList.Clear();
            training.Title = null;
            training.Load(file);

            Assert.Equal(file, training.Path);
            Assert.False(Globals.IsChange);
            Assert.Equal("小组测评：更换制动片", training.Title);
            Assert.Equal(new[] { "拆下卡钳", null, "装回卡钳" }, training.TrainingList.Select(t => t.Title));
            // The two tasks are numbered 1 and 2 in order, while the image entry gets 0.
            Assert.Equal(new[] { 1, 0, 2 }, training.TrainingList.Select(t => t.Sort));
            // TotalScore adds the task scores: 10 + 5 = 15, with the image entry adding nothing.
            Assert.Equal(15f, training.TotalScore);
            // The images come back from the file, not from where they were picked.
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 7 }, File.ReadAllBytes(training.TrainingList[0].ImageKeyList[0].Value));
            // After loading, the image path points at the unpacked copy, not at the file that was
            // picked.
            Assert.NotEqual(Path.Combine(root, "caliper.png"), training.TrainingList[1].ImageUrl);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 8 }, File.ReadAllBytes(training.TrainingList[1].ImageUrl));
        }

        [Fact]
        public void RecentFilesAreKeptNewestFirstAndReadBackAtStart()
        {
            // Globals is static, so entries left by earlier tests are cleared first.
            Globals.LocalFileList.Clear();
            WindowMainViewModel.Instance.AddLocalFile(@"D:\课程\制动.v1.jgw");
            WindowMainViewModel.Instance.AddLocalFile(@"D:\课程\期中.jgs");
            // The same name again moves to the top instead of being listed twice.
            WindowMainViewModel.Instance.AddLocalFile(@"E:\备份\制动.v1.jgw");

            // The program reads the list when it starts: run Globals' start again.
            typeof(Globals).TypeInitializer.Invoke(null, null);

            // The first and third paths share the name 制动.v1, so one entry remains, moved to the
            // top with the newer path; FileName drops only the last extension.
            Assert.Equal(new[] { "制动.v1", "期中" }, Globals.LocalFileList.Select(f => f.FileName));
            Assert.Equal(new[] { @"E:\备份\制动.v1.jgw", @"D:\课程\期中.jgs" }, Globals.LocalFileList.Select(f => f.FilePath));
        }
    }
}
