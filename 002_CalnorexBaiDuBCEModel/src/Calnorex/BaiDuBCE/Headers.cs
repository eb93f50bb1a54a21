namespace Calnorex.BaiDuBCE
{
    /// <summary>
    /// HTTP header names that the BCE signing code compares against.
    /// </summary>
    public static class Headers
    {
        public const string AUTHORIZATION = "Authorization";
    }
}
