// Stand-in for the teaching platform's web API: the half of an upload to object storage (BOS) that
// the platform does for the client under api/DallaVel (the bucket is in DallaVel.cs): the object
// key of a new file, and the signature of each storage request, made with the seeded BOS keys so
// that the client never holds them. Both come as a JSON string holding Base64 of the bare text.
using System;
using System.IO;
using System.Text;

namespace PlatformServer.Routes
{
    static class Signature
    {
        /// <summary>A new object key for a file: {ResType}/{unique name}{extension of fileName}.</summary>
        [Route("api/DallaVel/GetVECBosResourcesServerPath", Reply.Raw)]
        static object GetVECBosResourcesServerPath(Call call)
        {
            return Base64(call.Query["ResType"] + "/" + Guid.NewGuid().ToString("N") + Path.GetExtension(call.Query["fileName"]));
        }

        /// <summary>
        /// The Authorization value (bce-auth-v1) of a storage request: path is bucket/key as the
        /// client signs it, queryString and headers are canonical already.
        /// </summary>
        [Route("api/DallaVel/CreateSignature", Reply.Raw)]
        static object CreateSignature(Call call)
        {
            return Base64(Resources.Sign(call.Query["httpMethod"], "/v1/" + call.Query["path"], call.Query["queryString"], call.Query["headers"], call.IntArg("expiration_in_seconds")));
        }

        static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
