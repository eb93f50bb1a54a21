/*
 * Exercises the resource library's DownloadPool through ResExtend items that fetch from a
 * public-read bucket of BosServerFixture's server. Each test points Globals.appCachePath and
 * Globals.Config.CachePath at a fresh temporary folder; Dispose restores both and deletes the
 * folder. The pool and its DownloadCompleted event are static and outlive a test. For that reason
 * every test removes its items and unsubscribes its handler in finally. Completion is awaited
 * through that event, and status changes are recorded from each item's PropertyChanged.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calnorex.BaiDuBCE;
using veldaza.ResLibrary;
using veldaza.ResLibrary.Control;
using veldaza.ResLibrary.Model;
using veldaza.Tests.BaiDuBCE;
using Xunit;

namespace veldaza.Tests.ResLibrary
{
    /// <summary>The download list of the resource library, fetching from the public bucket of the BOS stand-in.</summary>
    public class DownloadPoolTests : IClassFixture<BosServerFixture>, IDisposable
    {
        const string Bucket = "mediapublic";
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the Globals values
        /// from before the constructor overwrites them, for Dispose to put back.
        /// </summary>
        readonly string cache = Globals.appCachePath, resources = Globals.Config.CachePath;
        readonly BosServerFixture bos;

        public DownloadPoolTests(BosServerFixture bos)
        {
            this.bos = bos;
            // Makes the bucket public-read, matching the items' SourceStatus.PUBLIC.
            bos.Server.PublicReadBuckets.Add(Bucket);
            Globals.appCachePath = dir;
            Globals.Config.CachePath = Path.Combine(dir, "Resources");
        }

        public void Dispose()
        {
            Globals.appCachePath = cache;
            Globals.Config.CachePath = resources;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TwoPublicResourcesAreDownloadedAndTheVideoIsStoredAsJgr()
        {
            // One key ends in .mp4 and one in .pdf; only the video is expected to be stored under
            // a .jgr name.
            string[] keys = { "VECloud/Resources/发动机拆装.mp4", "VECloud/Resources/guide.pdf" };
            var files = keys.Select((key, i) =>
            {
                // Sizes are 20000 + i * 50000, that is 20000 and 70000 bytes, seeded by index so
                // that every run uploads the same content.
                var data = new byte[20000 + i * 50000];
                new Random(i).NextBytes(data);
                string path = Path.Combine(dir, "source" + i);
                File.WriteAllBytes(path, data);
                new BosClient(Bucket).PutObject(path, key);
                return data;
            }).ToList();
            var statuses = new ConcurrentQueue<Tuple<int, DownloadStatus>>();
            // Counts down once per DownloadCompleted, for the two downloads.
            var completed = new CountdownEvent(2);
            Globals.OnEvented onCompleted = (sender, args) => completed.Signal();
            DownloadPool.DownloadCompleted += onCompleted;
            var items = new[] { 71, 72 }.Select(id =>
            {
                // Ids 71 and 72 differ from the other tests' ids (91 to 93, 95), since the pool is
                // shared.
                var item = new ResExtend(new Security(Globals.SECURITY), new WebApiRequest()) { Id = id, sourcestaus = SourceStatus.PUBLIC };
                item.PropertyChanged += (sender, e) =>
                {
                    // Records every Status change with its id, both for the exact sequence
                    // asserted below and for the timeout message.
                    if (e.PropertyName == "Status")
                        statuses.Enqueue(Tuple.Create(id, item.Status));
                };
                return item;
            }).ToList();
            try
            {
                // The download is asked for under the .mp4 name, yet its final path is expected to
                // be the .jgr one.
                items[0].Download("http://bj.bcebos.com/v1/" + Bucket + "/" + keys[0], Path.Combine(Globals.Config.CachePath, "发动机拆装.mp4"));
                items[1].Download("http://bj.bcebos.com/v1/" + Bucket + "/" + keys[1], Path.Combine(Globals.Config.CachePath, "guide.pdf"));

                // Waits at most 30 seconds; on timeout, the message lists the statuses seen so
                // far.
                Assert.True(completed.Wait(30000), string.Join(", ", statuses));
                Assert.Equal(Path.Combine(Globals.Config.CachePath, "发动机拆装.jgr"), items[0].localPath);
                Assert.Equal(Path.Combine(Globals.Config.CachePath, "guide.pdf"), items[1].localPath);
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(files[i], File.ReadAllBytes(items[i].localPath));
                    // Each item passes through exactly Process and then Complete, with no other
                    // status raised between.
                    Assert.Equal("Process Complete", string.Join(" ", statuses.Where(s => s.Item1 == items[i].Id).Select(s => s.Item2)));
                }
                // Only the two final files remain in the cache folder, so no partial file is left
                // behind.
                Assert.Equal(2, Directory.GetFiles(Globals.Config.CachePath).Length);

                // At the next start the list comes back as it was left: finished, under the final names.
                DownloadPool.InitializeComponent();
                // After InitializeComponent reloads the list, both items, ordered by id, read
                // Complete and keep their final paths.
                Assert.Equal("Complete Complete", string.Join(" ", DownloadPool.resExtendList.OrderBy(r => r.Id).Select(r => r.Status)));
                Assert.Equal(items.Select(i => i.localPath), DownloadPool.resExtendList.OrderBy(r => r.Id).Select(r => r.localPath));
            }
            finally
            {
                // Unsubscribing keeps this handler from firing on later tests' downloads.
                DownloadPool.DownloadCompleted -= onCompleted;
                foreach (ResExtend item in items)
                    DownloadPool.Remove(item.Id);
            }
        }

        [Fact]
        public void AFailedDownloadMakesRoomForTheNextInTheQueue()
        {
            var data = new byte[5000];
            new Random(5).NextBytes(data);
            File.WriteAllBytes(Path.Combine(dir, "source"), data);
            new BosClient(Bucket).PutObject(Path.Combine(dir, "source"), "VECloud/Resources/guide.pdf");
            var completed = new ManualResetEventSlim();
            Globals.OnEvented onCompleted = (sender, args) => completed.Set();
            DownloadPool.DownloadCompleted += onCompleted;
            var items = Enumerable.Range(91, 3).Select(id => new ResExtend(new Security(Globals.SECURITY), new WebApiRequest()) { Id = id, sourcestaus = SourceStatus.PUBLIC }).ToList();
            try
            {
                // Two downloads fill the pool (MAX_DOWNLOAD_COUNT) and fail; the third waits behind them.
                items[0].Download("http://bj.bcebos.com/v1/" + Bucket + "/VECloud/Resources/missing1.pdf", Path.Combine(Globals.Config.CachePath, "missing1.pdf"));
                // These two keys are never uploaded, so both downloads fail.
                items[1].Download("http://bj.bcebos.com/v1/" + Bucket + "/VECloud/Resources/missing2.pdf", Path.Combine(Globals.Config.CachePath, "missing2.pdf"));
                // The third download starts only when a failed one frees its slot; if a failure
                // held its slot, the 10-second wait would time out.
                items[2].Download("http://bj.bcebos.com/v1/" + Bucket + "/VECloud/Resources/guide.pdf", Path.Combine(Globals.Config.CachePath, "guide.pdf"));

                Assert.True(completed.Wait(10000), string.Join(", ", items.Select(i => i.Status)));
                // Statuses follow item order: the two missing files end as Error and the uploaded
                // one as Complete.
                Assert.Equal("Error Error Complete", string.Join(" ", items.Select(i => i.Status)));
                Assert.Equal(data, File.ReadAllBytes(items[2].localPath));
            }
            finally
            {
                DownloadPool.DownloadCompleted -= onCompleted;
                foreach (ResExtend item in items)
                    DownloadPool.Remove(item.Id);
            }
        }

        [Fact]
        public void PausingAllLeavesARunningDownloadPaused()
        {
            // A server that takes the request and never answers: the download is running when it is paused.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system choose a free port, which is then read back from
            // LocalEndpoint.
            silent.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // Routes the download's request to the listener, which never accepts the connection,
            // so the request stalls.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port);
            var item = new ResExtend(new Security(Globals.SECURITY), new WebApiRequest()) { Id = 95, sourcestaus = SourceStatus.PUBLIC };
            var error = new ManualResetEventSlim();
            item.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Status" && item.Status == DownloadStatus.Error)
                    error.Set();
            };
            try
            {
                item.Download("http://bj.bcebos.com/v1/" + Bucket + "/VECloud/Resources/guide.pdf", Path.Combine(Globals.Config.CachePath, "guide.pdf"));
                // Polls every 50 ms, up to 100 times (5 seconds), until the connection is waiting.
                for (int i = 0; i < 100 && !silent.Pending(); i++)
                    Thread.Sleep(50);
                Assert.True(silent.Pending());

                DownloadPool.AllPause();

                // No Error is raised within two seconds of pausing, so the stalled request is not
                // turned into a failure.
                Assert.False(error.Wait(2000));
                Assert.Equal(DownloadStatus.Pause, item.Status);
            }
            finally
            {
                // Restores the prior proxy, so later requests no longer go to the silent listener.
                WebRequest.DefaultWebProxy = proxy;
                DownloadPool.Remove(item.Id);
                silent.Stop();
            }
        }

        [Fact]
        public void AHeadPictureIsFetchedFromThePictureHost()
        {
            var data = new byte[3000];
            new Random(3).NextBytes(data);
            string source = Path.Combine(dir, "source"), local = Path.Combine(dir, "head.png");
            File.WriteAllBytes(source, data);
            new BosClient(Bucket).PutObject(source, "VECloud/HeadPicture/1001.png");

            // The test reads the file right after this call with no wait, so the fetch has
            // finished when Download returns.
            DownloadThumbnail.Download("http://bj.bcebos.com/v1/" + Bucket + "/VECloud/HeadPicture/1001.png", local);

            Assert.Equal(data, File.ReadAllBytes(local));
        }
    }
}
