// Stand-in for the platform's update files (http://updates.example/VECloud/UpdateFile/...): the
// version texts that the exercise editor's (012) update check reads. The address is fixed in the
// client, so these are reached with the server as HTTP proxy.
using System.Net;

namespace PlatformServer.Routes
{
    static class UpdateFile
    {
        [Route("VECloud/UpdateFile/DallaVelVersion_Evaluate_TOOLS", Reply.Text, Anonymous = true)]
        static object EvaluateVersion(Call call)
        {
            return Text("DallaVelVersion_Evaluate_TOOLS");
        }

        [Route("VECloud/UpdateFile/DallaVelVersion_Evaluate_TOOLS_MinVersion", Reply.Text, Anonymous = true)]
        static object EvaluateMinVersion(Call call)
        {
            return Text("DallaVelVersion_Evaluate_TOOLS_MinVersion");
        }

        /// <summary>The seeded text of an update file.</summary>
        static string Text(string name)
        {
            string text = (string)Server.Data.Root["updateFiles"]?[name];
            if (text == null)
                throw new ApiError(HttpStatusCode.NotFound, "");
            return text;
        }
    }
}
