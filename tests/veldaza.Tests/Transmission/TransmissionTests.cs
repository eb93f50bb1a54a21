/*
 * Drives the download and upload pools end to end against the platform server, whose data
 * Server.Data holds, and the object storage server from BosServerFixture. The tests check the
 * order of work, status changes, completion events and the lists the pools store on disk. Each
 * test instance makes its own temp folder and points XDG_CONFIG_HOME into it; Dispose puts the
 * variable back and deletes the folder. Download builds download models, while Upload builds a
 * random file plus a platform post command, and RunUpload logs in, starts the upload pool and
 * waits. The pools and their events are static and shared between tests, so handlers are removed
 * and leftover models are taken out before a test ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Calnorex.BaiDuBCE;
using Newtonsoft.Json.Linq;
using PlatformServer;
using veldaza.Communication;
using veldaza.DallaVel.Model.WebModel;
using veldaza.Tests.BaiDuBCE;
using veldaza.Tests.Communication;
using veldaza.Transmission;
using Xunit;

namespace veldaza.Tests.Transmission
{
    /// <summary>
    /// 020's queues as the teacher client uses them: downloads from the platform stand-in, uploads to
    /// the BOS stand-in signed through the platform. AppData (where the finished lists are stored)
    /// is a folder of each test's own (XDG_CONFIG_HOME, which Mono reads for it). The BOS stand-in is
    /// the proxy of every request; those to the platform (loopback) go past it.
    /// </summary>
    [Collection("Platform")]
    public class TransmissionTests : IClassFixture<BosServerFixture>, IDisposable
    {
        /// <summary>
        /// A fresh random folder under the temp path, made when the instance is built, so each
        /// test's downloads, uploaded file and stored lists start empty and never meet another
        /// test's.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Kept so Dispose can restore the variable, including to null when it was unset, and later
        /// tests don't write into a deleted folder.
        /// </summary>
        readonly string savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public TransmissionTests()
        {
            // Set before any pool is touched, so the lists the pools store and read back go under
            // this test's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dir, "config"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
            // Recursive, so the downloads, the uploaded file and the config tree all go with it.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Where a stored list lands under the config folder; for example
        /// Stored("downloadcompletelist") is the file the download pool writes after a completion.
        /// </summary>
        string Stored(string name) => Path.Combine(dir, "config", "veldaza.Tests", "Cache", name);

        /// <summary>
        /// Polls up to 200 times, 100 ms apart, so about 20 seconds, then asserts the condition
        /// once more so a timeout fails the test instead of passing silently.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        DownloadModel<object> Download(int id, string name)
        {
            // The name without extension becomes the model's Name ("a.txt" gives "a", checked
            // against the stored list below). The local path is dir/downloads/name, and the
            // address asks the platform's files endpoint for that name.
            var info = new TransMissionInfo(id, Path.GetFileNameWithoutExtension(name), Path.Combine(dir, "downloads", name), veldaza.Transmission.Globals.WebApiAddress2 + "files?name=" + name, "other", false);
            return new DownloadModel<object>(info);
        }

        [Fact]
        public void DownloadsRunOneAtATimeIntoTheCompleteListWhichIsStoredAndReadBackAtLogin()
        {
            // Seeds what the platform serves for each name; the Chinese text checks that the
            // downloaded bytes read back as the same text.
            Server.Data.Root["files"] = new JObject { ["a.txt"] = "第一个文件", ["b.txt"] = "second file" };
            // Reads whatever complete list is already stored; here there is none yet, since the
            // config folder is new.
            DownloadPool.Initialize();
            DownloadModel<object> first = Download(1, "a.txt"), second = Download(2, "b.txt");
            var changes = new List<string>();
            var completed = new List<object>();
            foreach (var model in new[] { first, second })
                model.PropertyChanged += (s, e) => { lock (changes) if (e.PropertyName == "Status") changes.Add(model.Id + " " + model.Status); };
            EventHandler onCompleted = (s, e) => { lock (completed) completed.Add(s); };
            // Static event: removed in finally so later tests don't collect into this list.
            DownloadPool.DownloadCompleted += onCompleted;
            try
            {
                DownloadPool.Add(first);
                // Both are queued at once, so the recorded order below is what shows that the
                // second only starts after the first completes.
                DownloadPool.Add(second);
                Until(() => completed.Count == 2);
            }
            finally
            {
                DownloadPool.DownloadCompleted -= onCompleted;
            }

            Assert.Equal(new[] { "1 Downloading", "1 Complete", "2 Downloading", "2 Complete" }, changes);
            Assert.Equal(new object[] { first, second }, completed);
            Assert.Equal("第一个文件", File.ReadAllText(first.LocalPath));
            Assert.Equal("second file", File.ReadAllText(second.LocalPath));
            Assert.DoesNotContain(first, DownloadPool.DownloadList);
            // Newest first: the second download sits ahead of the first.
            Assert.Equal(new[] { second, first }, DownloadPool.DownloadCompleteList);

            // The offline export reads the stored list this way.
            var stored = ssk.Serializer.Binary.BinaryDeserialize(File.ReadAllBytes(Stored("downloadcompletelist"))) as ObservableCollection<DownloadModel<object>>;
            // The stored file keeps the same newest-first order, by Name.
            Assert.Equal(new[] { "b", "a" }, stored.Select(m => m.Name));

            DownloadPool.DownloadCompleteList.Clear();
            // With the in-memory list cleared, this second Initialize can only refill it from the
            // stored file, which proves the list survives a restart.
            DownloadPool.Initialize();
            Assert.Equal(new[] { second.LocalPath, first.LocalPath }, DownloadPool.DownloadCompleteList.Select(m => m.LocalPath));
            Assert.Equal(".txt", DownloadPool.DownloadCompleteList[0].FileType);
            Assert.Equal(first.LocalPath, DownloadPool.Exists(1, null, "a", false).LocalPath);
            File.Delete(first.LocalPath);
            // Exists finds the entry only while its local file is still on disk.
            Assert.Null(DownloadPool.Exists(1, null, "a", false));
        }

        [Fact]
        public void ADownloadWhoseAddressAnswers404EndsInStoppingAndTheNextOneRuns()
        {
            // Only c.txt is served, so asking for missing.txt gets a 404 answer.
            Server.Data.Root["files"] = new JObject { ["c.txt"] = "third file" };
            DownloadModel<object> missing = Download(3, "missing.txt"), next = Download(4, "c.txt");
            DownloadPool.Add(missing);
            DownloadPool.Add(next);
            try
            {
                // Waits on the second model, showing that the failed first one doesn't hold up the
                // queue.
                Until(() => next.Status == DownloadStatus.Complete);
                Assert.Equal(DownloadStatus.Stopping, missing.Status);
                Assert.False(File.Exists(missing.LocalPath));
                Assert.Contains(missing, DownloadPool.DownloadList);
                Assert.DoesNotContain(missing, DownloadPool.DownloadCompleteList);
            }
            finally
            {
                // The stopped model stays in the static DownloadList, so it is removed here for
                // the tests that follow.
                DownloadPool.Remove(missing);
            }
        }

        UploadModel<object> Upload(VECResourcesPageModel resource, out byte[] data)
        {
            data = new byte[50000];
            // Seed 7 makes the 50,000 bytes the same on every run; they are kept in data to
            // compare with what storage returns.
            new Random(7).NextBytes(data);
            string path = Path.Combine(dir, "lesson 1.bin");
            File.WriteAllBytes(path, data);
            resource.Name = "lesson 1";
            resource.ServerPath = path;
            resource.Type = ".bin";
            // An empty address: the upload gets its Url from the pool once stored.
            var info = new TransMissionInfo(0, "lesson 1.bin", path, "", "other", false);
            return new UploadModel<object>(info)
            {
                PostCommands = new[] { TerminalPool.CommandList["AddVECResources"].SetValue(null, resource, "0", 0).SetLogArgs("Linux", "1.0", "共享资源库", "lesson 1.bin") }
            };
        }

        /// <summary>Runs the upload through UploadPool; returns the senders of UploadCompleted.</summary>
        static List<object> RunUpload(UploadModel<object> upload)
        {
            var senders = new List<object>();
            EventHandler onCompleted = (s, e) => { lock (senders) senders.Add(s); };
            // Logs in first because the upload is signed through the platform.
            veldaza.Transmission.Globals.LoginUserInfo = PlatformFixture.LogIn();
            UploadPool.Initialize();
            UploadPool.UploadCompleted += onCompleted;
            try
            {
                UploadPool.Add(upload);
                // && binds tighter than ||, so the wait ends at once on 已失败, but on 已完成 only once
                // UploadCompleted has also fired, since the status can change before the event.
                Until(() => upload.UploadStatus == UploadStatus.已失败 || upload.UploadStatus == UploadStatus.已完成 && senders.Count > 0);
            }
            finally
            {
                UploadPool.UploadCompleted -= onCompleted;
            }
            return senders;
        }

        [Fact]
        public void AnUploadIsStoredInObjectStorageThenItsPostCommandAddsTheRecordOnThePlatform()
        {
            var resource = new VECResourcesPageModel();
            UploadModel<object> upload = Upload(resource, out byte[] data);

            List<object> senders = RunUpload(upload);

            Assert.Equal(UploadStatus.已完成, upload.UploadStatus);
            const string prefix = "http://bj.bcebos.com/v1/vecloud/";
            Assert.StartsWith(prefix + "VECloud/Resources/other/", upload.Url);
            // The object key is the Url without the prefix; the first data.Length bytes must equal
            // the file written by Upload.
            Assert.Equal(data, new BosClient("vecloud").GetObjectBytes(upload.Url.Substring(prefix.Length), 0, data.Length));
            // Found by the Id the post command gave the resource, so a missing or wrong Id fails
            // here.
            JObject record = Server.Data.List("resources").OfType<JObject>().Single(r => (int)r["Id"] == resource.Id);
            Assert.Equal(upload.Url, (string)record["ServerPath"]);
            Assert.Equal("lesson 1", (string)record["Name"]);
            // The event's sender is the resource handed to the post command, not the upload model.
            Assert.Equal(new object[] { resource }, senders);
            // HashCode is the MD5 of the local file.
            Assert.Equal(HashUtils.GetMD5HashFromFile(upload.LocalPath), upload.HashCode);
            Assert.Same(upload, UploadPool.UploadCompleteList[0]);
            Assert.True(File.Exists(Stored("uploadcompletelist")));
        }

        [Fact]
        public void AnUploadThatStorageRefusesFailsWithoutRunningItsPostCommand()
        {
            var resource = new VECResourcesPageModel();
            UploadModel<object> upload = Upload(resource, out _);
            // Counted before, so the check below shows no record was added.
            int records = Server.Data.List("resources").Count;

            List<object> senders;
            // Kept because the server started below replaces the default proxy.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // A second storage server started with another key, which refuses the upload; it is
            // disposed when the block ends.
            using (BosServerFixture.Start("another-secret-key"))
            {
                try
                {
                    senders = RunUpload(upload);
                }
                finally
                {
                    // Restored so later tests go back through the class fixture's server.
                    WebRequest.DefaultWebProxy = proxy;
                }
            }

            Assert.Equal(UploadStatus.已失败, upload.UploadStatus);
            // The unchanged count shows the post command never ran after the failed store.
            Assert.Equal(records, Server.Data.List("resources").Count);
            Assert.Empty(senders);
            Assert.DoesNotContain(upload, UploadPool.UploadCompleteList);
            // Takes the failed upload out of the static pool.
            UploadPool.Remove(upload);
        }

        [Fact]
        public void AnUploadWhoseRecordThePlatformRefusesFails()
        {
            UploadModel<object> upload = Upload(new VECResourcesPageModel(), out _);
            // A file of the teacher's space, under which the platform takes no file (it answers 0).
            var file = new JObject { ["Name"] = "讲义", ["Type"] = 1, ["ParentId"] = 0, ["CustomerId"] = 501 };
            // Locked because the platform server reads Server.Data on its own threads.
            lock (Server.Data)
                Server.Data.Add("spaceItems", file);
            // The parent is the Id that Add gave the space item.
            var model = new CubeResourceModel { Name = "lesson 1", Type = 1, ParentId = (int)file["Id"] };
            // Replaces the resource command from Upload, so only the refusal of this record can
            // make the upload fail.
            upload.PostCommands = new[] { TerminalPool.CommandList["SpaceInsertCubeResource"].SetValue(null, model).SetLogArgs("Linux", "1.0", "我的云盘", "lesson 1.bin") };

            List<object> senders = RunUpload(upload);

            Assert.Equal(UploadStatus.已失败, upload.UploadStatus);
            Assert.Empty(senders);
            // Still 0: the platform gave no Id, and the upload is marked 已失败 although its bytes
            // were stored.
            Assert.Equal(0, model.Id);
            UploadPool.Remove(upload);
        }
    }
}
