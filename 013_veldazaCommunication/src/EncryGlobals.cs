namespace veldaza.Communication
{
    /// <summary>
    /// Whether the logged-in user's enterprise encrypts its resources with the newer key: set at
    /// login from Authenticate2Result.EnterpriseIsEncryption, read when a resource file is
    /// encrypted.
    /// </summary>
    public class EncryGlobals
    {
        private static readonly EncryGlobals instance = new EncryGlobals();

        public static EncryGlobals GetInstance()
        {
            return instance;
        }

        public bool IsEncryption { get; set; }
    }
}
