using System;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// Authorisation for one download: the code, the permitted size and the expiry time.
    /// </summary>
    public class DownLoadAuthorization
    {
        /// <summary>
        /// 授权码
        /// </summary>
        public string Auth { get; set; }
        /// <summary>
        /// 授权文件大小
        /// </summary>
        public int Size { get; set; }
        /// <summary>
        /// 授权过期时间
        /// </summary>
        public DateTime Date { get; set; }
    }
}
