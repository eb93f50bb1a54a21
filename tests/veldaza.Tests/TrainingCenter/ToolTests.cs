/*
 * Tests of the training tools run against the in-process PlatformServer: each test edits
 * Server.Data under its lock and undoes its edits in a finally block. The constructor builds
 * EvaluateFixture before any test body runs, and classes holding WPF types are reached only
 * through NoInlining helpers, so compiling a test method does not pull those types in. Download is
 * the shared wait: it listens on the MVVM Light messenger for one file id's final state, and the
 * shop, clear-all and Unity tests all start their downloads through it. Work that finishes after
 * that message, such as unpacking the zip or writing the record's radar map, is polled with 50 ms
 * sleeps up to 100 times, about five seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using PlatformServer;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Events;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Core.Util;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using veldaza.Tests.Evaluate;
using Xunit;

namespace veldaza.Tests.TrainingCenter
{
    /// <summary>
    /// The training tools: their task settings, their download from the platform
    /// stand-in, and a run of the Unity stand-in that becomes a student's record. Classes that
    /// hold WPF types are named only after EvaluateFixture.
    /// </summary>
    [Collection("Platform")]
    public class ToolTests
    {
        /// <summary>
        /// Task T001 has no Member elements, and T002 has two members holding three items in all;
        /// the publish test expects F01 and F02 to come back with FaultType 1, matching the root's
        /// DiagnosisPointType attribute.
        /// </summary>
        const string TaskSetting = "<TaskSetting DiagnosisPointType=\"1\">" +
            "<Task code=\"T001\" name=\"拆卸气缸盖\" type=\"1\" />" +
            "<Task code=\"T002\" name=\"点火系统故障诊断\" type=\"2\">" +
            "<Member code=\"M01\" name=\"点火系统\"><Item code=\"F01\" name=\"火花塞断路\" /><Item code=\"F02\" name=\"点火线圈短路\" /></Member>" +
            "<Member code=\"M02\" name=\"供油系统\"><Item code=\"F03\" name=\"油泵失效\" /></Member>" +
            "</Task></TaskSetting>";

        public ToolTests()
        {
            // xUnit makes a new instance for every test, so the fixture is set up again before
            // each one; CreateDirectory does nothing if the folder already exists.
            new EvaluateFixture();
            // App's start (InitCachePath) makes the data folders that the downloads go into.
            Directory.CreateDirectory(LocalConfigInfo.Instance.DownloadDirectory);
        }

        [Fact]
        public void PublishingATaskListsTheFaultPointsOfItsToolsTaskSetting()
        {
            // The publish view model looks for TaskSetting.xml under the Download folder, in a
            // folder named by UnityToolCode and then a subfolder ending in _Data.
            string folder = Globals.UserDataPath + "\\Data\\Download\\PUBLISHTEST";
            Directory.CreateDirectory(folder + "\\练习教具_Data");
            File.WriteAllText(folder + "\\练习教具_Data\\TaskSetting.xml", TaskSetting);
            try
            {
                // T002's two members become the root's children in document order, each member's
                // items nested beneath it.
                FaultItemModel root = PublishTree(new TaskItemModel { UnityToolCode = "PUBLISHTEST", UnityTaskCode = "T002" });
                Assert.Equal(new[] { "点火系统", "供油系统" }, root.Items.Select(m => m.FaultName));
                Assert.Equal(new[] { "F01:1", "F02:1" }, root.Items[0].Items.Select(i => i.FaultCode + ":" + i.FaultType));
                // T001 has no members, so its tree comes back with no children.
                Assert.Empty(PublishTree(new TaskItemModel { UnityToolCode = "PUBLISHTEST", UnityTaskCode = "T001" }).Items);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static FaultItemModel PublishTree(TaskItemModel task)
        {
            return new CoursesPublishViewModel(task).FaultItemModel;
        }

        /// <summary>Downloads a tool from the stand-in (its data's "downloads") and waits for the end.</summary>
        static DownloadStateChangedEventArgs Download(Action start, long fileId)
        {
            // ended is assigned before done.Set, so once Wait returns true it holds the message
            // that ended the download.
            DownloadStateChangedEventArgs ended = null;
            var done = new ManualResetEventSlim();
            var listener = new object();
            // The handler is registered before start runs, so a download that ends at once is
            // still caught; the fresh object is the token that Unregister removes again.
            Messenger.Default.Register<DownloadStateChangedEventArgs>(listener, e =>
            {
                // Other downloads send on the same messenger, so only this file id's success or
                // failure ends the wait; progress states are ignored.
                if (e.FileId == fileId && (e.NewState == DownloadStateEnum.Download_Succeeded || e.NewState == DownloadStateEnum.Download_Failed))
                {
                    ended = e;
                    done.Set();
                }
            });
            try
            {
                start();
                // If neither final state arrives within 20 seconds, the assertion fails the test
                // instead of hanging it.
                Assert.True(done.Wait(20000));
                return ended;
            }
            finally
            {
                // Without unregistering, this closure would still receive messages in later tests.
                Messenger.Default.Unregister(listener);
            }
        }

        [Fact]
        public void ShopDownloadIsUnpackedIntoTheToolsFolderAndListedAsDownloaded()
        {
            string folder = Globals.UserDataPath + "\\Data\\Download\\ENGINE01";
            // The resource server lists the tools of this machine by its MAC address (the seed's).
            Globals.LocalMacAddress = "00-1A-2B-3C-4D-5E";
            // Single throws if the listing has no ENGINE01 entry or has more than one.
            var tool = new ResourceCore().GetNetSources().Single(v => v.vbCode == "ENGINE01");
            try
            {
                Assert.Equal(DownloadStateEnum.Download_Succeeded, Download(() => AddToDownloads(tool), tool.vbId).NewState);
                string setting = folder + "\\发动机实验箱_Data\\TaskSetting.xml";
                // The success message comes before the zip is unpacked; the loop stops once the
                // zip is gone and the setting file exists, or after 100 tries.
                for (int i = 0; i < 100 && (File.Exists(folder + ".zip") || !File.Exists(setting)); i++)
                    Thread.Sleep(50);
                Assert.False(File.Exists(folder + ".zip"));
                Assert.Equal(1, new RealiaTaskXml(setting).DiagnosisPointType());
                Assert.True(File.Exists(folder + "\\发动机实验箱.exe"));
                Assert.Equal(new[] { "发动机实验箱" }, DownloadedNames());
                // Single fails if any other completed download remains, so earlier tests must have
                // removed theirs.
                Assert.Equal(tool.vbVer, TaskManager.Instance.GetCompletedList().Single().Version);
            }
            finally
            {
                // Wait blocks until the task record is gone, so the next test starts with an empty
                // completed list.
                TaskManager.Instance.RemoveTask(tool.vbId).Wait();
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddToDownloads(UserVbDes tool)
        {
            DownloadingPageViewModel.Instance.Add(tool);
        }

        /// <summary>The downloaded page's list, built again from the download manager.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string[] DownloadedNames()
        {
            DownloadedPageViewModel.Instance.InitDownloaded();
            return DownloadedPageViewModel.Instance.DownloadedTaskList.Select(f => f.FileName).ToArray();
        }

        [Fact]
        public void ClearingAllDownloadedToolsRemovesEachRecord()
        {
            // Ids 911 and 912 give the codes CLEAR911 and CLEAR912 and the names 教具911 and 教具912.
            var tools = new[] { 911, 912 }.Select(id => new UserVbDes { vbId = id, vbCode = "CLEAR" + id, vbName = "教具" + id, vbSize = "0", vbThumbnail = "", vbVer = "1.0" }).ToArray();
            lock (Server.Data)
                foreach (var tool in tools)
                    Server.Data.Root["downloads"][tool.vbCode] = new JObject { [tool.vbName + ".exe"] = "not a program here" };
            try
            {
                foreach (var tool in tools)
                    Assert.Equal(DownloadStateEnum.Download_Succeeded, Download(() => TaskManager.Instance.CreateTask(tool), tool.vbId).NewState);
                // After clear-all, the downloaded page's rebuilt list must be empty and the
                // manager must keep no record of either id.
                Assert.Empty(ClearAllDownloaded());
                Assert.DoesNotContain(TaskManager.Instance.GetCompletedList(), c => c.FileId == 911 || c.FileId == 912);
            }
            finally
            {
                foreach (var tool in tools)
                    TaskManager.Instance.RemoveTask(tool.vbId).Wait();
                lock (Server.Data)
                    foreach (var tool in tools)
                        ((JObject)Server.Data.Root["downloads"]).Remove(tool.vbCode);
            }
        }

        /// <summary>The downloaded page's "clear all"; gives the names left in its list.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string[] ClearAllDownloaded()
        {
            DownloadedPageViewModel.Instance.InitDownloaded();
            DownloadedPageViewModel.Instance.ClearAllRecordCommand.Execute(null);
            return DownloadedPageViewModel.Instance.DownloadedTaskList.Select(f => f.FileName).ToArray();
        }

        [Fact]
        public void UnityRunOfAnExerciseBecomesTheStudentsRecordWithItsStepsAndTotals()
        {
            var tool = new UserVbDes { vbId = 901, vbCode = "UNITYTEST", vbName = "练习教具", vbSize = "0", vbThumbnail = "", vbVer = "1.0" };
            lock (Server.Data)
                Server.Data.Root["downloads"]["UNITYTEST"] = new JObject { ["练习教具.exe"] = "not a program here" };
            Globals.LoginUser = new LoginCore().NormalLogin("student01", "Learn#2024");
            Globals.RoleType = 2;
            // Binding to port 0 lets the system choose a free port; the listener is stopped so
            // SocketHelper can bind the same port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var socket = new SocketHelper("127.0.0.1", port);
            socket.StartServer();
            try
            {
                Assert.Equal(DownloadStateEnum.Download_Succeeded, Download(() => TaskManager.Instance.CreateTask(tool), tool.vbId).NewState);
                StartExercise(socket);

                // Run connects to the socket server and returns the task JSON it received for the
                // exercise.
                JObject task = UnityTraining.Program.Run("127.0.0.1", port);
                Assert.Equal("T001", (string)task["TaskID"]);
                Assert.Equal("1", (string)task["Mode"]);
                Assert.Equal("张同学", (string)task["UserName"]);

                JObject record = null;
                // The record appears first and its RadarMap is filled in later, so polling
                // continues while it is missing or RadarMap is still null.
                for (int i = 0; i < 100 && (record == null || record["RadarMap"].Type == JTokenType.Null); i++)
                {
                    Thread.Sleep(50);
                    lock (Server.Data)
                        record = Server.Data.List("virRecords").OfType<JObject>().LastOrDefault(r => (int)r["UserId"] == 2001 && (int)r["VirExecId"] == 1);
                }
                int recordId = (int)record["Id"];
                Assert.Equal(1, (int)record["ExecType"]);
                Assert.Equal(80, (double)record["Score"]);
                Assert.Equal(0.8, (double)record["ComplianceRate"], 6);
                // RadarMap is stored as a JSON string and has to be parsed before its values can
                // be read; the operation value expected is one third, compared to six decimal
                // places.
                Assert.Equal(1.0 / 3, (double)JObject.Parse((string)record["RadarMap"])["OperationSpecification"]["RadarValue"], 6);
                lock (Server.Data)
                {
                    var steps = Server.Data.List("virSteps").OfType<JObject>().Where(s => (int)s["RecordId"] == recordId).ToList();
                    Assert.Equal(new[] { "选择工具", "拆卸部件", "按规范紧固", "佩戴防护", "限时完成" }, steps.Select(s => (string)s["StepInfo"]));
                    Assert.Contains("未按规范操作", (string)steps[2]["ErrorInfo"]);
                    // Removing the steps and the record keeps a later run from finding this run's
                    // data with LastOrDefault.
                    steps.ForEach(s => s.Remove());
                    record.Remove();
                }
            }
            finally
            {
                socket.QuitServer();
                TaskManager.Instance.RemoveTask(tool.vbId).Wait();
                lock (Server.Data)
                    ((JObject)Server.Data.Root["downloads"]).Remove("UNITYTEST");
            }
        }

        /// <summary>The student starts the course's exercise 1 (task T001 of the tool) on the Unity socket.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void StartExercise(SocketHelper socket)
        {
            // StartUnity is given only the task and a mode, so the socket is put on
            // App.UnitySocket before it is called.
            App.UnitySocket = socket;
            UnitySocketCenter.Instance.StartUnity(new TaskItemModel { Id = 1, UnityToolCode = "UNITYTEST", UnityTaskCode = "T001", TaskType = 1 }, UnityModeEnum.Practice);
        }
    }
}
