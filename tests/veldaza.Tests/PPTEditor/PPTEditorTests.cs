using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Newtonsoft.Json.Linq;
using veldaza.PPTEditor;
using veldaza.Tests.TeacherClient;
using Xunit;
using Globals = veldaza.PPTEditor.Common.Globals;

namespace veldaza.Tests.PPTEditor
{
    /// <summary>
    /// The PowerPoint add-in (015), loaded into the PowerPoint stand-in as PowerPoint loads it, with
    /// its forms shown as the ribbon's buttons open them. Its forms are Windows Forms, which Mono
    /// draws on an X display: where there is none (DISPLAY unset), these tests start Xvfb for theirs,
    /// which ends after the test host.
    /// </summary>
    [Collection("Platform")]
    public class PPTEditorTests
    {
        /// <summary>
        /// A static constructor runs before the first instance is built, so the display is set up
        /// before any form of this class exists.
        /// </summary>
        static PPTEditorTests()
        {
            TeacherClientFixture.Display();
        }

        /// <summary>
        /// Computed once, when the type is loaded; a later change to appCachePath does not move
        /// this path.
        /// </summary>
        static readonly string AutoLoginFile = veldaza.ResLibrary.Globals.appCachePath + "\\" + ControlLogin.AutoLoginFlag;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and none
        /// starts signed in from an earlier one.
        /// </summary>
        public PPTEditorTests()
        {
            TeacherClientFixture.Load();
            Globals.LoginUserInfo = null;
        }

        [Fact]
        public void TheLoginFormKeepsTheLoginThatTheRibbonsLoadSignsInWith()
        {
            // Deleting first ensures the file read below is the one this form wrote.
            File.Delete(AutoLoginFile);
            using (var form = new frmLogin())
            {
                form.Show();
                Find<TextBox>(form, "txtUserName").Text = "teacher01";
                Find<TextBox>(form, "txtPassword").Text = "Teach#2024";
                Find<CheckBox>(form, "chkAutoLogin").Checked = true;
                // PerformClick runs the login handler synchronously, so the file exists once the
                // form is disposed.
                Find<Button>(form, "btnLogin").PerformClick();
            }
            // The user name is kept; the password is not kept in plain text.
            Assert.Equal("teacher01", File.ReadAllLines(AutoLoginFile)[0]);
            // Only the first line is compared with the name, but the whole file is searched for
            // the password, so any stored form of it passes as long as it is not verbatim.
            Assert.DoesNotContain("Teach#2024", File.ReadAllText(AutoLoginFile));

            // PowerPoint's next start: the ribbon's load signs in from the file and shows the user.
            Globals.LoginUserInfo = null;
            // A new Application stands for the next start. LoginUserInfo was cleared just above,
            // so any sign-in can come only from the file.
            RibbonBase ribbon = LoadWhenLoggedIn(new Microsoft.Office.Interop.PowerPoint.Application(null));
            // Once signed in, the logoff split button is labelled with the user name.
            Assert.Equal("teacher01", RibbonItem<RibbonSplitButton>(ribbon, "splitButtonLogoff").Label);
            Assert.False(RibbonItem<RibbonButton>(ribbon, "btnLogin").Visible);
            Assert.Equal("李老师", Globals.LoginUserInfo.Name);
            // The device licence stays refused.
            Assert.False(veldaza.ResLibrary.Globals.AuthValid);

            // The logoff button lives inside the split button; RibbonItem finds it among that
            // button's items.
            RibbonItem<RibbonButton>(ribbon, "btnLogoff").PerformClick();
            Assert.Null(Globals.LoginUserInfo);
            Assert.True(RibbonItem<RibbonButton>(ribbon, "btnLogin").Visible);
        }

        [Fact]
        public void AnAddedResourceIsCopiedBesideThePresentationAndLinkedFromAPicture()
        {
            // Line one holds the user name; line two holds the password, protected with DPAPI for
            // the current user and Base64 encoded. That is enough for the ribbon's load to sign in
            // without the form.
            File.WriteAllLines(AutoLoginFile, new[] { "teacher01", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes("Teach#2024"), null, DataProtectionScope.CurrentUser)) });
            // With no path, this presentation counts as unsaved.
            var unsaved = new Microsoft.Office.Interop.PowerPoint.Application(null);
            RibbonBase ribbon = LoadWhenLoggedIn(unsaved);
            var refusal = Assert.Throws<InvalidOperationException>(() => RibbonItem<RibbonButton>(ribbon, "button4").PerformClick());
            Assert.Equal("MessageBox: 插入素材前，请先保存PPT课件。", refusal.Message);

            // A random temp folder stands for where the presentation is saved; the resource is
            // expected to be copied here.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            JObject resource = AddResource("液压传动原理", "pdf", "hydraulics.pdf", "液压传动原理的讲义");
            var application = new Microsoft.Office.Interop.PowerPoint.Application(Path.Combine(folder, "第一课.pptx"));
            ribbon = LoadWhenLoggedIn(application);
            // The list opens over the ribbon: the resource is chosen and inserted there.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            var clock = Stopwatch.StartNew();
            bool chosen = false;
            // The list opens inside button4's click, so that call does not return until the list
            // closes. A Windows Forms timer ticks on the UI thread while that form's loop runs,
            // which is how the test acts on the open list.
            timer.Tick += (sender, e) =>
            {
                frmResList list = System.Windows.Forms.Application.OpenForms.OfType<frmResList>().FirstOrDefault();
                // chosen makes the selection and the add happen only on the first tick that finds
                // the list.
                if (list != null && !chosen)
                {
                    chosen = true;
                    Find<ListView>(list, "lvResources").Items.Cast<ListViewItem>().Single(i => i.Text == "液压传动原理").Selected = true;
                    Find<Button>(list, "btnAdd").PerformClick();
                }
                else if (list != null && clock.Elapsed > TimeSpan.FromSeconds(20))
                {
                    list.Close(); // nothing was added: the checks below fail
                }
            };
            try
            {
                // The timer is started before the click so that its ticks arrive while the list is
                // open.
                timer.Start();
                RibbonItem<RibbonButton>(ribbon, "button4").PerformClick();

                Assert.Equal("液压传动原理的讲义", File.ReadAllText(Path.Combine(folder, "液压传动原理.pdf")));
                Shape picture = application.ActiveWindow.Selection.SlideRange.Shapes.Single();
                // The link is just the file name, a relative address that resolves beside the
                // presentation.
                Assert.Equal("液压传动原理.pdf", picture.ActionSettings[PpMouseActivation.ppMouseClick].Hyperlink.Address);
                Assert.EndsWith("defaultImage.png", picture.PictureFile);
                Assert.True(picture.LinkToFile);
            }
            finally
            {
                timer.Dispose();
                veldaza.ResLibrary.Control.DownloadPool.Remove((int)resource["Id"]);
                RemoveResources(resource);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheResourceListPagesThroughTheLibrarysResourcesOfOneType()
        {
            Globals.LoginUserInfo = veldaza.Tests.Communication.PlatformFixture.LogIn();
            // Twelve excel resources make two pages of ten. The word resource checks that only the
            // chosen type is listed.
            JObject[] resources = Enumerable.Range(1, 12).Select(i => AddResource("表格" + i.ToString("00"), "excel", "t.xlsx", "")).ToArray();
            JObject word = AddResource("表格说明", "word", "t.docx", "");
            try
            {
                using (frmResList form = frmResList.Create())
                {
                    form.Show();
                    // Checking the type reloads the list. The two-digit names sort and compare in
                    // the order they were added.
                    form.controlResList.SetResTypeChecked("excel");
                    ListView list = Find<ListView>(form, "lvResources");
                    Assert.Equal(Enumerable.Range(1, 10).Select(i => "表格" + i.ToString("00")), list.Items.Cast<ListViewItem>().Select(i => i.Text));

                    Find<Button>(form, "btnNext").PerformClick();
                    Assert.Equal(new[] { "表格11", "表格12" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                    // The label shows page 2 of 2 with the total of 12.
                    Assert.Equal("第 2/2 页，共 12 条", Find<Label>(form, "lblPage").Text);
                }
            }
            finally
            {
                RemoveResources(resources.Concat(new[] { word }).ToArray());
            }
        }

        /// <summary>Loads the add-in into application as PowerPoint does, and waits for its auto-login.</summary>
        static RibbonBase LoadWhenLoggedIn(Microsoft.Office.Interop.PowerPoint.Application application)
        {
            // Load returns the add-in's ribbons for this application; Single requires exactly one.
            RibbonBase ribbon = AddInBase.Load(typeof(PPTViewer).Assembly, application).Single();
            // The sign-in runs in the background, so this polls every 100 ms until the logoff
            // split button is visible. After 10 seconds it returns the ribbon anyway, and a failed
            // login shows in the caller's asserts.
            var clock = Stopwatch.StartNew();
            while (!RibbonItem<RibbonSplitButton>(ribbon, "splitButtonLogoff").Visible && clock.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(100);
            return ribbon;
        }

        static T RibbonItem<T>(RibbonBase ribbon, string name) where T : RibbonControl
        {
            // Flattens tabs, groups and items, adding each split button's own items. Single throws
            // when no control of type T, or more than one, has the name.
            return ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items)
                .SelectMany(c => new[] { c }.Concat((c as RibbonSplitButton)?.Items ?? Enumerable.Empty<RibbonControl>()))
                .OfType<T>().Single(c => c.Name == name);
        }

        static T Find<T>(Control form, string name) where T : Control
        {
            // true searches nested containers too; the cast throws if the control is of another
            // type.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>A resource of the seeded school in the platform stand-in's library, with its file's text.</summary>
        static JObject AddResource(string name, string type, string file, string text)
        {
            var resource = new JObject { ["Name"] = name, ["Type"] = Path.GetExtension(file), ["ResType"] = type, ["EnterpriseId"] = 1, ["IsPublish"] = false, ["Size"] = text.Length, ["HttpPath"] = "/files?name=" + file };
            lock (PlatformServer.Server.Data)
            {
                PlatformServer.Server.Data.Add("resources", resource);
                // Files are keyed by name, so resources sharing a file name (the twelve t.xlsx)
                // share one entry.
                PlatformServer.Server.Data.Root["files"][file] = text;
            }
            return resource;
        }

        static void RemoveResources(params JObject[] resources)
        {
            // JObject.Remove detaches each record from its parent array; the files entries stay.
            lock (PlatformServer.Server.Data)
                foreach (JObject resource in resources)
                    resource.Remove();
        }
    }
}
