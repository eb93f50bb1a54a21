// Stand-in for the teaching platform's web API: the update service under Url that 009's start and
// 001 (AutoUpdate.exe) ask. "updates" of the data holds each app's newest version and its files
// (an update is due when the app's version is below LastVersion); "updateFiles" holds the files,
// by app and name, as Base64.
using System.Net;

namespace PlatformServer.Routes
{
    static class AutoUpdate
    {
        /// <summary>The update information of appName, or null when there is none.</summary>
        [Route("api/AutoUpdate/GetUpdate", Reply.Raw, Anonymous = true)]
        static object GetUpdate(Call call)
        {
            return Server.Data.Root["updates"]?[call.Query["appName"] ?? ""];
        }

        /// <summary>One file of appName's update, as Base64.</summary>
        [Route("api/AutoUpdate/GetUpdateFile", Reply.Raw, Anonymous = true)]
        static object GetUpdateFile(Call call)
        {
            string content = (string)Server.Data.Root["updateFiles"]?[call.Query["appName"] ?? ""]?[call.Query["file"] ?? ""];
            if (content == null)
                throw new ApiError(HttpStatusCode.NotFound, "文件不存在");
            return content;
        }
    }
}
