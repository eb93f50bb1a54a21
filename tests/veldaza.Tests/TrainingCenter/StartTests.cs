using System;
using System.IO;
using System.Text;
using System.Threading;
using AutoUpdate.Model;
using AutoUpdate.Util;
using Newtonsoft.Json.Linq;
using PlatformServer;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.TrainingCenter;
using veldaza.Tests.Evaluate;
using Xunit;

namespace veldaza.Tests.TrainingCenter
{
    /// <summary>
    /// What the training centre's start does beside the screens: the update check, and the
    /// downloaded zip unpacked at start.
    /// </summary>
    [Collection("Platform")]
    public class StartTests
    {
        const string App = "veldaza.DallaVel.TrainingCenter";

        [Fact]
        public void UpdateIsDueBelowTheNewestVersionAndTheUpdaterFilesArePutInPlaceAtTheNextStart()
        {
            // The seed lists the version the program is built with: nothing to do.
            Assert.Null(AutoUpdateHelper.Instance.Check(App));

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string notes = Path.Combine(dir, "AutoUpdate.Notes.txt");
            JObject update;
            lock (Server.Data)
            {
                update = (JObject)Server.Data.Root["updates"][App];
                update["LastVersion"] = "1.1.0.0";
                update["UpdateFiles"] = new JArray("AutoUpdate.Notes.txt");
                Server.Data.Root["updateFiles"][App] = new JObject { ["AutoUpdate.Notes.txt"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("1.1")) };
            }
            try
            {
                UpdateModel model = AutoUpdateHelper.Instance.Check(App);
                Assert.Equal("1.1.0.0", model.LastVersion);
                Assert.Equal("1.0.0.0", model.Version);

                // AutoUpdate.exe can't overwrite its own files: they wait beside, for the program's next start.
                UpdateService.Apply(Globals.Url, App, model, dir);
                Assert.False(File.Exists(notes));
                AutoUpdateHelper.Instance.UpdateSelf();
                Assert.Equal("1.1", File.ReadAllText(notes));
                Assert.False(File.Exists(notes + ".new"));
            }
            finally
            {
                lock (Server.Data)
                {
                    update["LastVersion"] = "1.0.0.0";
                    update["UpdateFiles"] = new JArray();
                }
                File.Delete(notes);
            }
        }

        [Fact]
        public void FindZipUnpacksAPendingZipAtStartAndDeletesIt()
        {
            // The folder as App builds it (the test runner's base directory has no trailing slash).
            string dir = AppDomain.CurrentDomain.BaseDirectory + "calnorex/Data/Download";
            string source = Path.Combine(dir, "pack-source");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "scene.txt"), "unity scene");
            string zip = Path.Combine(dir, "pack.zip");
            ZipHelper.ZipFileDirectory(source, zip);
            Directory.Delete(source, true);

            new EvaluateFixture();
            FindZip();

            string unpacked = Path.Combine(dir, "pack", "scene.txt");
            for (int i = 0; i < 100 && (File.Exists(zip) || !File.Exists(unpacked)); i++)
                Thread.Sleep(50);
            Assert.Equal("unity scene", File.ReadAllText(unpacked));
            Assert.False(File.Exists(zip));
            Directory.Delete(Path.Combine(dir, "pack"), true);
        }

        /// <summary>App derives from WPF's Application: named only once EvaluateFixture is in place.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void FindZip()
        {
            typeof(App).GetMethod("FindZip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
        }
    }
}
