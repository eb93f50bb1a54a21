// Stand-in for the teaching platform's web API: files to download (text files that the tests put in
// Data "files", by name), and the resource record an upload adds to the resource library.
using System.Net;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class Transmission
    {
        [Route("files", Reply.Text, Anonymous = true)]
        static object File(Call call)
        {
            string text = (string)Server.Data.Root["files"]?[call.Query["name"]];
            if (text == null)
                throw new ApiError(HttpStatusCode.NotFound, "");
            return text;
        }

        /// <summary>Adds a shared resource (the VECResourcesPageModel of an upload); returns its id.</summary>
        [Route("api/DallaVel/AddVECResourcesBase64", Reply.Base64)]
        static object AddVECResources(Call call)
        {
            return Server.Data.Add("vecResources", (JObject)call.Body);
        }
    }
}
