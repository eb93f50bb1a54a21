/*
 * Calls the login endpoint directly through HttpRequestMethod.Connection. The right teacher
 * password yields user 1001 with a token. A wrong password throws a WebException whose message is
 * the server's refusal, rather than returning null.
 */
using System.Net;
using veldaza.Communication.Model;
using veldaza.dallavel.Communication;
using Xunit;

namespace veldaza.Tests.Communication
{
    [Collection("Platform")]
    public class HttpRequestMethodTests
    {
        [Fact]
        public void ConnectionLogsInAndReportsAWrongPassword()
        {
            var user = HttpRequestMethod.Connection<Authenticate2Result>("Authenticate2", PlatformFixture.LoginModel(PlatformFixture.Teacher, PlatformFixture.TeacherPassword));
            Assert.Equal(1001, user.UserId);
            Assert.False(string.IsNullOrEmpty(user.Token));

            var e = Assert.Throws<WebException>(() =>
                HttpRequestMethod.Connection<Authenticate2Result>("Authenticate2", PlatformFixture.LoginModel(PlatformFixture.Teacher, "wrong")));
            Assert.Equal("账号密码错误", e.Message);
        }
    }
}
