/*
 * Asks the web API at Globals.WebApiAddress whether this player is authorized and requests an
 * authorization code. It also reads adapter MAC addresses and loads the public and private key XML
 * files embedded as WPF resources in this assembly. Both web calls expect a JSON string body whose
 * quotes are stripped and whose content is Base64 of UTF-8 text. No state is shared between the
 * methods. On failure each one returns a fallback value (false, an empty string or "unknow")
 * instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using System.IO;
using System.Windows.Resources;
using System.Net;
using System.Net.NetworkInformation;
using System.Xml;
using System.Management;

namespace veldaza.ResLibrary.Control
{
    public static class Authrization
    {
        /// <summary>
        /// 判断用户是否授权
        /// </summary>
        /// <returns></returns>
        public static bool ValidateIsAuthrization()
        {
            try
            {
                // Plain GET with no request body. The answer is read from the response stream
                // below.
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(Globals.WebApiAddress + "/api/PlayerAuthorize/IsPlayerAuth");
                webRequest.Method = "Get";
                webRequest.ContentType = "application/json; charset=utf-8";

                using (Stream responseResult = webRequest.GetResponse().GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(responseResult))
                    {
                        // Quotes are stripped because the body arrives as a JSON string literal.
                        // Text that is not valid Base64 throws FormatException, and the catch
                        // below turns that into false.
                        var temp = Encoding.UTF8.GetString(Convert.FromBase64String(streamReader.ReadToEnd().Replace("\"","")));
                        bool result;
                        // TryParse accepts only true/false text, in any case and with surrounding
                        // whitespace. Anything else leaves result false, so an unrecognised answer
                        // counts as unauthorized.
                        bool.TryParse(temp, out result);
                        return result;
                    }
                }
            }
            catch (System.Exception)
            {
                // Connection failures, non-success HTTP statuses (GetResponse throws WebException
                // for these) and decoding errors all read as not authorized.
                return false;
            }
        }

        /// <summary>
        /// 生成授权码
        /// </summary>
        /// <returns></returns>
        public static string BuildAuthrizationCode(Object VertifyModel)
        {
            try
            {
                // POSTs the model serialized by Json.NET as the UTF-8 body. The reply is unquoted
                // and Base64-decoded the same way as in ValidateIsAuthrization, and the decoded
                // text is returned as the code.
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(Globals.WebApiAddress + "/api/PlayerAuthorize/GenerateCode");
                webRequest.Method = "Post";
                webRequest.ContentType = "application/json; charset=utf-8";

                var jsonModel = JsonConvert.SerializeObject(VertifyModel);
                byte[] postData = Encoding.UTF8.GetBytes(jsonModel);
                // The body must be written before GetResponse is called, because HttpWebRequest
                // sends the request at that point.
                webRequest.GetRequestStream().Write(postData, 0, postData.Length);

                using (Stream responseResult = webRequest.GetResponse().GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(responseResult))
                    {
                        var str = streamReader.ReadToEnd().Replace("\"", "");
                        return Encoding.UTF8.GetString(Convert.FromBase64String(str));
                    }
                }
            }
            catch (WebException webEx)
            {
                // A WebException with no response (connection or timeout failures) and one
                // carrying an error response both yield an empty string. The error body is read
                // but not returned.
                if (webEx.Response == null)
                    return ("");

                using (var responseData = webEx.Response.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(responseData))
                    {
                        var content = streamReader.ReadToEnd();
                        return ("");
                    }
                }
            }
            catch (System.Exception)
            {
                return ("");
            }
        }



        #region 获取绑定keybyte

        /// <summary>
        /// 根据网络接口类型获取Mac地址
        /// </summary>
        /// <returns></returns>
        public static string GetMacByNetworkInterface()
        {
            string mac = "";
            try
            {
                // Collects each adapter whose physical address is 12 hex characters (a 6-byte
                // MAC), comma-joined in enumeration order. For example, two adapters give
                // "AABBCC112233,001122334455". Adapters with an empty address, such as loopback,
                // are skipped.
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface ni in interfaces)
                {
                    string tp = ni.GetPhysicalAddress().ToString();
                    if (tp.Length == 12)
                        mac = mac + (string.IsNullOrEmpty(mac) ? "" : ",") + tp;
                }
                return mac;
            }
            catch (Exception)
            {

            }

            // Reached only after an exception, and returns whatever addresses were gathered before
            // it.
            return mac;
        }

        public static string GetMacAddress()
        {
            try
            {
                string macAddress = "";
                // Queries WMI Win32_NetworkAdapterConfiguration and takes the MAC of the first
                // IP-enabled adapter, turning colons into dashes. For example, 00:11:22:33:44:55
                // becomes 00-11-22-33-44-55. Returns empty when no adapter is IP-enabled and
                // "unknow" on any WMI error.
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        macAddress = mo["MacAddress"].ToString();
                        macAddress = macAddress.Replace(':', '-');
                        break;
                    }
                }
                return macAddress;
            }
            catch
            {
                return "unknow";
            }
        }

        #endregion

        /// <summary>
        /// 获取公匙
        /// </summary>
        /// <returns></returns>
        public static string GetPublicKey()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Loads PublicKey.xml, compiled as a resource into the veldaza.ResLibrary
                // assembly, through a pack URI, which needs the WPF Application infrastructure.
                // The document text is returned. Any failure is logged through Common.SaveLog and
                // gives an empty string.
                StreamResourceInfo sri = System.Windows.Application.GetResourceStream(new
                 Uri("pack://application:,,,/veldaza.ResLibrary;component/Control/PublicKey.xml", UriKind.Absolute));
                xmlDoc.Load(sri.Stream);
                return xmlDoc.InnerXml;
            }
            catch (System.Exception ex)
            {
                Common.SaveLog(ex.ToString());
                return "";
            }
        }
        /// <summary>
        /// 获取私匙
        /// </summary>
        /// <returns></returns>
        public static string GetPrivateKey()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Same steps as GetPublicKey, but for PrivateKey.xml in the same resource folder.
                StreamResourceInfo sri = System.Windows.Application.GetResourceStream(new
                 Uri("pack://application:,,,/veldaza.ResLibrary;component/Control/PrivateKey.xml", UriKind.Absolute));
                xmlDoc.Load(sri.Stream);
                return xmlDoc.InnerXml;
            }
            catch (System.Exception ex)
            {
                Common.SaveLog(ex.ToString());
                return "";
            }
        }
    }
}
