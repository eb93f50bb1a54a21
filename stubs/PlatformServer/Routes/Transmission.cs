// Stand-in for the teaching platform's web API: files to download (text files that the tests put in
// Data "files", by name).
using System.Net;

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
    }
}
