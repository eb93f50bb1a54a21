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
            string name = (string)call.Body?["UsernameOrEmailAddress"];
            JObject user = Server.Data.List("users").OfType<JObject>()
                .FirstOrDefault(u => string.Equals((string)u["UserName"], name, StringComparison.OrdinalIgnoreCase));
            if (user == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "用户不存在");
            if ((string)user["Password"] != (string)call.Body["Password"])
                throw new ApiError(HttpStatusCode.InternalServerError, "账号密码错误");
            var result = (JObject)user.DeepClone();
            result.Remove("Password");
            result["Token"] = Server.Data.IssueToken(user);
            return result;
        }
    }
}
