// Stand-in for the teaching platform's web API: the player licence service (api/PlayerAuthorize/*).
// It always refuses: no licence, code or device authorization is ever granted here.
using System.Net;

namespace PlatformServer.Routes
{
    static class Licence
    {
        [Route("api/PlayerAuthorize/IsPlayerAuth", Reply.Base64)]
        [Route("api/PlayerAuthorize/GetUserAuthorizationNumber", Reply.Base64)]
        [Route("api/PlayerAuthorize/GenerateCode", Reply.Base64)]
        [Route("api/PlayerAuthorize/CheckUserAuthorizeExist", Reply.Base64)]
        static object Refuse(Call call)
        {
            throw new ApiError(HttpStatusCode.Forbidden, "授权服务不可用");
        }
    }
}
