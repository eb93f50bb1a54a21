/*
 * Downloads a byte range of a stored object with an authenticated GET, and produces signatures for
 * object paths. GetObjectBytes builds the URL with GetTagetUri and sets the request headers.
 * Unless the caller passes a signature, it signs the bucket name plus the normalized path,
 * together with content-type and host header lines, through the inherited CreateSignature. It then
 * reads the response body into an array. GetSignature signs the same path and header lines with an
 * expiry, so its result can be handed back to GetObjectBytes as authorizationStr.
 */
using Calnorex.BaiDuBCE;
using Calnorex.BaiDuBCE.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;


namespace Calnorex.BaiDuBCE.Model
{
	/// <summary>
	/// 获取Object对象类
	/// </summary>
	public class GetObjectRequest : ObjectRequest
    {
		/// <summary>
		/// Request of the download in progress; GetObjectBytes assigns it at the start and sets it
		/// to null after aborting it at the end.
		/// </summary>
		HttpWebRequest httpWebRequest;
        /// <summary>
        /// One MiB (1,048,576 bytes); GetObjectBytes stores it in the inherited _ContentLength
        /// whatever count is requested.
        /// </summary>
        private const int PARTSIZEINBYTE = 1024 * 1024 ;//文件读取量
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bucketName"></param>
        public GetObjectRequest(string bucketName) : base(bucketName)
        {
            // GetObjectBytes sends this content type, and both signing calls encode the same value
            // into the signed header lines, so the header sent and the header signed stay in step.
            _Method = "GET";
            _ContentType = "application/json; charset=utf-8";
        }

        /// <summary>
        /// Downloads count bytes from offset. The int arguments cap offsets at 2 GiB. A
        /// caller-given signature skips signing.
        /// </summary>
        public  byte [] GetObjectBytes(string serverPath, int offset, int count,String authorizationStr=null)
        {
            var targetUrl = GetTagetUri(serverPath);
            _ContentLength = PARTSIZEINBYTE;
            httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
            // 30,000 ms limit for obtaining the response.
            httpWebRequest.Timeout = 30000;
            DateTime utcNow = DateTime.UtcNow;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;
            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = utcNow;
            httpWebRequest.Referer = "http://www.referer.example/";
            // The HTTP Range end is inclusive.
            httpWebRequest.AddRange(offset, offset+count-1);
            // Example: offset 100 and count 50 request bytes 100-149. With no signature supplied,
            // one is computed here for the bucket-qualified path, with an empty query string.
            if (authorizationStr==null)
            {
                authorizationStr = CreateSignature(_bucketName +"/"+ HttpUtils.normalizePath(serverPath), "", $"{"content-type:" + HttpUtils.UriEncode(_ContentType, true)}\n{"host:" + BceClientConfiguration.HOST}");
            }
            // A supplied string is sent unchanged; GetSignature signs the same path and header
            // lines used here.
            httpWebRequest.Headers.Add("Authorization", authorizationStr);
            // An error status or a timeout raises a WebException from GetResponse, and this method
            // does not catch it, so it reaches the caller.
            var webResponse = httpWebRequest.GetResponse();
            byte[] bytes=null;
            using (Stream stream =webResponse.GetResponseStream())
            {
                // The array is trimmed to the bytes actually read if the stream ends early.
                bytes = new byte[count];
                int totalRead = 0;
                // Stream.Read may return fewer bytes than asked, so the loop keeps filling from
                // totalRead until count bytes have arrived or Read returns 0. Example: count 1000
                // arriving as 600 and then 400 takes two passes.
                while (totalRead < count)
                {
                    int read = stream.Read(bytes, totalRead, count - totalRead);
                    if (read <= 0)
                    {
                        break;
                    }
                    totalRead += read;
                }
                if (totalRead < count)
                {
                    Array.Resize(ref bytes, totalRead);
                }
            }
            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();
            webResponse = null;
            return bytes;
        }

        /// <summary>
        /// 获取签名
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="_expirationInSeconds">有效期</param>
        /// <returns></returns>
        public string GetSignature(string serverPath,int _expirationInSeconds=1800)
        {
            // Signs the same path and header lines as GetObjectBytes but with the given expiry,
            // 1800 seconds by default.
            return CreateSignature(_bucketName +"/"+ HttpUtils.normalizePath(serverPath), "", $"{"content-type:" + HttpUtils.UriEncode(_ContentType, true)}\n{"host:" + BceClientConfiguration.HOST}", _expirationInSeconds);
        }
        /// <summary>
        /// 获取最终请求Url
        /// </summary>
        /// <param name="serverPath"></param>
        /// <returns></returns>
        private string GetTagetUri(string serverPath)
        {
            // ENDPOINT, VERSION, bucket name and normalized path are joined by slashes. The path
            // signed in GetObjectBytes uses the same bucket and normalized path, without ENDPOINT
            // and VERSION.
            return $"{BceClientConfiguration.ENDPOINT}/{BceClientConfiguration.VERSION}/{_bucketName}/{HttpUtils.normalizePath(serverPath)}";
        }
	}
}
