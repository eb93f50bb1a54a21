// Stand-in for the teaching platform's web API: the majors (VECMajor) of the education sector.
namespace PlatformServer.Routes
{
    static class Majors
    {
        [Route("api/VECMajor/GetVECMajorsList", Reply.Base64)]
        static object GetVECMajorsList(Call call)
        {
            return Server.Data.List("majors");
        }
    }
}
