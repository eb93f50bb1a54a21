namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// Free seats are the difference of the two counts, e.g. 10 granted and 3 used leave 7.
    /// </summary>
    public class AuthorizationInfo
    {
        /// <summary>
        /// 授权数量
        /// </summary>
        public int AuthorizationNumber { get; set; }
        /// <summary>
        /// 已使用授权数量
        /// </summary>
        public int UseAuthorizationNumber { get; set; }
    }
}
