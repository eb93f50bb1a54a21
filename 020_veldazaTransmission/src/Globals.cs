using System.Configuration;
using veldaza.Communication.Model;

namespace veldaza.Transmission
{
    /// <summary>
    /// What the transfers need of the program: the web API address (appSetting WebApiAddress2,
    /// ending in "/") and the logged-in user, whose token signs the upload requests. The teacher
    /// client sets LoginUserInfo at login, before it initializes the pools.
    /// </summary>
    public class Globals
    {
        public static string WebApiAddress2 = ConfigurationManager.AppSettings["WebApiAddress2"];

        public static Authenticate2Result LoginUserInfo { get; set; }
    }
}
