// Stand-in for the teaching platform's web API: what the teacher client (011) calls at its login and
// main window beside Authenticate2 (Account.cs). Its QR login shares the codes of VirCourse.cs
// (QRCode/GetJsonQRCode and the phone's QRCode/ScanQRCode are routes there). The system rights
// (api/SystemPermission) are granted by no seed: only an entry that a test adds to the store's
// "systemPermissions" ({EnterpriseId, SystemNumber}) grants one.
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class TeacherClient
    {
        /// <summary>The poll of a login code: null until it is scanned, then the scanner's login data (once).</summary>
        [Route("QRCode/GetQRCodeToken2", Reply.Base64, Anonymous = true)]
        static object GetQRCodeToken2(Call call)
        {
            JObject code = Server.Data.List("qrCodes").OfType<JObject>().FirstOrDefault(c => (string)c["connectionid"] == call.Query["ConnectionId"]);
            if (code == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "二维码已失效");
            if (code["UserId"].Type == JTokenType.Null)
                return null;
            code.Remove();
            JObject user = Server.Data.List("users").OfType<JObject>().First(u => (int)u["UserId"] == (int)code["UserId"]);
            JObject result = Account.WithoutPassword(user);
            result["Token"] = Server.Data.IssueToken(user);
            return result;
        }

        /// <summary>Whether the named user's school holds the system right of that number: 1 granted, 2 not.</summary>
        [Route("api/SystemPermission/CheckSystemPermission", Reply.Base64)]
        static object CheckSystemPermission(Call call)
        {
            JObject user = Server.Data.List("users").OfType<JObject>().FirstOrDefault(u => (string)u["UserName"] == call.Query["username"]);
            bool granted = user != null && Server.Data.List("systemPermissions").OfType<JObject>()
                .Any(p => (int)p["EnterpriseId"] == (int)user["EnterpriseId"] && (string)p["SystemNumber"] == call.Query["systemNumber"]);
            return granted ? 1 : 2;
        }

        /// <summary>The notices for every user ({Name, Data}); the seed has none.</summary>
        [Route("api/app/CubeNotification/GetSystemNotifications", Reply.Base64)]
        static object GetSystemNotifications(Call call)
        {
            return Server.Data.List("systemNotifications");
        }

        /// <summary>
        /// The megabytes (as the client's quota counts them) of the resources the user has registered
        /// (api/DallaVel/AddVECResources) and of the files in the user's space (CourseSpace.cs).
        /// </summary>
        [Route("api/AccountV3/GetUserCurrentStorageSize", Reply.Base64)]
        static object GetUserCurrentStorageSize(Call call)
        {
            long bytes = Server.Data.List("resources").OfType<JObject>().Where(r => (int?)r["OwnerId"] == (int)call.User["UserId"]).Sum(r => (long?)r["Size"] ?? 0)
                + Server.Data.List("spaceItems").OfType<JObject>().Where(i => (int)i["CustomerId"] == (int)call.User["CustomerId"]).Sum(i => (long?)i["Size"] ?? 0);
            return bytes / 1048576m;
        }
    }
}
