/*
 * Sends one HTTP request and returns the response body as a string: a GET with no body, or a POST
 * carrying the model serialized as UTF-8 JSON. When a login exists, the request carries session
 * headers and a bearer token from Globals, and gzip-encoded responses are decompressed by hand.
 * Server errors that come with a body are shown to the user in a message box and an empty string
 * is returned; other web failures are rethrown.
 */
using veldaza.ResLibrary.Interface;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// WebApi请求方式
    /// </summary>
    [Serializable]
    public class WebApiRequest : IWebApiRequest
    {
        /// <summary>
        /// 执行请求
        /// </summary>
        /// <param name="Uri"></param>
        /// <returns></returns>
        public string GetJsonString(string Uri, object model = null)
        {
            byte[] result = new byte[1000];
            byte[] buffer = new byte[1000];
            // With no format arguments Uri comes back unchanged, except that '{{' and '}}'
            // collapse to single braces and a lone brace throws a FormatException.
            string uri = string.Format(Uri);
            string ret = "";
            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;

            DateTime beforDate = DateTime.Now;

            try
            {

                webRequest = (HttpWebRequest)WebRequest.Create(uri);

                if (Globals.LoginInfo != null)
                {
                    webRequest.Headers.Add("sid", Globals.LoginInfo.SId);
                    webRequest.Headers.Add("uid", Globals.LoginInfo.UserId.ToString());
                    webRequest.Headers.Add("userId", (0).ToString());
                    if (Globals.LoginUser2 != null)
                    {
                        // A token that already contains "bearer" in any letter case is sent as is;
                        // otherwise the prefix is added, so "abc" becomes "Bearer abc".
                        if (Globals.LoginUser2.result.IndexOf("bearer", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            webRequest.Headers.Add("Authorization", Globals.LoginUser2.result);
                        }
                        else
                        {
                            webRequest.Headers.Add("Authorization", "Bearer " + Globals.LoginUser2.result);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            webRequest.Timeout = Globals.Timeout;
            webRequest.Method = _Method;
            webRequest.ContentType = _ContentType;
            try
            {
                if (model != null)
                {
                    string jsonString = JsonConvert.SerializeObject(model);
                    byte[] postData = Encoding.UTF8.GetBytes(jsonString);
                    // Method must be POST before GetRequestStream is called, since HttpWebRequest
                    // refuses a request body on GET.
                    webRequest.Method = "POST";
                    webRequest.GetRequestStream().Write(postData, 0, postData.Length);
                }

                webResponse = webRequest.GetResponse() as HttpWebResponse;
                // Only a Content-Encoding header containing "gzip" triggers decompression; any
                // other encoding is read as plain text.
                if (webResponse.ContentEncoding.ToLower().Contains("gzip"))
                {
                    using (GZipStream stream = new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            ret = reader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using (Stream res = webResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(res))
                        {
                            ret = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException webexp)
            {
                try
                {
                    // If the failure carries no response, as with a timeout, webexp.Response is
                    // null, reading fails and the original exception is rethrown.
                    using (Stream res = webexp.Response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(res))
                        {
                            this.errorMessage = reader.ReadToEnd();
                        }
                    }
                }
                catch
                {
                    throw webexp;
                }

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    // After the message box the method falls through and returns ret, which is
                    // still the empty string.
                    System.Windows.MessageBox.Show(errorMessage);
                }
                else
                {
                    throw webexp;
                }
            }
            // Cleanup runs only when no exception left the method: after a normal read or after
            // the message box.
            webRequest.Abort();
            webRequest = null;
            if (webResponse != null)
            {
                webResponse.Close();
            }
            webResponse = null;

            return ret;
        }

        private readonly string _Method = "GET";
        private readonly string _ContentType = "application/json; charset=utf-8";

        private string errorMessage;
    }
}
