/*
 * Sends single-request object operations to a storage endpoint over HttpWebRequest: uploading
 * bytes or a local file, reading ETag and size, deleting, and building URLs. Every URI has the
 * form endpoint/version/bucket/normalized-path. Each signed call passes CreateSignature the
 * bucket-prefixed path, a query string and newline-joined header lines. All methods share the
 * httpWebRequest field and the _Method/_ContentType state, and each call overwrites them before
 * signing. Two calls running on one instance at the same time would therefore overwrite each
 * other's request and method.
 */
using Calnorex.BaiDuBCE.Utility;
using Newtonsoft.Json;
using System;
using System.Net;
using System.IO;

namespace Calnorex.BaiDuBCE.Model
{
    public class PutObjectRequest : ObjectRequest
    {
        /// <summary>
        /// Holds the request in flight; each operation creates it and sets it back to null once the
        /// response has been read.
        /// </summary>
        private HttpWebRequest httpWebRequest;
        public PutObjectRequest()
        {
        }
        public PutObjectRequest(string bucketName)
            : base(bucketName)
        {

            // PUT and octet-stream are set here and again by each upload, as GetObjectMeta,
            // DeleteObject and GetObjectUrl overwrite both.
            _Method = "PUT";

            _ContentType = "application/octet-stream";
        }
        /// <summary>
        /// 上传文件流
        /// </summary>
        /// <param name="uploadFileBytes">文件流</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="serverPath">云平台储存路径</param>
        private string UpLoad(byte[] uploadFileBytes, string fileName, string serverPath)
        {
            // The signed header lines are content-length, content-type, host and
            // x-bce-content-sha256, in that order, and they must match the headers actually sent.
            string uri =GetTagetUri(serverPath);
            // The length comes from the array, so a 1024-byte array is signed as
            // "content-length:1024".
            _ContentLength = uploadFileBytes.Length;
            _Method = "PUT";
            _ContentType = "application/octet-stream";

            httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            // Timeout is in milliseconds, so 30000 allows 30 seconds.
            httpWebRequest.Timeout = 30000;
            DateTime dateTimeNow = DateTime.UtcNow;
            httpWebRequest.Method = _Method;

            httpWebRequest.ContentType = _ContentType;
            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = dateTimeNow;
            // The hash covers the whole array, so the entire file is held in memory; the same
            // value is sent in the x-bce-content-sha256 header.
            var contentSha256 = HashUtils.GetSha256HashFromBytes(uploadFileBytes);

            // Content-type is encoded here with UriEncode(..., true), while GetObjectMeta and
            // DeleteObject use HttpUtils.normalize for the same header line.
            var _signature = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), "",
                string.Format("{0}\n{1}\n{2}\n{3}", "content-length:" + uploadFileBytes.Length.ToString(), "content-type:" + HttpUtils.UriEncode(_ContentType,true), "host:" + BceClientConfiguration.HOST, "x-bce-content-sha256:" + contentSha256));
            httpWebRequest.Headers.Add("Authorization", _signature);
            httpWebRequest.Headers.Add("x-bce-content-sha256", contentSha256);

            httpWebRequest.GetRequestStream().Write(uploadFileBytes, 0, uploadFileBytes.Length); //写入文件内容                  
            WebResponse webResponse = httpWebRequest.GetResponse();
            // The ETag arrives quoted, so "\"abc\"" becomes abc; a response without an ETag header
            // makes Replace throw NullReferenceException.
            var strResult = webResponse.Headers["ETag"].Replace("\"", "");
            // The request is aborted only after the ETag has been read.
            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();
            webResponse = null;
            return strResult;
        }
        /// <summary>
        /// 上传附件
        /// </summary>
        public string PutObject(byte[] uploadFileBytes, string fileName, string serverPath)
        {

            return this.UpLoad(uploadFileBytes, fileName, serverPath);
        }
        /// <summary>
        /// 上传附件
        /// </summary>
        /// <param name="sourcePath">本地附件路径</param>
        /// <param name="serverPath">云平台储存路径</param>
        public string PutObject(string sourcePath, string serverPath)
        {            
            // fileName receives only the extension, so "C:\a\b.mp4" gives ".mp4".
            var fileName = Path.GetExtension(sourcePath);
            using (FileStream fs = new FileStream(sourcePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                // The buffer is sized to the full file, and a single Read call fills it.
                byte[] content = new byte[fs.Length];
                fs.Read(content, 0, content.Length);              

                return this.PutObject(content, fileName, serverPath);
            }    
        }
        /// <summary>
        /// 获取资源详细信息
        /// </summary>
        /// <param name="serverPath">云平台储存路径</param>
        public ObjectMetaModel GetObjectMeta(string serverPath)
        {
            // A "{0}" format returns the URI unchanged.
            var uri = string.Format("{0}", GetTagetUri(serverPath));

            httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            _Method = "GET";
            _ContentType = "application/json; charset=utf-8";
            DateTime dateTimeNow = DateTime.UtcNow;
            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = dateTimeNow;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;

            // Only content-type and host are signed, because this GET sends no body.
            var _signature = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), "",
               string.Format("{0}\n{1}", "content-type:" + HttpUtils.normalize(_ContentType), "host:" + BceClientConfiguration.HOST));
            httpWebRequest.Headers.Add("Authorization", _signature);        
            WebResponse webResponse = httpWebRequest.GetResponse();

            ObjectMetaModel objectMetaModel = new ObjectMetaModel();          
            // Both quotes and hyphens are stripped, so "\"ab-12\"" becomes ab12.
            objectMetaModel.ETag = webResponse.Headers["ETag"].Replace("\"", "").Replace("-","");
            // Size is kept as the raw header string and is not parsed.
            objectMetaModel.Size = webResponse.Headers["Content-Length"];
            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();
            webResponse = null;

            return objectMetaModel;
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="serverPath">云平台储存路径</param>
        public void DeleteObject(string serverPath)
        {
            var uri = string.Format("{0}", GetTagetUri(serverPath));
            httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);

            // The method is signed with the same two header lines as GetObjectMeta; an error
            // status surfaces as a WebException from GetResponse, since nothing is returned.
            _Method = "DELETE";

            _ContentType = "application/json; charset=utf-8";

            DateTime dateTimeNow = DateTime.UtcNow;
            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = dateTimeNow;
            httpWebRequest.Method = _Method;

            httpWebRequest.ContentType = _ContentType;

            var _signature = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), "",
               string.Format("{0}\n{1}", "content-type:" + HttpUtils.normalize(_ContentType), "host:" + BceClientConfiguration.HOST));
            httpWebRequest.Headers.Add("Authorization", _signature);
            WebResponse webResponse = httpWebRequest.GetResponse();

            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();
            webResponse = null;
        }
        /// <summary>
        /// 生成webURL
        /// </summary>
        /// <param name="serverPath">云平台储存路径</param>
        /// <param name="expirationInSeconds">失效时间</param>
        public string GetObjectUrl1(string serverPath, int expirationInSeconds)
        {
            _Method = "GET";

            // The query string responseContentDisposition=attachment is both signed and appended
            // to the URL, so the two must stay identical; no request is sent.
            var _signature = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), "responseContentDisposition=attachment",
              "host:" + BceClientConfiguration.HOST, expirationInSeconds);
            // For path a/b.mp4 the result is
            // endpoint/version/bucket/a/b.mp4?responseContentDisposition=attachment&authorization=
            // followed by the normalized signature.
            var url = string.Format("{0}?responseContentDisposition=attachment&authorization={1}",
                GetTagetUri(serverPath), HttpUtils.normalize(_signature));

            return url;
        }
        public string GetObjectUrl(string serverPath, int expirationInSeconds)
        {
            _Method = "GET";

            // An empty query string is signed here, and only the host line is signed as a header.
            var _signature = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), "",
              "host:" + BceClientConfiguration.HOST, expirationInSeconds);
            // The signature is normalized because it travels inside the query string.
            var url = string.Format("{0}?authorization={1}",
                GetTagetUri(serverPath), HttpUtils.normalize(_signature));

            return url;
        }
        public string GetObjectUrl(string serverPath)
        {
            // This gives a bare URI with no authorization parameter.
            var url = GetTagetUri(serverPath);

            return url;
        }

        private string GetTagetUri(string serverPath)
        {
            // The path is normalized before formatting, and the same normalized form is what gets
            // signed.
            var uri = string.Format("{0}/{1}/{2}/{3}", BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, _bucketName, HttpUtils.normalizePath(serverPath));

            return uri;
        }

        private string GetTagetUri1(string serverPath)
        {
            // Produces the same format as GetTagetUri.
            var uri = string.Format("{0}/{1}/{2}/{3}", BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, _bucketName, HttpUtils.normalizePath(serverPath));

            return uri;
        }
    }
}
