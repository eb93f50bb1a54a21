/*
 * Builds and sends HttpWebRequest calls and converts request and response data. Every request
 * method first checks the machine's connection state through wininet and throws when offline. It
 * then sets the method, a default user agent, a timeout, optional cookies and an optional bearer
 * header, and returns the raw HttpWebResponse. The JSON POST serializes its payload with
 * Newtonsoft. The form POST builds its body with JsonEmploy.ModelToUrlParms, and
 * ConvertResponseToModel and JsonEmploy use DataContractJsonSerializer, so these two paths follow
 * different attribute rules for mapping members.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;

namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// Http请求与响应
    /// </summary>
    public class HttpRequestClass
    {

        //获取本机网络连接状态
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(int Description, int ReservedValue);

        /// <summary>
        /// 返回类型转换成T类型对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Response"></param>
        /// <returns></returns>
        public static T ConvertResponseToModel<T>(HttpWebResponse Response)
        {
            // Stays default(T) only if reading fails before the assignment; a successful read
            // always replaces it.
            T Models = default(T);
            //获取对象
            using (Stream stream = Response.GetResponseStream())
            {
                //获取响应内容
                string result = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                //转换将Json格式的数据转换为结果对象类
                //Json工具类，将json数据转换为类似
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(result)))
                {
                    // DataContractJsonSerializer maps members by data contract rules, not by the
                    // Newtonsoft attributes the ApiCore helpers rely on.
                    DataContractJsonSerializer dcj = new DataContractJsonSerializer(typeof(T));
                    Models = (T)dcj.ReadObject(ms);
                    ms.Close();
                }
            }
            return Models;
        }
        private static readonly string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        /// <summary>
        /// 请求数据
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="timeout">超时时间</param>
        /// <param name="userAgent">头部代理 </param>
        /// <param name="cookies">cookies对象</param>
        /// <returns>返回request对象</returns>
        public static HttpWebResponse GetHttpWebResponseMethodIsGet(string url, int? timeout = null, string userAgent = null, CookieCollection cookies = null, String token = null)
        {
            // The check runs before any argument validation, so an offline machine gets "not
            // intenet!" even for an empty URL.
            if (!IsConnectedToInternet())
            {
                throw new Exception("not intenet!");
            }

            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("url");
            }

            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "GET";
            // A non-empty userAgent argument replaces this default just below.
            request.UserAgent = DefaultUserAgent;


            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }

            // Without a timeout the request waits 10000 ms, rather than the framework default.
            if (timeout != null && timeout.HasValue)
            {
                request.Timeout = timeout.Value;

            }
            else
            {
                request.Timeout = 10000;
            }

            if (cookies != null)
            {
                // Each call gets a fresh container, so cookies set by the server are not kept
                // between requests.
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookies);
            }

            if (!String.IsNullOrEmpty(token))
            {
                // A token that already holds "bearer", in any letter case, is sent as is;
                // otherwise it is prefixed, so "abc" becomes "bearer abc".
                if (token.IndexOf("bearer", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    request.Headers.Add("Authorization", token);
                }
                else
                {
                    request.Headers.Add("Authorization", "bearer " + token);
                }
            }

            // HttpWebRequest.GetResponse throws WebException for error status codes, so callers
            // see HTTP failures as exceptions rather than as a response.
            return request.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// 请求数据
        /// </summary>
        /// <param name="Url">请求url地址</param>
        /// <param name="Models">POST融入的模型对象</param>
        /// <param name="TimeOut">超时时间</param>
        /// <param name="UserAgent">头部代理</param>
        /// <param name="RequestEncoding">请求对象的encoding</param>
        /// <param name="cookie">Cookies对象</param>
        /// <returns></returns>
        public static HttpWebResponse GetHttpWebResponseMethodIsPost<T>(string Url, T parms, int? timeOut = null, string userAgent = null, Encoding requestEncoding = null, CookieCollection cookie = null, String token = null)
        {
            if (!IsConnectedToInternet())
            {
                throw new Exception("not intenet!");
            }

            if (string.IsNullOrEmpty(Url))
            {
                throw new ArgumentNullException("Url");
            }

            if (requestEncoding == null)
            {
                // The body is encoded as UTF-8 by default, which matches the charset named in
                // ContentType; another encoding would contradict that header.
                requestEncoding = Encoding.UTF8;
            }

            HttpWebRequest request = WebRequest.Create(Url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
            request.UserAgent = DefaultUserAgent;

            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }

            if (timeOut.HasValue && timeOut != null)
            {
                request.Timeout = timeOut.Value;
            }
            else
            {
                request.Timeout = 10000;
            }

            if (cookie != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookie);
            }

            // Same header rule as the GET helper: "bearer" in any case is kept as sent, otherwise
            // it is prefixed.
            if (!String.IsNullOrEmpty(token))
            {
                if (token.IndexOf("bearer", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    request.Headers.Add("Authorization", token);
                }
                else
                {
                    request.Headers.Add("Authorization", "bearer " + token);
                }
            }

            // With null parms the request stream is never opened, so the POST goes out with no
            // body.
            if (parms != null)
            {
                // Newtonsoft serializes the whole object graph, so property names follow
                // Newtonsoft rules, including its attributes.
                var postModelJsonString = JsonConvert.SerializeObject(parms);

                byte[] buffer = requestEncoding.GetBytes(postModelJsonString);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(buffer, 0, buffer.Length);
                }
            }

            HttpWebResponse webRes = null;
            try
            {
                webRes = request.GetResponse() as HttpWebResponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return webRes;
        }

        /// <summary>
        /// 请求数据 , 模型转换成json字符串 application/x-www-form-urlencoded
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="Models"></param>
        /// <param name="TimeOut"></param>
        /// <param name="UserAgent"></param>
        /// <param name="RequestEncoding"></param>
        /// <param name="cookie"></param>
        /// <returns></returns>
        public static HttpWebResponse GetHttpWebResponseMethodIsPostOld<T>(string Url, T parms, int? timeOut, string userAgent, Encoding requestEncoding, CookieCollection cookie = null)
        {
            if (!IsConnectedToInternet())
            {
                throw new Exception("not intenet!");
            }

            if (string.IsNullOrEmpty(Url))
            {
                throw new ArgumentNullException("Url");
            }

            // Unlike the JSON POST, this variant has no default encoding and rejects a null one.
            if (requestEncoding == null)
            {
                throw new ArgumentNullException("requestEncoding");
            }


            HttpWebRequest request = WebRequest.Create(Url) as HttpWebRequest;
            request.Method = "POST";

            request.ContentType = "application/x-www-form-urlencoded";//application/xml,application/json
            request.UserAgent = DefaultUserAgent;

            if (!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }

            // Without a value the framework's own default timeout applies, not the 10000 ms used
            // by the other two methods.
            if (timeOut.HasValue)
            {
                request.Timeout = timeOut.Value;
            }

            if (cookie != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(cookie);
            }

            if (parms != null)
            {
                //关键步骤，将模型对象转换成字符串StringBuilder对象，然后为POST的参数使用             
                StringBuilder postModels = JsonEmploy<T>.ModelToUrlParms(parms);

                byte[] buffer = requestEncoding.GetBytes(postModels.ToString());
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(buffer, 0, buffer.Length);
                }
            }

            HttpWebResponse webRes = null;
            try
            {
                webRes = request.GetResponse() as HttpWebResponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return webRes;
        }

        /// <summary>
        /// 判断是否已联网
        /// </summary>
        /// <returns></returns>
        public static bool IsConnectedToInternet()
        {
            // Both arguments are passed as 0, so only the returned flag is used and no connection
            // details are read.
            return InternetGetConnectedState(0, 0);
        }
    }

    /// <summary>
    /// Json序列化约定类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class JsonEmploy<T>
    {
        /// <summary>
        /// json字符串转换为model类
        /// </summary>
        /// <param name="datajson">Json对象字符串</param>
        /// <returns></returns>
        public static T JsonToModel(string datajson)
        {
            //传入一个json字符串，将其转换为模型
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(datajson));

            // Used to build T from a JSON string with the data contract rules, the same serializer
            // as ConvertResponseToModel.
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
            T t = (T)json.ReadObject(ms);
            ms.Close();
            return t;
        }

        /// <summary>
        /// 将Model类转换为json字符串
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static byte[] ModelToJson(T model)
        {
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
            MemoryStream stream = new MemoryStream();
            json.WriteObject(stream, model);
            // The returned bytes come from ToArray. The stream is then rewound and read again only
            // to write the same JSON to Trace.
            byte[] dataBytes = stream.ToArray();
            ////以下代码仅为测试之需
            byte[] data = new byte[stream.Length];
            stream.Position = 0L;
            stream.Read(data, 0, (int)stream.Length);
            string jsonString = Encoding.UTF8.GetString(data);
            Trace.WriteLine("JSON string is:");
            Trace.WriteLine(jsonString);
            stream.Close();
            ////测试代码结束
            return dataBytes;
        }

        /// <summary>
        /// Model模型转换成POST参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static StringBuilder ModelToUrlParms(T model)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            if (model != null)
            {
                // Reads every public instance property. GetProperties does not guarantee
                // declaration order, so pair order in the output may vary.
                foreach (PropertyInfo p in model.GetType().GetProperties())
                {
                    string propertyName = p.Name;
                    string propertyValue = "";
                    // A null property still produces a pair with an empty value. For example, Id=3
                    // and Name=null give "Id=3&Name=".
                    if (p.GetValue(model, null) != null)
                    {
                        // Values use their ToString() text unchanged.
                        propertyValue = p.GetValue(model, null).ToString();
                    }
                    // The counter decides whether a pair gets a leading "&", so only the first
                    // pair has none.
                    if (i > 0)
                    {
                        sb.AppendFormat("&{0}={1}", propertyName, propertyValue);
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", propertyName, propertyValue);
                    }
                    i++;
                }
            }
            return sb;
        }

        /// <summary>
        ///  Dictionary<string, string> 转换成POST参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static StringBuilder ModelToUrlParmsDictionary(IDictionary<string, string> parameters)
        {
            StringBuilder sb = new StringBuilder();
            // A null or empty dictionary gives an empty builder. Pairs follow the dictionary's key
            // enumeration order.
            if (parameters != null && parameters.Count > 0)
            {
                int i = 0;
                foreach (var key in parameters.Keys)
                {
                    if (i > 0)
                    {
                        sb.AppendFormat("&{0}={1}", key, parameters[key]);
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", key, parameters[key]);
                    }
                    i++;
                }
            }

            return sb;
        }
    }
}
