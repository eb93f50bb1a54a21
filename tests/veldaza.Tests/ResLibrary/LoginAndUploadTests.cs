using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;
using Stubs;
using veldaza.Communication;
using veldaza.ResLibrary;
using veldaza.ResLibrary.Control;
using veldaza.ResLibrary.Model;
using veldaza.Tests.BaiDuBCE;
using veldaza.Tests.Communication;
using veldaza.Tests.Evaluate;
using Xunit;

namespace veldaza.Tests.ResLibrary
{
    /// <summary>
    /// The resource library's jobs against the platform stand-in: the login, and a resource
    /// uploaded to object storage, signed by the web API, then registered.
    /// </summary>
    [Collection("Platform")]
    public class LoginAndUploadTests : IDisposable
    {
        /// <summary>
        /// xUnit builds an instance per test, so each test gets its own folder.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the path from before
        /// the swap, and Dispose can put it back.
        /// </summary>
        readonly string cache = Globals.appCachePath;

        public LoginAndUploadTests()
        {
            Globals.appCachePath = dir;
            new EvaluateFixture(); // lets WebApiRequest compile without WPF (MessageBox in its error branch)
        }

        public void Dispose()
        {
            Globals.appCachePath = cache;
            // The recursive delete also removes cache files that the pools wrote there.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoginFillsTheGlobalsAndAWrongPasswordIsRefused()
        {
            // Set to true first, so the assert below shows that Login turned it off.
            EncryGlobals.GetInstance().IsEncryption = true;

            // Login returns true on success; a wrong password throws rather than returning false,
            // as checked below.
            Assert.True(UserCommand.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword));

            Assert.Equal(PlatformFixture.Teacher, Globals.LoginInfo.UserName);
            // The seeded teacher's id, 1001, is also kept as the string "1001" in Globals.UserId.
            Assert.Equal(1001, Globals.LoginInfo.UserId);
            Assert.Equal("1001", Globals.UserId);
            Assert.False(string.IsNullOrEmpty(Globals.LoginUser2.result));
            Assert.False(EncryGlobals.GetInstance().IsEncryption);
            Assert.Equal(new[] { "交通运输", "装备制造" }, Globals.vecPrivateMajorViewList.Select(m => m.Name));

            // Assert.Throws matches the exact type, so a subclass of Exception would fail here.
            var ex = Assert.Throws<Exception>(() => UserCommand.Login(PlatformFixture.Teacher, "Teach#2023"));
            Assert.Equal("账号密码错误", ex.Message);
        }

        VECResourcesUpload NewUpload(string name, out byte[] data)
        {
            // The bytes are seeded with 7, so every upload has the same content, and the download
            // below is compared with them.
            data = new byte[30000];
            new Random(7).NextBytes(data);
            string path = Path.Combine(dir, name + ".mp4");
            File.WriteAllBytes(path, data);
            // Here ServerPath is the local file. After the upload, the upload's own ServerPath is
            // the storage key (see the first upload test).
            return new VECResourcesUpload(new VECResourcesInfo { Name = name, Type = ".mp4", ResType = "video", ServerPath = path, MajorId2 = 2, EnterpriseId = 1, Creator = 501, Size = data.Length }, "");
        }

        /// <summary>
        /// Runs job with a storage stand-in that knows only the platform's secret key, not the client's:
        /// only signatures made by CreateSignature pass.
        /// </summary>
        static void WithPlatformStorage(Action<BosServer> job)
        {
            var keys = (JObject)PlatformServer.Server.Data.Root["bos"];
            string secret = (string)keys["sk"];
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            keys["sk"] = "platform-secret-key";
            try
            {
                using (BosServer server = BosServerFixture.Start("platform-secret-key"))
                    job(server);
            }
            finally
            {
                // The finally restores the key and the proxy even when job throws.
                keys["sk"] = secret;
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void AResourceIsUploadedUnderTheWebApisSignatureAndRegistered()
        {
            Assert.True(UserCommand.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword));
            var upload = NewUpload("发动机拆装", out byte[] data);

            int progress = 0;
            upload.Uploading += (sender, e) => progress++;
            WithPlatformStorage(server =>
            {
                // Start runs to its end here: the asserts after this lambda read its final status.
                upload.Start();

                // Opening the bucket to public reads lets a plain, unsigned GET of upload.Url
                // succeed.
                server.PublicReadBuckets.Add("vecloud");
                using (var web = new WebClient())
                    Assert.Equal(data, web.DownloadData(upload.Url));
            });

            Assert.Equal(UploadStatus.Complete, upload.CurrentUploadStatus);
            Assert.True(progress > 0);
            // The key's folder comes from ResType "video".
            Assert.StartsWith("VECloud/Resources/video/", upload.ServerPath);
            Assert.Equal("http://bj.bcebos.com/v1/vecloud/" + upload.ServerPath, upload.Url);
            JObject registered = PlatformServer.Server.Data.List("resources").OfType<JObject>().Last();
            Assert.Equal(upload.ServerPath, (string)registered["ServerPath"]);
            Assert.Equal(upload.ServerPath.Split('/').Last(), (string)registered["FileName"]);
            Assert.Equal("发动机拆装", (string)registered["Name"]);
            // The owner is the logged-in user, 1001, not the Creator 501 given in the info.
            Assert.Equal(1001, (int)registered["OwnerId"]);
        }

        [Fact]
        public void AnUploadThatStorageRefusesIsNotRegistered()
        {
            Assert.True(UserCommand.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword));
            var upload = NewUpload("数控车床", out _);
            // Counted before the upload, so the assert can show that nothing was added.
            int registered = PlatformServer.Server.Data.List("resources").Count;

            // This storage knows another secret key than the one the web API signs with.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            try
            {
                // This key differs from the platform's, so storage refuses the signed request, and
                // the error comes out of Start.
                using (BosServerFixture.Start("another-secret-key"))
                    Assert.ThrowsAny<Exception>(() => upload.Start());
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }

            Assert.Equal(UploadStatus.Faulted, upload.CurrentUploadStatus);
            Assert.Equal("上传错误", upload.Status);
            Assert.Equal(registered, PlatformServer.Server.Data.List("resources").Count);

            // The web API refuses the request for the object's key.
            var refused = NewUpload("变速箱", out _);
            string address = Globals.WebApiAddress;
            Globals.WebApiAddress = address + "missing/";
            try
            {
                Assert.Throws<WebException>(() => refused.Start());
            }
            finally
            {
                Globals.WebApiAddress = address;
            }
            Assert.Equal(UploadStatus.Faulted, refused.CurrentUploadStatus);
        }

        [Fact]
        public void TheUploadQueueGoesOnAfterAFailedUpload()
        {
            Assert.True(UserCommand.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword));
            // No file exists at this path, so this upload faults.
            var failed = new VECResourcesUpload(new VECResourcesInfo { Name = "缺失的素材", ServerPath = Path.Combine(dir, "missing.mp4") }, "");
            var upload = NewUpload("液压系统", out _);
            var done = new ManualResetEventSlim();
            // "上传成功" comes after Complete, whose handlers (the pool's cache file in dir) have run by then.
            upload.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Status" && upload.Status == "上传成功" && upload.CurrentUploadStatus == UploadStatus.Complete)
                    done.Set();
            };
            try
            {
                WithPlatformStorage(server =>
                {
                    // failed goes in first, so upload completes only if the queue moves past the
                    // fault.
                    UploadPool.Add(failed);
                    UploadPool.Add(upload);
                    // Wait gives false after 20 seconds; the message then shows both statuses.
                    Assert.True(done.Wait(20000), failed.CurrentUploadStatus + ", " + upload.CurrentUploadStatus);
                });
                Assert.Equal(UploadStatus.Faulted, failed.CurrentUploadStatus);
            }
            finally
            {
                // Removed so that later tests do not find these entries in the shared pool.
                UploadPool.UploadingList.Remove(failed);
                UploadPool.UploadingList.Remove(upload);
            }
        }
    }
}
