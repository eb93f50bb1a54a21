using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AutoUpdate.Model;
using AutoUpdate.Util;
using Newtonsoft.Json.Linq;
using PlatformServer;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Core.Util;
using veldaza.DallaVel.TrainingCenter;
using veldaza.Tests.Evaluate;
using Xunit;

namespace veldaza.Tests.TrainingCenter
{
    /// <summary>
    /// What the training centre's start and exit do beside the screens: the update check, the
    /// user cache, and the TCP server the Unity programs connect to.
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

        [Fact]
        public void UsersWrittenAtExitAreReadAtTheNextStart()
        {
            var login = new DateTime(2024, 3, 1, 8, 30, 0);
            UserCache.Instance.Users.Add(new UserCacheModel { Id = 1001, UserName = "teacher01", Name = "李老师", LoginTime = login, UserRole = "Teacher", CourseId = 1, CourseName = "汽车发动机拆装实训" });
            try
            {
                UserCache.Instance.Write();
                UserCacheModel user = Assert.Single(new UserCache().Users, u => u.Id == 1001);
                Assert.Equal("李老师", user.Name);
                Assert.Equal(login, user.LoginTime);
                Assert.Equal(1, user.CourseId);
                Assert.Equal("汽车发动机拆装实训", user.CourseName);
            }
            finally
            {
                UserCache.Instance.Users.Clear();
                UserCache.Instance.Write();
            }
        }

        [Fact]
        public void UnityProgramConnectsAndExchangesMessagesUntilTheServerQuits()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            var server = new SocketHelper("127.0.0.1", port);
            string received = null;
            var arrived = new ManualResetEventSlim();
            server.Received += (socket, text) => { received = text; arrived.Set(); };
            server.StartServer();
            using (var unity = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = unity.GetStream();
                byte[] hello = Encoding.UTF8.GetBytes("{\"MessageType\":1,\"Detail\":\"就绪\"}");
                stream.Write(hello, 0, hello.Length);
                Assert.True(arrived.Wait(5000));
                Assert.Equal("{\"MessageType\":1,\"Detail\":\"就绪\"}", received);

                server.Send("{\"Mode\":2,\"TaskID\":1}");
                var buffer = new byte[1024];
                stream.ReadTimeout = 5000;
                int count = stream.Read(buffer, 0, buffer.Length);
                Assert.Equal("{\"Mode\":2,\"TaskID\":1}", Encoding.UTF8.GetString(buffer, 0, count));

                server.QuitServer();
                Assert.Equal(0, stream.Read(buffer, 0, buffer.Length));
                Assert.Empty(Globals.WorkerSocketList);
            }
        }
    }
}
