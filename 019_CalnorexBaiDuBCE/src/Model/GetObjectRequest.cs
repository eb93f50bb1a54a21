/*
 * Downloads a byte range of a stored object and produces authorization strings for reading it.
 * GetObjectBytes builds the object URL from the configured endpoint, version, bucket and
 * normalized path. It signs the request unless the caller passes a ready authorization string,
 * sends a ranged GET and copies the body into an array. GetSignature signs the same path, query
 * string and headers with a chosen lifetime, so its result can be passed back to GetObjectBytes as
 * authorizationStr.
 */
using System;
using System.IO;
using System.Net;

namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    ///     获取对象类，用于辅助文件下载
    /// </summary>
    public class GetObjectRequest : ObjectRequest
    {
        private HttpWebRequest httpWebRequest;
        /// <summary>
        /// 1024 * 1024 = 1,048,576 bytes; in GetObjectBytes it is only assigned to _ContentLength,
        /// and the number of bytes read comes from count.
        /// </summary>
        private const int PARTSIZEINBYTE = 1024 * 1024;// 断点续传每次上传的字节（1M)
        /// <summary>
        ///     构造函数,可以同时初始化公共属性
        /// </summary>
        /// <param name="bucketName">bucket名称</param>
        public GetObjectRequest(string bucketName)
            : base(bucketName)
        {
             _Method = "GET";//获取对象默认请求方法GET
            // GetObjectBytes and GetSignature both sign this content type, so a signature from one
            // fits a request from the other only while the value stays unchanged.
            _ContentType =  "application/json; charset=utf-8";//ContentType支持的类型application/json; charset=utf-8
        }

        /// <summary>
        ///     从云服务获取指定对象的字节
        /// </summary>
        ///<param name="serverPath">云服务中文件的名称</param>
        /// <param name="offset">(0或-1)以0开始的偏移量，如果为0表示从头文件开始取值</param>
        ///<param name="count">从流获取的字节数</param>        
        /// <returns>从流读取的字节数</returns>
        public byte[] GetObjectBytes(string serverPath,int offset,int count,string authorizationStr=null)
        {
            string targetUri = GetTagetUri(serverPath);
            // The request object is stored in a field that each call replaces, so one instance
            // holds only its latest download request.
            _ContentLength = PARTSIZEINBYTE;
            httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUri);
            // The timeout is in milliseconds and also bounds GetResponse; when it expires a
            // WebException is thrown, and this method does not catch it.
            httpWebRequest.Timeout = 30000;//设置30秒超时

            DateTime time = DateTime.UtcNow;

            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;
            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date =  time;
            httpWebRequest.Referer = "http://www.app.example/";
            // Requests bytes from offset through offset+count; for offset 0 and count 1024 the
            // header reads bytes=0-1024.
            httpWebRequest.AddRange(offset, offset+count);

            // A caller-supplied string, such as one from GetSignature, is sent unchanged.
            // Otherwise the path bucket/normalizedPath, an empty query string and the content-type
            // and host headers are signed.
            if (authorizationStr==null)
            {
                authorizationStr = CreateSignature(
                _bucketName + "/" + HttpUtils.normalizePath(serverPath),
                "",
                string.Format("content-type:{0}\nhost:{1}", HttpUtils.UriEncode(_ContentType, true), BceClientConfiguration.HOST));
            }
            httpWebRequest.Headers.Add("Authorization",authorizationStr);

            //返回提交结果
            WebResponse webResponse = httpWebRequest.GetResponse(); 
            
            byte[] bytes = null; 
            using (Stream stream = webResponse.GetResponseStream())
            {                                
                // The array is trimmed to the bytes actually read if the stream ends early.
                bytes = new byte[count];
                int readTotal = 0;
                int readCount;
                // Read may return fewer bytes than asked, so the loop continues until count bytes
                // are in the array or Read returns 0 at the end of the stream.
                while (readTotal < count && (readCount = stream.Read(bytes, readTotal, count - readTotal)) > 0)
                    readTotal += readCount;
                // For example, with count 1024 and only 600 bytes arriving, readTotal is 600 and
                // the array is resized to 600 bytes.
                if (readTotal < count)
                    Array.Resize(ref bytes, readTotal);
            }            
            // Aborting after the body has been read releases the connection before the response is
            // closed.
            httpWebRequest.Abort();
            httpWebRequest = null;

            webResponse.Close();
            webResponse = null;
            return bytes; 
        }

        /// <summary>
        /// 获取签名（用于自动化方式的浏览器签名）
        /// </summary>
        /// <param name="serverPath">上传至云服务后的文件路径（包含文件名）</param>
        /// <param name="_expirationInSeconds">文件后效时间（默认1800秒）,单位秒</param>
        /// <returns>签名</returns>
        public string GetSignature(string serverPath,int _expirationInSeconds=1800)
        {
            // Uses the same path, empty query string and header lines as the default signing in
            // GetObjectBytes, adding the lifetime in seconds (1800 if omitted).
            string authorizationStr = CreateSignature(
                _bucketName + "/" + HttpUtils.normalizePath(serverPath),
                "",
                string.Format("content-type:{0}\nhost:{1}", HttpUtils.UriEncode(_ContentType, true), BceClientConfiguration.HOST),_expirationInSeconds
                       );

            return authorizationStr;
        }

        /// <summary>
        /// 获取访问Object的默认URL
        /// </summary>
        /// <param name="serverPath">文件路径名称</param>
        /// <returns>Object的默认URL</returns>
        private string GetTagetUri(string serverPath)
        {
            //组合目标地址
            string targetUri = string.Format("{0}/{1}/{2}/{3}", 
                                                                                BceClientConfiguration.ENDPOINT
                                                                                , BceClientConfiguration.VERSION
                                                                                ,_bucketName
                                                                                , HttpUtils.normalizePath(serverPath));

            // For a bucket b and path x/y.mp4 this is {ENDPOINT}/{VERSION}/b/ followed by the
            // normalized path.
            return targetUri;
        }
    }
}
