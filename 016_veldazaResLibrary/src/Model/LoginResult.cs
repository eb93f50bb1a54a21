/*
 * Holds a login response in four string properties; success and unAuthorizedRequest are strings,
 * not booleans.
 */
namespace veldaza.ResLibrary.Model
{
    public class LoginResult
    {
        public string success { get; set; }

        public string result { get; set; }

        public string error { get; set; }

        public string unAuthorizedRequest { get; set; }

    }
}
