// Stand-in for the teaching platform's web API: client versions.
using System;
using System.Net;

namespace PlatformServer.Routes
{
    static class AppVersion
    {
        /// <summary>Whether version is at least the newest version seeded for clienttype.</summary>
        [Route("api/appversion/IsNewestVersion", Reply.Raw, Anonymous = true)]
        static object IsNewestVersion(Call call)
        {
            string newest = (string)Server.Data.Root["appVersions"]?[call.Query["clienttype"] ?? ""];
            if (newest == null)
                throw new ApiError(HttpStatusCode.InternalServerError, "客户端类型不存在");
            return Server.Ok(Version.Parse(call.Query["version"]) >= Version.Parse(newest));
        }
    }
}
