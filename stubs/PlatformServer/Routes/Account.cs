// Stand-in for the teaching platform's web API: accounts and login.
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class Account
    {
        /// <summary>
        /// Login with {UsernameOrEmailAddress, Password, TenancyName}: the seeded user's login data
        /// (Authenticate2Result) without the password, with a new token.
        /// </summary>
        [Route("api/Account/Authenticate2", Reply.Base64, Anonymous = true)]
        static object Authenticate2(Call call)
        {
            JObject user = User((string)call.Body?["UsernameOrEmailAddress"], (string)call.Body?["Password"]);
            JObject result = WithoutPassword(user);
            result["Token"] = Server.Data.IssueToken(user);
            return result;
        }

        /// <summary>Login with {UsernameOrEmailAddress, Password, TenancyName}: a new token.</summary>
        [Route("api/Account/Authenticate", Reply.Wrapped, Anonymous = true)]
        static object Authenticate(Call call)
        {
            return Server.Data.IssueToken(User((string)call.Body?["UsernameOrEmailAddress"], (string)call.Body?["Password"]));
        }

        [Route("api/Account/GetCurrentAbpUser", Reply.Base64)]
        static object GetCurrentAbpUser(Call call)
        {
            return WithoutPassword(call.User);
        }

        [Route("api/Account/GetCurrentUserId", Reply.Base64)]
        static object GetCurrentUserId(Call call)
        {
            return call.User["UserId"];
        }

        /// <summary>Whether the user's enterprise encrypts its resources with the device key.</summary>
        [Route("api/Account/GetCurrentAbpUser4IsEncryption", Reply.Base64)]
        static object GetCurrentAbpUser4IsEncryption(Call call)
        {
            return call.User["EnterpriseIsEncryption"];
        }

        /// <summary>The seeded user of that name and password, else an error with the platform's message.</summary>
        public static JObject User(string name, string password)
        {
            JObject user = Server.Data.List("users").OfType<JObject>()
                .FirstOrDefault(u => string.Equals((string)u["UserName"], name, StringComparison.OrdinalIgnoreCase));
            if (user == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "用户不存在");
            if ((string)user["Password"] != password)
                throw new ApiError(HttpStatusCode.InternalServerError, "账号密码错误");
            return user;
        }

        internal static JObject WithoutPassword(JObject user)
        {
            var result = (JObject)user.DeepClone();
            result.Remove("Password");
            return result;
        }
    }
}
