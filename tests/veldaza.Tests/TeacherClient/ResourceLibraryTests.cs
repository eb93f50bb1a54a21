/*
 * Exercises the school resource library of the teacher client: listing resources by major, tag and
 * keyword; adding, renaming and deleting a major through its dialog and the page's tree menu;
 * uploading a file with its thumbnail; downloading a public resource only while a paid client
 * right is granted; and flagging .jgr packages whose embedded key is not this machine's. Tests
 * seed the platform server's store with Add, and OpenLibrary logs the teacher in and builds a new
 * SchoolResourceViewModel.Instance at each call, so a reopened library shows what the store holds
 * then. Major searches the whole major tree, and Listed, MajorWindow, Save and UploadList wrap the
 * repeated steps and their waits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows;
using Calnorex.BaiDuBCE;
using Newtonsoft.Json.Linq;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.View.ResourceLibrary;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using veldaza.Tests.BaiDuBCE;
using veldaza.Tests.Communication;
using Xunit;
using SouceLoad = veldaza.ResLibrary.Control.SouceLoad;
using UploadPool = veldaza.Transmission.UploadPool;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The school's resource library of the teacher client (011's SchoolResourceViewModel, its major
    /// dialog and page, the upload list) against the platform stand-in, which keeps the majors, tags
    /// and library resources; uploads go to the BOS stand-in (the proxy).
    /// </summary>
    [Collection("Platform")]
    public class ResourceLibraryTests : TeacherClientTests, IClassFixture<BosServerFixture>
    {
        /// <summary>
        /// The items are built without an Id and the tests read item["Id"] afterwards, so the
        /// returned object is the very instance passed to the store's Add.
        /// </summary>
        static JObject Add(string list, JObject item)
        {
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Add(list, item);
            return item;
        }

        /// <summary>The library (SchoolResourceViewModel.Instance) of the teacher, logged in, once its majors are listed.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenLibrary()
        {
            // The teacher client's right "0001" is granted before the login.
            TeacherClientFixture.GrantClient(true);
            CommanddOtherFuntion.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword);
            // Clearing the singleton makes Instance build a new library that lists the majors from
            // the store as they are now.
            SchoolResourceViewModel.Instance = null;
            SchoolResourceViewModel library = SchoolResourceViewModel.Instance;
            Until(() => library.MajorModels.Any());
            return library;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static object Major(object library, int id)
        {
            // Declared null first so that the lambda can call itself: each major is followed by
            // all of its descendants, depth first.
            Func<IEnumerable<MajorInfo>, IEnumerable<MajorInfo>> all = null;
            all = majors => majors.SelectMany(m => new[] { m }.Concat(all(m.MajorInfoList)));
            // Null when no major in the tree has that id, which the deletion test waits for.
            return all(((SchoolResourceViewModel)library).MajorModels).FirstOrDefault(m => m.Id == id);
        }

        /// <summary>Chooses a major in the tree, as the page's tree does, and waits until the rows of these resources are those expected.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Listed(object library, IEnumerable<JObject> mine, params JObject[] expected)
        {
            // Only the ids of the test's own resources are compared, so other resources in the
            // store do not matter, and both sides are sorted so row order does not.
            var rows = ((SchoolResourceViewModel)library).ResList;
            // The list is filled on the UI thread: it is read there.
            Until(() => TeacherClientFixture.OnUi(() => mine.Select(r => (int)r["Id"]).Intersect(rows.Select(r => r.Id)).OrderBy(i => i).SequenceEqual(expected.Select(r => (int)r["Id"]).OrderBy(i => i))));
        }

        [Fact]
        public void TheSchoolLibraryListsByMajorAndByTag()
        {
            ListByMajorAndTag();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ListByMajorAndTag()
        {
            // A tag type of major 3 with two tags; the tag bar of any major below 3 shows them.
            JObject type = Add("tagTypes", new JObject { ["Name"] = "课型", ["MajorId"] = 3, ["EnterpriseId"] = 1, ["IsDeleted"] = false });
            JObject theory = Add("tags", new JObject { ["Name"] = "理论", ["TagTypeId"] = type["Id"] });
            JObject practice = Add("tags", new JObject { ["Name"] = "实操", ["TagTypeId"] = type["Id"] });
            Func<string, int, JObject, JObject> resource = (name, major, tag) => Add("resources", new JObject
            {
                ["Name"] = name, ["Type"] = ".pdf", ["ResType"] = "pdf", ["MajorId2"] = major, ["EnterpriseId"] = 1, ["Creator"] = 501,
                ["VECTagModels"] = tag == null ? new JArray() : new JArray(new JObject { ["Id"] = tag["Id"], ["Name"] = tag["Name"], ["TagTypeId"] = type["Id"] })
            });
            // Two resources on major 4, one on 3 and one on 2; major 4 lies below major 3, so
            // choosing 3 lists lathe, turning and overview, choosing 4 lists lathe and turning,
            // and engine never shows.
            JObject lathe = resource("车床结构", 4, theory), turning = resource("车削实训", 4, practice), overview = resource("装备制造概论", 3, null), engine = resource("发动机原理", 2, theory);
            var mine = new[] { lathe, turning, overview, engine };
            var library = (SchoolResourceViewModel)OpenLibrary();

            // The command receives the MajorInfo wrapped in an ExCommandParameter, the form in
            // which the tree passes the chosen item.
            library.SelectedItemChangedCommand.Execute(new ExCommandParameter { Parameter = Major(library, 3) });
            Listed(library, mine, lathe, turning, overview);

            library.SelectedItemChangedCommand.Execute(new ExCommandParameter { Parameter = Major(library, 4) });
            Listed(library, mine, lathe, turning);

            // The tags are those of the chosen major's top major (3); choosing one lists what carries it.
            VECTagBindViewModel tags = Until(() => library.VECTagBindViewModels?.FirstOrDefault(t => t.Id == (int)type["Id"]));
            // Only "实操" is checked, so of major 4's two resources only turning, which carries it,
            // remains.
            TeacherClientFixture.OnUi(() => tags.VECTagModels.Single(t => t.TagId == (int)practice["Id"])).IsChecked = true;
            Listed(library, mine, turning);
            // "全部" comes first, then the tags in the order they were added.
            Assert.Equal(new[] { "全部", "理论", "实操" }, tags.VECTagModels.Select(t => t.myName));

            // TagId 0 is the "全部" entry: with it checked both resources of major 4 show again.
            TeacherClientFixture.OnUi(() => tags.VECTagModels.Single(t => t.TagId == 0)).IsChecked = true;
            Listed(library, mine, lathe, turning);
            // The keyword narrows the current list: of lathe and turning only the name containing
            // "车床" remains.
            library.Keyword = "车床";
            library.KeywordSearchCommand.Execute(null);
            Listed(library, mine, lathe);
        }

        [Fact]
        public void AMajorIsAddedRenamedAndDeleted()
        {
            AddRenameDelete();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static object MajorWindow(VECMajorModel major, bool isEditor)
        {
            // Made without running its constructor, so only the fields set here exist; txtName
            // gets a CustomerTextBox because Save writes the name into it.
            var window = (CreateMajorWindow)FormatterServices.GetUninitializedObject(typeof(CreateMajorWindow));
            window.MajorModel = major;
            window.IsEditor = isEditor;
            typeof(CreateMajorWindow).GetField("txtName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new veldaza.UILibrary.Controls.CustomerTextBox());
            return window;
        }

        /// <summary>Types the name into the major dialog and presses OK; waits for its answer.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Save(object window, string name)
        {
            var dialog = (CreateMajorWindow)window;
            ((System.Windows.Controls.TextBox)typeof(CreateMajorWindow).GetField("txtName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = name;
            // The OK button's handler is called with null sender and arguments, as the dialog's OK
            // button would call it.
            typeof(CreateMajorWindow).GetMethod("btnSure_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, null });
            // The handler sets DialogResult to true once the major is saved.
            Until(() => dialog.DialogResult == true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddRenameDelete()
        {
            OpenLibrary();
            // ParentId 3 places the new major under major 3; its Id is 0 until saved.
            var major = new VECMajorModel { ParentId = 3, EnterpriseId = 1 };

            Save(MajorWindow(major, false), "工业机器人");
            // Adding writes the new id back into this same model, which the rename and the
            // deletion then use.
            Assert.True(major.Id > 0);
            // A reopened library lists the majors as the store now has them, with the new one
            // among major 3's children.
            var library = (SchoolResourceViewModel)OpenLibrary();
            Assert.Equal("工业机器人", ((MajorInfo)Major(library, major.Id)).MajorName);
            Assert.Contains(((MajorInfo)Major(library, 3)).MajorInfoList, m => m.Id == major.Id);

            // The same model in edit mode, so the new name goes to the major just added.
            Save(MajorWindow(major, true), "工业机器人技术");
            library = (SchoolResourceViewModel)OpenLibrary();
            Assert.Equal("工业机器人技术", ((MajorInfo)Major(library, major.Id)).MajorName);

            // The tree's menu on the major: delete, confirmed.
            var page = new SchoolResource(true);
            TeacherClientFixture.Answer = true;
            typeof(SchoolResource).GetMethod("Action", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(page, new object[] { new System.Windows.Controls.Control { DataContext = Major(library, major.Id) }, "Del" });
            // The library already open drops the major from its tree; reopening at 410 shows it is
            // gone from the store too, and 411 that its parent stays.
            Until(() => Major(library, major.Id) == null);
            Assert.Null(Major(OpenLibrary(), major.Id));
            Assert.NotNull(Major(library, 3));
        }

        /// <summary>The upload list of the library (UploadListViewModel) for these files, once it has listed them.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object UploadList(int majorId, IList<int> tagIds, params string[] files)
        {
            var library = (SchoolResourceViewModel)OpenLibrary();
            // Built for a major's model, the chosen tag ids and the file paths.
            var uploads = new UploadListViewModel(((MajorInfo)Major(library, majorId)).MyMajorModel, tagIds, files);
            // The window field is public, so GetField finds it without binding flags.
            typeof(UploadListViewModel).GetField("window").SetValue(uploads, new Window());
            uploads.LoadingUploadList();
            // One row per file once the list is loaded.
            Until(() => uploads.UploadListItemViewModels.Count == files.Length);
            return uploads;
        }

        [Fact]
        public void AResourceUploadedWithItsThumbnailIsRegisteredAndListed()
        {
            UploadWithThumbnail(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void UploadWithThumbnail(string dir)
        {
            string file = Path.Combine(dir, "数控编程基础.txt"), picture = Path.Combine(dir, "封面.png");
            File.WriteAllText(file, "G代码与M代码");
            byte[] image = Encoding.ASCII.GetBytes("\x89PNG picture");
            File.WriteAllBytes(picture, image);
            var uploads = (UploadListViewModel)UploadList(4, new List<int>(), file);
            UploadListItemViewModel item = TeacherClientFixture.OnUi(() => uploads.UploadListItemViewModels.Single());
            // The row shows the name without its extension, the extension, major 4's name, and no
            // error.
            Assert.Equal(new object[] { "数控编程基础", ".txt", "数控技术", "" }, new object[] { item.ResName, item.FileExtension, item.VECMajorName, item.ErrorMessage });
            item.ThumbnailPath = picture;
            var registered = new List<object>();
            // The event may be raised off the test thread, so the list is written under its lock.
            EventHandler completed = (sender, e) => { lock (registered) registered.Add(sender); };
            UploadPool.UploadCompleted += completed;
            try
            {
                // The confirmation asked by Submit is answered yes.
                TeacherClientFixture.Answer = true;
                uploads.Submit.Execute(null);
                Until(() => registered.OfType<VECResourcesPageModel>().FirstOrDefault(r => r.Name == "数控编程基础"));
            }
            finally
            {
                // Unsubscribed even when the wait fails, so later uploads do not reach this list.
                UploadPool.UploadCompleted -= completed;
            }

            // Last, since the new record follows any earlier one of that name in the list.
            JObject record = PlatformServer.Server.Data.List("resources").OfType<JObject>().Last(r => (string)r["Name"] == "数控编程基础");
            const string pictures = "http://bj.bcebos.com/v1/mediapublic/";
            Assert.StartsWith(pictures + "VECloud/HeadPicture/", (string)record["PicturePath"]);
            // The thumbnail's bytes read back from the bucket, key after the prefix, are those
            // written at 438.
            Assert.Equal(image, new BosClient("mediapublic").GetObjectBytes(((string)record["PicturePath"]).Substring(pictures.Length), 0, image.Length));
            // Major 4, school 1, creator 501 as in the resources seeded above, and "other" as the
            // type of a .txt file.
            Assert.Equal(new object[] { 4, 1, 501, "other" }, new object[] { (int)record["MajorId2"], (int)record["EnterpriseId"], (int)record["Creator"], (string)record["ResType"] });

            var library = (SchoolResourceViewModel)OpenLibrary();
            library.SelectedItemChangedCommand.Execute(new ExCommandParameter { Parameter = Major(library, 4) });
            // The listed row's image and address are the record's PicturePath and ServerPath.
            ResInfo listed = Until(() => library.ResList.ToList().FirstOrDefault(r => r.Id == (int)record["Id"]));
            Assert.Equal(new object[] { "数控编程基础", ".txt", (string)record["PicturePath"], (string)record["ServerPath"] }, new object[] { listed.Name, listed.Extend, listed.ImageUrl, listed.URL });
        }

        [Fact]
        public void APublicResourceDownloadsOnlyWithThePaidRightForCloudResources()
        {
            DownloadPublic(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DownloadPublic(string dir)
        {
            // The store's files object holds the content that the resource's ServerPath names
            // through "files?name=".
            lock (PlatformServer.Server.Data)
                PlatformServer.Server.Data.Root["files"] = new JObject { ["safety.pdf"] = "%PDF 安全用电规范" };
            // ResOwner "CALNOREX" puts the resource in the public library listed by
            // PublicResourceViewModel.
            JObject resource = Add("resources", new JObject
            {
                ["Name"] = "安全用电规范", ["Type"] = ".pdf", ["ResType"] = "pdf", ["MajorId2"] = 3, ["ResOwner"] = "CALNOREX",
                ["ServerPath"] = veldaza.Communication.TerminalPool.WebApiAddress2 + "files?name=safety.pdf"
            });
            OpenLibrary();
            // Only the cloud resources' right "00012" is withdrawn; "0001", granted by
            // OpenLibrary, stays.
            TeacherClientFixture.GrantClient(false, "00012");
            PublicResourceViewModel._addResourcesInstance = null;
            PublicResourceViewModel cloud = PublicResourceViewModel.AddResourcesInstance;
            ResInfo row = Until(() => cloud.PublicResList.ToList().FirstOrDefault(r => r.Id == (int)resource["Id"]));
            // The downloaded file is written to this folder.
            Globals.config.CacheResource = dir;

            // Cleared under its lock, as messages are added under it.
            lock (TeacherClientFixture.Messages)
                TeacherClientFixture.Messages.Clear();
            cloud.DownLoadCommand.Execute(row);
            Until(() => { lock (TeacherClientFixture.Messages) return TeacherClientFixture.Messages.Contains("该资源尚未授权,无法下载!"); });
            // The refused download is not in the finished list.
            Assert.DoesNotContain(veldaza.Transmission.DownloadPool.DownloadCompleteList, m => m.Id == row.Id);
            TeacherClientFixture.GrantClient(true, "00012");
            try
            {
                cloud.DownLoadCommand.Execute(row);
                Until(() => veldaza.Transmission.DownloadPool.DownloadCompleteList.Any(m => m.Id == row.Id));
            }
            finally
            {
                // The right is withdrawn even if the wait fails, so later tests start without it.
                TeacherClientFixture.GrantClient(false, "00012");
            }
            // Saved under the resource's name and its Type as extension.
            Assert.Equal("%PDF 安全用电规范", File.ReadAllText(Path.Combine(dir, "安全用电规范.pdf")));
            // Exactly one finished entry for the resource.
            Assert.Single(veldaza.Transmission.DownloadPool.DownloadCompleteList.Where(m => m.Id == row.Id));
            Assert.True(row.Downloaded);
        }

        [Fact]
        public void AJgrFileWithAnotherMachinesKeyIsRefusedByTheUploadsKeyCheck()
        {
            JgrKeyCheck(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void JgrKeyCheck(string dir)
        {
            // The key of this machine, as the main window sets it from the device code.
            Globals.AuthCode = "0123456789abcdef0123456789abcdef";
            // The key that the upload list compares a package's embedded key with.
            SouceLoad.NEW_SECURITY = Encoding.Default.GetBytes(Globals.AuthCode);
            Func<string, string, string> package = (name, key) =>
            {
                string path = Path.Combine(dir, name);
                // A package is a body, then the key's bytes, then the trailer SouceLoad.BUFFER_NE.
                File.WriteAllBytes(path, Encoding.ASCII.GetBytes("PK resource body").Concat(Encoding.Default.GetBytes(key)).Concat(SouceLoad.BUFFER_NE).ToArray());
                return path;
            };
            // One package carries this machine's key, the other a different one.
            string mine = package("本机授权.jgr", Globals.AuthCode), other = package("他机授权.jgr", "fedcba9876543210fedcba9876543210");

            var uploads = (UploadListViewModel)UploadList(4, new List<int>(), mine, other);

            // Keyed by the name without extension; a row is refused when its warning panel is
            // visible, here only for the package with the other key.
            var refused = uploads.UploadListItemViewModels.ToDictionary(i => i.ResName, i => i.CanNotUploadWarnPanelVisibility.ToString() == "Visible");
            Assert.Equal(new Dictionary<string, bool> { ["本机授权"] = false, ["他机授权"] = true }, refused);
        }
    }
}
