/*
 * Uploads, reads metadata for and deletes single objects over HTTP, and builds plain or presigned
 * object URLs. Every request URI comes from GetTagetUri, combining the configured endpoint and
 * version, the bucket held by the base class and the normalized server path. Each network call
 * sets _Method and _ContentType on the instance, creates the HttpWebRequest in the shared field,
 * signs a canonical header string through the base CreateSignature and sends it as the
 * Authorization header. It then reads the response headers, aborts the request and clears the
 * field. Calls on one instance share these fields, and each call overwrites them.
 */
using System;
using System.Net;
using System.IO;

namespace Calnorex.BaiDuBCE.Model
{
    public class PutObjectRequest : ObjectRequest
    {
        /// <summary>
        /// Holds the request of the call in progress; each successful call sets it back to null.
        /// </summary>
        private HttpWebRequest httpWebRequest;

        public PutObjectRequest() : base()
        {

        }
        /// <summary>
        /// This constructor sets PUT and octet-stream; the parameterless one leaves method and
        /// content type to the base until an upload sets them.
        /// </summary>
        public PutObjectRequest(string bucketName) : base(bucketName)

        {
            this._Method = "PUT";
            this._ContentType = "application/octet-stream";
        }


        /// <summary>
        /// The whole payload is in memory, hashed with SHA-256 and written in one request; a 30000
        /// ms timeout applies. The result is the response ETag without its quote characters, so a
        /// header value "\"abc\"" is returned as abc.
        /// </summary>
        private string UpLoad(byte[] uploadFileBytes, string fileName, string serverPath)
        {
          
            string uri = GetTagetUri(serverPath);
            this._Method = "PUT";
            this._ContentType = "application/octet-stream";

            this._ContentLength = uploadFileBytes.Length;
            httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Timeout = 30000;

            DateTime currenttime = DateTime.UtcNow;

            httpWebRequest.Method = this._Method;
            httpWebRequest.ContentType = this._ContentType;
            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = currenttime;

            // The same hash is signed and also sent as the x-bce-content-sha256 header, so both
            // must come from these bytes.
            string payload_hash = HashUtils.GetSha256HashFromBytes(uploadFileBytes);

            // The signed resource is bucket + "/" + normalized path, the same tail that
            // GetTagetUri puts in the URI. The signed headers are lowercase names in alphabetical
            // order, one name:value pair per line, with no trailing newline. Their values must
            // match the headers sent on the request.
            string bce_auth = CreateSignature(this._bucketName + "/" + HttpUtils.normalizePath(serverPath)
                , ""
                ,
                "content-length" + ":" + uploadFileBytes.Length + "\n" +
                "content-type" + ":" + HttpUtils.UriEncode(this._ContentType, true) + "\n" +
                "host" + ":" + BceClientConfiguration.HOST + "\n" +
                "x-bce-content-sha256" + ":" + payload_hash
                , BceClientConfiguration.DEFAULT_EXPIRATION_IN_SECONDS);


            httpWebRequest.Headers.Add("Authorization", bce_auth);
            httpWebRequest.Headers.Add("x-bce-content-sha256", payload_hash);

            Stream write_stream = httpWebRequest.GetRequestStream();
            write_stream.Write(uploadFileBytes, 0, uploadFileBytes.Length);

            WebResponse httpWebResponse = httpWebRequest.GetResponse();
            // Throws if the response carries no ETag header.
            string ETag = httpWebResponse.Headers["ETag"].Replace("\"", "");
            httpWebRequest.Abort();
            httpWebRequest = null;
            httpWebResponse.Close();
            return ETag;
        }


        public string PutObject(byte[] uploadFileBytes, string fileName, string serverPath)
        {
            return UpLoad(uploadFileBytes, fileName, serverPath);
        }

        /// <summary>
        /// Reads the entire file into one array sized from the stream length, then passes the file
        /// extension as the file name argument.
        /// </summary>
        public string PutObject(string sourcePath, string serverPath)
        {
            string extend = Path.GetExtension(sourcePath);
            using (FileStream fileOnDisk = new FileStream(sourcePath, FileMode.Open, FileAccess.Read))
            {
                byte[] uploadFileBytes = new byte[fileOnDisk.Length];
                fileOnDisk.Read(uploadFileBytes, 0, uploadFileBytes.Length);
                return PutObject(uploadFileBytes, extend, serverPath);
            }
        }


        /// <summary>
        /// Returns the ETag with quotes and hyphens removed, so "\"ab-cd\"" becomes abcd, and Size
        /// as the raw Content-Length header string.
        /// </summary>
        public ObjectMetaModel GetObjectMeta(string serverPath)
        {
            string uri = string.Format("{0}", GetTagetUri(serverPath));
            httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            // Method and content type are overwritten on the instance; a later PutObject sets its
            // own.
            this._Method = "GET";
            this._ContentType = "application/json; charset=utf-8";

            DateTime currenttime = DateTime.UtcNow;

            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = currenttime;
            httpWebRequest.Method = this._Method;
            httpWebRequest.ContentType = this._ContentType;

            // Only content-type and host are signed here, and the content type goes through
            // HttpUtils.normalize, not UriEncode as in the upload.
            string bce_auth = CreateSignature(this._bucketName + "/" + HttpUtils.normalizePath(serverPath)
             , ""
                , "content-type" + ":" + HttpUtils.normalize(_ContentType) + "\n" +
                    "host" + ":" + BceClientConfiguration.HOST
                , BceClientConfiguration.DEFAULT_EXPIRATION_IN_SECONDS);

            httpWebRequest.Headers.Add("Authorization", bce_auth);

            WebResponse httpWebResponse = httpWebRequest.GetResponse();
            ObjectMetaModel t_ObjectMetaModel = new ObjectMetaModel();
            t_ObjectMetaModel.ETag = httpWebResponse.Headers["ETag"].Replace("\"", "").Replace("-", "");
            t_ObjectMetaModel.Size = httpWebResponse.Headers["Content-Length"];
            httpWebRequest.Abort();
            httpWebRequest = null;
            httpWebResponse.Close();
            httpWebResponse = null;
            return t_ObjectMetaModel;
        }

        /// <summary>
        /// Gives no result; the response is closed without being read. A failing status comes out
        /// of GetResponse as an exception.
        /// </summary>
        public void DeleteObject(string serverPath)
        {
            string uri = string.Format("{0}", GetTagetUri(serverPath));
            httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            // Leaves the instance in DELETE mode for later calls that do not set their own method.
            this._Method = "DELETE";
            this._ContentType = "application/json; charset=utf-8";

            DateTime currenttime = DateTime.UtcNow;

            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = currenttime;
            httpWebRequest.Method = this._Method;
            httpWebRequest.ContentType = this._ContentType;

            string bce_auth = CreateSignature(this._bucketName + "/" + HttpUtils.normalizePath(serverPath)
             , ""
                , "content-type" + ":" + HttpUtils.normalize(_ContentType) + "\n" +
                    "host" + ":" + BceClientConfiguration.HOST
                , BceClientConfiguration.DEFAULT_EXPIRATION_IN_SECONDS);

            httpWebRequest.Headers.Add("Authorization", bce_auth);

            WebResponse httpWebResponse = httpWebRequest.GetResponse();

            httpWebRequest.Abort();
            httpWebRequest = null;
            httpWebResponse.Close();
        }

        /// <summary>
        /// The signed query string must equal the one placed in the returned URL, or the signature
        /// will not match. The signature is normalized before it is appended as the authorization
        /// parameter.
        /// </summary>
        public string GetObjectUrl1(string serverPath, int expirationInSeconds)
        {
            this._Method = "GET";
            string bce_auth = CreateSignature(this._bucketName + "/" + HttpUtils.normalizePath(serverPath)
             , "responseContentDisposition=attachment"
                , "host" + ":" + BceClientConfiguration.HOST
                , expirationInSeconds);

            return string.Format("{0}?responseContentDisposition=attachment&authorization={1}", GetTagetUri(serverPath), HttpUtils.normalize(bce_auth));
        }

        /// <summary>
        /// Presigned URL without extra query parameters; expirationInSeconds bounds how long the
        /// signature stays valid.
        /// </summary>
        public string GetObjectUrl(string serverPath, int expirationInSeconds)
        {
            this._Method = "GET";
            string bce_auth = CreateSignature(this._bucketName + "/" + HttpUtils.normalizePath(serverPath)
             , ""
                , "host" + ":" + BceClientConfiguration.HOST
                , expirationInSeconds);

            return string.Format("{0}?authorization={1}", GetTagetUri(serverPath), HttpUtils.normalize(bce_auth));
        }

        /// <summary>
        /// Returns the bare object URI with no authorization parameter.
        /// </summary>
        public string GetObjectUrl(string serverPath)
        {
            return GetTagetUri(serverPath);
        }
        private string GetTagetUri(string serverPath)
        {
            return string.Format("{0}/{1}/{2}/{3}", BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, this._bucketName, HttpUtils.normalizePath(serverPath));
        }
        private string GetTagetUri1(string serverPath)
        {
            return string.Format("{0}/{1}/{2}/{3}", BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, this._bucketName, HttpUtils.normalizePath(serverPath));
        }

    }
}
