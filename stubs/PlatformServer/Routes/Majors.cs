// Stand-in for the teaching platform's web API: the majors (VECMajor) of the education sector.
using System.Linq;

namespace PlatformServer.Routes
{
    static class Majors
    {
        [Route("api/VECMajor/GetVECMajorsList", Reply.Base64)]
        static object GetVECMajorsList(Call call)
        {
            return Server.Data.List("majors");
        }

        /// <summary>The majors under ParentId (0: the top ones).</summary>
        [Route("api/VECMajor/GetVECMajorsByParentId", Reply.Base64)]
        static object GetVECMajorsByParentId(Call call)
        {
            return Server.Data.List("majors").Where(m => (int)m["ParentId"] == call.IntArg("ParentId")).ToList();
        }
    }
}
