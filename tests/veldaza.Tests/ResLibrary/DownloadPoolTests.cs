using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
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
        readonly string cache = Globals.appCachePath, resources = Globals.Config.CachePath;
        readonly BosServerFixture bos;

        public DownloadPoolTests(BosServerFixture bos)
        {
            this.bos = bos;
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
            string[] keys = { "VECloud/Resources/发动机拆装.mp4", "VECloud/Resources/guide.pdf" };
            var files = keys.Select((key, i) =>
            {
                var data = new byte[20000 + i * 50000];
                new Random(i).NextBytes(data);
                string path = Path.Combine(dir, "source" + i);
                File.WriteAllBytes(path, data);
                new BosClient(Bucket).PutObject(path, key);
                return data;
            }).ToList();
            var statuses = new ConcurrentQueue<Tuple<int, DownloadStatus>>();
            var completed = new CountdownEvent(2);
            Globals.OnEvented onCompleted = (sender, args) => completed.Signal();
            DownloadPool.DownloadCompleted += onCompleted;
            var items = new[] { 71, 72 }.Select(id =>
            {
                var item = new ResExtend(new Security(Globals.SECURITY), new WebApiRequest()) { Id = id, sourcestaus = SourceStatus.PUBLIC };
                item.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "Status")
                        statuses.Enqueue(Tuple.Create(id, item.Status));
                };
                return item;
            }).ToList();
            try
            {
                items[0].Download("http://bj.bcebos.com/v1/" + Bucket + "/" + keys[0], Path.Combine(Globals.Config.CachePath, "发动机拆装.mp4"));
                items[1].Download("http://bj.bcebos.com/v1/" + Bucket + "/" + keys[1], Path.Combine(Globals.Config.CachePath, "guide.pdf"));

                Assert.True(completed.Wait(30000), string.Join(", ", statuses));
                Assert.Equal(Path.Combine(Globals.Config.CachePath, "发动机拆装.jgr"), items[0].localPath);
                Assert.Equal(Path.Combine(Globals.Config.CachePath, "guide.pdf"), items[1].localPath);
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(files[i], File.ReadAllBytes(items[i].localPath));
                    Assert.Equal("Process Complete", string.Join(" ", statuses.Where(s => s.Item1 == items[i].Id).Select(s => s.Item2)));
                }
                Assert.Equal(2, Directory.GetFiles(Globals.Config.CachePath).Length);
            }
            finally
            {
                DownloadPool.DownloadCompleted -= onCompleted;
                foreach (ResExtend item in items)
                    DownloadPool.Remove(item.Id);
            }
        }
    }
}
