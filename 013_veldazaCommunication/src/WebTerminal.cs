/*
 * Sends one HTTP request per command to a web server and turns the reply into an object of the
 * requested type. Write and the interface Read both go through WebConnection, which builds the URL
 * and headers from the CommandInfo, serializes the model as a JSON body, reads the reply
 * (gunzipping when needed) and decodes it according to the command's Version and Base64 settings.
 * Login info assigned through LoginUserInfo is shared by every later request and adds the user and
 * Authorization headers. Every request's timing is logged, and errors are logged before being
 * rethrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using log4net;
using veldaza.DallaVel.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using veldaza.Communication.Model;

namespace veldaza.Communication
{
    public class WebTerminal : ITerminal
    {
        /// <summary>
        /// Default request timeout in milliseconds (20 seconds), used when a command's TimeOut is
        /// 0.
        /// </summary>
        private const int TIMEOUT = 20000;

        /// <summary>
        /// Null until LoginUserInfo is assigned; while null, requests carry no user or
        /// Authorization headers.
        /// </summary>
        private Authenticate2Result _loginUserInfo;

        private int _Priority;

        public Authenticate2Result LoginUserInfo
        {
            set { _loginUserInfo = value; }
        }

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(int Description, int ReservedValue);
        private string _Name = string.Empty;
        public WebTerminal()
        {
            Name = "Web";
            Priority = 0;
            // A missing ClientType setting leaves this null, and the request then sends "0" as the
            // ClientType header.
            AppClientType = System.Configuration.ConfigurationManager.AppSettings["ClientType"];
        }
        public int Priority
        {
            get { return this._Priority; }
            private set { this._Priority = value; }
        }
        public string Name
        {
            get { return this._Name; }
            private set { this._Name = value; }
        }
        private string AppClientType { get; set; }
        /// <summary>
        /// 写入WEB服务器
        /// </summary>
        public T Write<T>(CommandInfo info, bool IsNew = false)
        {
            // Write requires a model so that a JSON body is always sent; Read accepts commands
            // without one.
            if (info.Model == null)
                throw new ArgumentNullException("write object is null");

            return WebConnection<T>(info);

        }
        /// <summary>
        /// 从WEB服务器读取
        /// </summary>
        T ITerminal.Read<T>(CommandInfo info)
        {
            return WebConnection<T>(info);
        }

        /// <summary>
        /// Only the single-argument Read is supported here; this overload and GetNewCache always
        /// throw.
        /// </summary>
        T ITerminal.Read<T>(CommandInfo command, out bool IsNew)
        {
            throw new NotSupportedException();
        }

        public HashSet<LocalCacheInfo> GetNewCache() {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 判断网络是否连接
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            int Description = 0;
            // Returns the result of the Windows wininet check for an active network connection.
            return InternetGetConnectedState(Description, 0);
        }

        /// <summary>
        /// Shared request pipeline for Write and Read: it checks connectivity, builds and sends the
        /// request, then decodes the reply by Version.
        /// </summary>
        private T WebConnection<T>(CommandInfo info)
        {

            // Failing before any request is created means callers see the same WebException type
            // as for a network error.
            if (!IsConnectedToInternet()) {
                throw new WebException("对不起，无法访问网络。");
            }

            var returnObj = "";
            var start = DateTime.Now;
            HttpWebResponse response = null;

            try {
                string s = "";
                T tresult = default(T);

                var url = info.Args != null ? string.Format(info.Command, info.Args) : info.Command;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                //请求方式
                request.Method = info.Method;
                //请求超时时间
                request.Timeout = info.TimeOut == 0 ? TIMEOUT : info.TimeOut;
                //设置ContentType为json
                request.ContentType = "application/json; charset=utf-8";
                //设置请求头
                request.Headers.Add("ClientType", AppClientType == null ? "0" : AppClientType);
                request.Headers.Add("SystemEdition", info.OperationSystem);
                request.Headers.Add("ClientEdition", info.SystemVersion);
                // ObjectName and Module are UTF-8 URL-encoded so non-ASCII text can travel in HTTP
                // headers.
                request.Headers.Set("ObjectName", HttpUtility.UrlEncode(info.ObjectName, Encoding.UTF8));
                request.Headers.Add("Module", HttpUtility.UrlEncode(info.ModuleName, Encoding.UTF8));
                request.Headers.Add("TaskType", info.TaskType);
                request.Headers.Add("ActivityType", info.ActivityType);

                if (this._loginUserInfo != null)
                {
                    request.Headers.Add("uid", this._loginUserInfo.CustomerId.ToString());
                    request.Headers.Add("userId", this._loginUserInfo.UserId.ToString());
                    request.Headers.Add("UserIdForHead", this._loginUserInfo.UserId.ToString());
                    // OptionId and ResourceType are sent only for logged-in requests, together
                    // with the user identifiers.
                    request.Headers.Add("OptionId", info.ResourceID.ToString());
                    request.Headers.Add("ResourceType", info.ResourceType.ToString());
                    // The check ignores letter case, so a token already carrying "Bearer" is sent
                    // as it is.
                    if (_loginUserInfo.Token.IndexOf("bearer", StringComparison.OrdinalIgnoreCase) >= 0){
                        request.Headers.Add("Authorization", _loginUserInfo.Token);
                    }else{
                        request.Headers.Add("Authorization", "Bearer " + _loginUserInfo.Token);
                    }
                }
                // Without a model no request stream is opened, so the request goes out with no
                // body.
                if (info.Model != null)
                {
                    //如果请求参数不为空，则序列化JSON对象，并计算他的字节数组
                    string inputJson = Newtonsoft.Json.JsonConvert.SerializeObject(info.Model);
                    var requestBytes = Encoding.UTF8.GetBytes(inputJson);

                    //写入字节流到请求流
                    request.GetRequestStream().Write(requestBytes, 0, requestBytes.Length);
                }
                //发送请求获取返回
                response = request.GetResponse() as HttpWebResponse;

                //写入返回值的JSON
                string resultString = string.Empty;
                //base64解码设置
                var base64Decoder = info.Base64Decoder;
                // The server can turn off Base64 decoding per reply by sending the Base64Code
                // header with the value false (any letter case).
                if (response.Headers["Base64Code"] != null && response.Headers["Base64Code"].ToLower() == "false")
                {
                    //返回值Header的Base64Code假如不为null,且值存在并为false，则不反解析base64字符串
                    base64Decoder = false;
                }

                // The GetJsonQRCode command never Base64-decodes, whatever the command or header
                // says.
                if (info.Key == "GetJsonQRCode")
                {
                    base64Decoder = false;
                }
                //服务端启用Gzip后不能够使用ResponseStream进行同步读取流
                if (response.ContentEncoding.ToLower().Contains("gzip"))
                {
                    //解压
                    using (GZipStream stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress))
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            resultString = sr.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            resultString = sr.ReadToEnd();
                        }
                    }
                }
                // Only versions "1.0" and "2.0" are handled; any other value returns default(T).
                switch (info.Version)
                {
                    case "1.0":
                        if (base64Decoder)
                        {
                            // GetQRCodeToken replies are always read as the wrapped envelope even
                            // when decoding is on; the break here leaves the switch.
                            if (info.Key == "GetQRCodeToken") {
                                AjaxResponseModel<T> result2 = JsonConvert.DeserializeObject<AjaxResponseModel<T>>(resultString);
                                tresult = result2.Result;
                                break;
                            }
                            // The body is a quoted JSON string, so quotes are removed before
                            // Base64 decoding, e.g. "\"e30=\"" becomes "e30=", which decodes to
                            // "{}".
                            var rr = Convert.FromBase64String(resultString.Replace("\"", ""));

                            s = Encoding.UTF8.GetString(rr);
                            tresult = JsonConvert.DeserializeObject<T>(s);
                        }
                        else
                        {
                            // Version 1.0 replies without Base64 are an AjaxResponseModel
                            // envelope; only its Result is returned.
                            AjaxResponseModel<T> result1 = JsonConvert.DeserializeObject<AjaxResponseModel<T>>(resultString);
                            tresult = result1.Result;
                        }

                        break;
                    case "2.0":
                        // Version 2.0 replies are the plain JSON of T with no envelope or
                        // encoding.
                        tresult = JsonConvert.DeserializeObject<T>(resultString);
                        break;
                }
                return tresult;
            }catch (TimeoutException ex){
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
                throw ex;
            }catch (WebException ex){
                try {
                    // On an HTTP error the server's response body is read; if that read fails, the
                    // original exception is rethrown.
                    using (Stream stream = ex.Response.GetResponseStream()) {
                        using (StreamReader sr = new StreamReader(stream)) {
                            returnObj = sr.ReadToEnd();
                        }
                    }
                }catch {
                    throw ex;
                }

                // A non-empty error body is logged as a warning and becomes the message of a new
                // WebException; an empty body rethrows the original.
                if (!string.IsNullOrEmpty(returnObj)) {
                    ILog log = LogManager.GetLogger("Error");
                    log.Warn(returnObj, ex);
                    var webEx = new WebException(returnObj) ;
                    throw webEx;
                }
                else {
                    throw ex;
                }
                
            }catch (Exception ex){
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
                // The raw Command template is logged after the error so the failing endpoint can
                // be found.
                log.Error(info.Command);
                throw ex;
            }finally{
                // Runs on success and on failure, so every request gets a timing line with the
                // resolved URL.
                var end   = DateTime.Now;
                ILog log2 = LogManager.GetLogger("Info");                 
                log2.Info(string.Format("Action:Request,StartTime:{0},EndTime:{1},TimeLength:{2},Url:{3}",
                                                                    start.ToString("yyyy-MM-dd HH:mm:ss fff"),                                                                          
                                                                    end.ToString("yyyy-MM-dd HH:mm:ss fff"),
                                                                    (end - start).TotalSeconds,
                                                                    info.Args != null ? string.Format(info.Command, info.Args) : info.Command));
            }
        }



    }
}
