using veldaza.Communication;
using veldaza.Communication.Model;

namespace veldaza.PPTEditor.Common
{
    /// <summary>The add-in's own state: the logged-in user, and the values its requests report.</summary>
    public static class Globals
    {
        private static Authenticate2Result loginUserInfo;

        /// <summary>The logged-in user; null when logged off. A login also signs the requests (TerminalPool).</summary>
        public static Authenticate2Result LoginUserInfo
        {
            get { return loginUserInfo; }
            set
            {
                loginUserInfo = value;
                if (value != null)
                {
                    TerminalPool.LoginUserInfo = value;
                }
            }
        }

        public static string SoftVersion;

        public static string OperationSystem;
    }
}
