/*
 * Drives TerminalPool commands against the platform server that PlatformFixture starts. Each
 * command is looked up by name in CommandList, bound to its arguments with SetValue, and run
 * through Read. Tests needing a token call PlatformFixture.LogIn first, which stores the login in
 * TerminalPool.LoginUserInfo. A failed Read returns null and reports the exception through
 * ErrorChanged, where PlatformFixture.Errors collects it. Service calls answer through callbacks,
 * so tests wait on an event for at most ten seconds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using veldaza.Communication;
using veldaza.Communication.Model;
using veldaza.Communication.Services;
using veldaza.Communication.Services.Model;
using veldaza.DallaVel.Model.WebModel;
using Xunit;

namespace veldaza.Tests.Communication
{
    [Collection("Platform")]
    public class TerminalPoolTests
    {
        const string Video = "http://bj.bcebos.com/v1/bk1/video/intro.mp4";

        [Fact]
        public void Authenticate2LogsInWithTheRightPasswordOnly()
        {
            Authenticate2Result user = null, refused = null;
            var errors = PlatformFixture.Errors(() =>
            {
                user = TerminalPool.Read<Authenticate2Result>(TerminalPool.CommandList["Authenticate2"]
                    .SetValue(null, PlatformFixture.LoginModel(PlatformFixture.Teacher, PlatformFixture.TeacherPassword)));
            });
            Assert.Empty(errors);
            Assert.Equal("李老师", user.Name);
            Assert.Contains("EJ.Login", user.Permissions);
            Assert.Equal("127.0.0.1", user.EnterprisePTServerIP);
            Assert.False(string.IsNullOrEmpty(user.Token));

            errors = PlatformFixture.Errors(() =>
            {
                refused = TerminalPool.Read<Authenticate2Result>(TerminalPool.CommandList["Authenticate2"]
                    .SetValue(null, PlatformFixture.LoginModel(PlatformFixture.Teacher, "wrong")));
            });
            // A refused login does not throw out of Read: the result is null, and exactly one
            // WebException carrying the server's message reaches ErrorChanged.
            Assert.Null(refused);
            Assert.Equal("账号密码错误", Assert.IsType<WebException>(Assert.Single(errors)).Message);
        }

        [Fact]
        public void Version10ReadUnwrapsTheResult()
        {
            PlatformFixture.LogIn();
            // Read returns the bare URL string, with a bce-auth-v1 authorization appended as a
            // query value whose slashes are encoded as %2F.
            string playUrl = TerminalPool.Read<string>(TerminalPool.CommandList["getresurl"].SetValue(Video));
            Assert.StartsWith(Video + "?authorization=bce-auth-v1%2Ftest-access-key%2F", playUrl);
        }

        [Fact]
        public void Version20ReadTakesTheJsonAsItIs()
        {
            // Here the target type is the whole envelope, so Read hands back the reply with
            // Success and Result; no login precedes this command.
            var reply = TerminalPool.Read<AjaxResponseModel<bool>>(TerminalPool.CommandList["IsNewestVersion"].SetValue("1", "3.2.0"));
            Assert.True(reply.Success);
            Assert.True(reply.Result);
        }

        [Fact]
        public void Base64CommandIsReadThroughAsyncRead()
        {
            PlatformFixture.LogIn();
            IList<VECMajorModel> majors = null;
            var done = new ManualResetEventSlim();
            new VECMajorServices().GetVECMajorsList(list => { majors = list; done.Set(); });
            // The callback arrives asynchronously; the test fails if it has not come within 10000
            // ms.
            Assert.True(done.Wait(10000));
            Assert.Equal(1, majors.Single(m => m.Name == "汽车运用与维修").ParentId);
        }

        [Fact]
        public void VECTagServicesAddsATagThenListsIt()
        {
            PlatformFixture.LogIn();
            var services = new VECTagServices();
            int tagId = 0;
            IList<VECTagTypeModel> types = null;
            var done = new ManualResetEventSlim();
            services.AddVECTag(1, "仿真实训", id => { tagId = id; done.Set(); }, "Linux", "1.0", "资源库", "标签");
            Assert.True(done.Wait(10000));
            // Without Reset, the second Wait would return at once because the first Set is still
            // signalled.
            done.Reset();
            services.GetFullDataVECTagsAsync(2, 1, list => { types = list; done.Set(); });
            Assert.True(done.Wait(10000));
            Assert.Equal("仿真实训", types.Single(t => t.Id == 1).VECTags.Single(t => t.Id == tagId).Name);
        }

        [Fact]
        public void ErrorChangedReportsTheServersRefusal()
        {
            PlatformFixture.LogIn();
            // info starts non-null, so the Null assertion shows that Read actually replaced it
            // after the refusal.
            object info = new object();
            var errors = PlatformFixture.Errors(() =>
            {
                info = TerminalPool.Read<object>(TerminalPool.CommandList["GetUserAuthorizationNumber"].SetValue("1001"));
            });
            Assert.Null(info);
            Assert.Equal("授权服务不可用", Assert.IsType<WebException>(Assert.Single(errors)).Message);
        }

        [Fact]
        public void CommandsSetFromOneEntryKeepTheirOwnArguments()
        {
            PlatformFixture.LogIn();
            // Two SetValue calls on one entry must give independent CommandInfo objects; if
            // SetValue changed the shared entry, first would read the other URL.
            CommandInfo first = TerminalPool.CommandList["getresurl"].SetValue(Video);
            CommandInfo second = TerminalPool.CommandList["getresurl"].SetValue("http://bj.bcebos.com/v1/bk1/other.mp4");
            Assert.StartsWith(Video + "?", TerminalPool.Read<string>(first));
            Assert.StartsWith("http://bj.bcebos.com/v1/bk1/other.mp4?", TerminalPool.Read<string>(second));
        }
    }
}
