// Stand-in for the teaching platform's web API: the public API under WebApiAddress (api/PublicApi/*)
// that the resource library (016) calls without a token, and the same object keys and signatures
// under api/DallaVel for the upload queues (020), which call with a token and read the Base64 text
// as a JSON string. The answers are Base64 texts: the login's JSON, or a plain string (object keys,
// signatures); the signatures are made with the seeded BOS keys, so the client never holds them.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class PublicApi
    {
        /// <summary>
        /// Login with {username, password}: the user's profile (CustomerApiVEJGCloudModel), or
        /// {"Error": message} when the name or password is wrong.
        /// </summary>
        [Route("api/PublicApi/VEJGCloudAppLogin", Reply.Base64, Anonymous = true)]
        static object VEJGCloudAppLogin(Call call)
        {
            JObject user;
            try
            {
                user = Account.User((string)call.Body?["username"], (string)call.Body?["password"]);
            }
            catch (ApiError e)
            {
                return new { Error = e.Message };
            }
            return new
            {
                UserId = user["UserId"],
                UserName = user["UserName"],
                TrueName = user["Name"],
                Enterpriseid = user["EnterpriseId"],
                EpsName = user["EnterpriseName"],
                UserIdForHead = user["UserId"]
            };
        }

        /// <summary>A new object key for an uploaded resource named fileName.</summary>
        [Route("api/PublicApi/GetVECBosResourcesServerPath", Reply.Text, Anonymous = true)]
        [Route("api/DallaVel/GetVECBosResourcesServerPath", Reply.Raw)]
        static object GetVECBosResourcesServerPath(Call call)
        {
            return Base64("VECloud/Resources/" + call.Query["ResType"] + "/" + Guid.NewGuid().ToString("N") + Path.GetExtension(call.Query["fileName"]));
        }

        /// <summary>A new object key (in the public bucket) for an uploaded picture named fileName (a head picture, 011's question images).</summary>
        [Route("api/PublicApi/GetVECloudHeadPicture", Reply.Text, Anonymous = true)]
        [Route("api/DallaVel/GetVECloudHeadPicture", Reply.Raw)]
        static object GetVECloudHeadPicture(Call call)
        {
            return Base64("VECloud/HeadPicture/" + Guid.NewGuid().ToString("N") + Path.GetExtension(call.Query["fileName"]));
        }

        /// <summary>
        /// The bce-auth-v1 signature of an object-storage request (httpMethod, path "bucket/key",
        /// canonical queryString and headers), made with the seeded BOS keys.
        /// </summary>
        [Route("api/PublicApi/CreateSignature", Reply.Text, Anonymous = true)]
        [Route("api/DallaVel/CreateSignature", Reply.Raw)]
        static object CreateSignature(Call call)
        {
            int seconds = int.Parse(call.Query["expiration_in_seconds"], CultureInfo.InvariantCulture);
            return Base64(Resources.Sign(call.Query["httpMethod"], "/v1/" + call.Query["path"], call.Query["queryString"], call.Query["headers"], seconds));
        }

        static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
