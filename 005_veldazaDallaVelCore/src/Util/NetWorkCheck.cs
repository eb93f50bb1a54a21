using System;
using System.Net;

namespace veldaza.DallaVel.Core.Util
{
    /// <summary>
    /// 网络检测
    /// </summary>
    public static class NetWorkCheck
    {
        /// <summary>
        /// 检测地址能否访问: true when the server at url answers within timeoutSeconds, whatever
        /// its status code.
        /// </summary>
        public static bool CheckUrlVisit(string url, int timeoutSeconds)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = timeoutSeconds * 1000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ex.Response.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
