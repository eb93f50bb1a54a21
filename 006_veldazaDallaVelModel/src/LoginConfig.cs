using System;

namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// The teacher client's saved login (LoginConfig.dat, binary serialized): the user, the
    /// password as the login encrypts it, and whether to log in automatically and keep the password.
    /// </summary>
    [Serializable]
    public class LoginConfig
    {
        public string UserName { get; set; }
        public string UserPwd { get; set; }
        public bool IsAutoLogin { get; set; }
        public bool IsSavePwd { get; set; }
    }
}
