using System;
using System.IO;
using System.Linq;
using System.Net;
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
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly string cache = Globals.appCachePath;

        public LoginAndUploadTests()
        {
            Globals.appCachePath = dir;
            new EvaluateFixture(); // lets WebApiRequest compile without WPF (MessageBox in its error branch)
        }

        public void Dispose()
        {
            Globals.appCachePath = cache;
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoginFillsTheGlobalsAndAWrongPasswordIsRefused()
        {
            EncryGlobals.GetInstance().IsEncryption = true;

            Assert.True(UserCommand.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword));

            Assert.Equal(PlatformFixture.Teacher, Globals.LoginInfo.UserName);
            Assert.Equal(1001, Globals.LoginInfo.UserId);
            Assert.Equal("1001", Globals.UserId);
            Assert.False(string.IsNullOrEmpty(Globals.LoginUser2.result));
            Assert.False(EncryGlobals.GetInstance().IsEncryption);
            Assert.Equal(new[] { "交通运输", "装备制造" }, Globals.vecPrivateMajorViewList.Select(m => m.Name));

            var ex = Assert.Throws<Exception>(() => UserCommand.Login(PlatformFixture.Teacher, "Teach#2023"));
            Assert.Equal("账号密码错误", ex.Message);
        }

        [Fact]
        public void AResourceIsUploadedUnderTheWebApisSignatureAndRegistered()
        {
            Assert.True(UserCommand.Login(PlatformFixture.Teacher, PlatformFixture.TeacherPassword));
            var data = new byte[30000];
            new Random(7).NextBytes(data);
            string path = Path.Combine(dir, "发动机拆装.mp4");
            File.WriteAllBytes(path, data);
            var upload = new VECResourcesUpload(new VECResourcesInfo { Name = "发动机拆装", Type = ".mp4", ResType = "video", ServerPath = path, MajorId2 = 2, EnterpriseId = 1, Creator = 501, Size = data.Length }, "");

            // The stand-in knows only the platform's secret key, not the client's: only signatures made by CreateSignature pass.
            var keys = (JObject)PlatformServer.Server.Data.Root["bos"];
            string secret = (string)keys["sk"];
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            keys["sk"] = "platform-secret-key";
            try
            {
                using (BosServer server = BosServerFixture.Start("platform-secret-key"))
                {
                    upload.Start();

                    server.PublicReadBuckets.Add("vecloud");
                    using (var web = new WebClient())
                        Assert.Equal(data, web.DownloadData(upload.Url));
                }
            }
            finally
            {
                keys["sk"] = secret;
                WebRequest.DefaultWebProxy = proxy;
            }

            Assert.Equal(UploadStatus.Complete, upload.CurrentUploadStatus);
            Assert.StartsWith("VECloud/Resources/video/", upload.ServerPath);
            Assert.Equal("http://bj.bcebos.com/v1/vecloud/" + upload.ServerPath, upload.Url);
            JObject registered = PlatformServer.Server.Data.List("resources").OfType<JObject>().Last();
            Assert.Equal(upload.ServerPath, (string)registered["ServerPath"]);
            Assert.Equal(upload.ServerPath.Split('/').Last(), (string)registered["FileName"]);
            Assert.Equal("发动机拆装", (string)registered["Name"]);
            Assert.Equal(1001, (int)registered["OwnerId"]);
        }
    }
}
