/*
 * Base for the BOS request classes. A subclass sets _Method and _ContentType in its constructor,
 * builds _request for each call and signs it through CreateSignature. CreateSignature derives a
 * signing key from the secret key and an auth prefix, then signs the method, canonical URI, query
 * string and header lines with it. The bucket name is fixed at construction, and the key pair
 * comes from the static BceClientConfiguration.
 */
using System;
using System.Text;
using System.Net;
using System.Web;
using System.Security.Cryptography;
using Calnorex.BaiDuBCE;

namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// 文件模型
    /// </summary>
    [Serializable]
    public class ObjectRequest
    {
        /// <summary>
        /// bucket名
        /// </summary>
        protected string _bucketName;
        /// <summary>
        /// Goes into the first line of the canonical request, so it must be set before
        /// CreateSignature runs and must match the method actually sent.
        /// </summary>
        protected string _Method;
        protected string _ContentType;
        protected int _ContentLength;
        protected string _URL;
        /// <summary>
        /// Holds the in-flight request of one call. Subclasses clear it in their finally blocks, so
        /// one instance should not run two calls at once.
        /// </summary>
        protected HttpWebRequest _request;
        public ObjectRequest() { }
        public ObjectRequest(string bucketName)
        {
            this._bucketName = bucketName;
        }

        /// <summary>
        /// 生成加密字符串
        /// </summary>
        /// <param name="key"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        protected string hash_hmac(string key, string message)
        {
            Encoding encoding = System.Text.Encoding.UTF8;

            HMACSHA256 hmacsha256 = new HMACSHA256(encoding.GetBytes(key));

            hmacsha256.Initialize();

            var hash = hmacsha256.ComputeHash(encoding.GetBytes(message));

            // BitConverter gives uppercase hex with dashes, e.g. 0A-1B; removing the dashes and
            // lowering the case yields a 64-character lowercase string.
            return BitConverter.ToString(hash).Replace("-", "").ToLower();



        }
        /// <summary>
        /// 创建加密字符串
        /// </summary>
        /// <param name="path"></param>
        /// <param name="queryString"></param>
        /// <param name="headers"></param>
        /// <param name="expiration_in_seconds"></param>
        /// <returns></returns>
        protected virtual string CreateSignature(string path, string queryString, string headers, int expiration_in_seconds = 1800)
        {
            // One timestamp feeds both the signing-key prefix and the returned string. Reading the
            // clock twice could make them differ, and the server would then reject the signature.
            DateTime timestamp = System.DateTime.UtcNow;
            string authStringPrefix = BceClientConfiguration.BCE_AUTH_VERSION + "/" + BceClientConfiguration.ACCESS_KEY_ID + "/" + DateUtils.formatAlternateIso8601Date(timestamp) + "/" + expiration_in_seconds;
            // The signing key is the hex text of this HMAC, not its raw bytes, and that text is
            // used as the key for the second HMAC.
            var signingKey = this.hash_hmac(BceClientConfiguration.SECRET_ACCESS_KEY, authStringPrefix).ToString();
            string canonicalURI = this.GetCanonicalURI(path);
            string canonicalQueryString = queryString;
            string canonicalHeaders = headers;

            // queryString and headers are used verbatim, so callers must pass them in canonical
            // form already.
            string canonicalRequest = string.Format("{0}\n{1}\n{2}\n{3}", _Method, canonicalURI, canonicalQueryString, canonicalHeaders);
            string signature = this.hash_hmac(signingKey, canonicalRequest);
            // Format: bce-auth-v1/{AK}/{timestamp}/{expiration}//{signature}; the field between
            // the two slashes is left empty.
            return BceClientConfiguration.BCE_AUTH_VERSION + "/" + BceClientConfiguration.ACCESS_KEY_ID + "/" + DateUtils.formatAlternateIso8601Date(timestamp) + "/" + expiration_in_seconds + "//" + signature;
        }

        public virtual string GetSignature(string path, string queryString, string headers, int expiration_in_seconds = 1800)
        {
            return this.CreateSignature(path, queryString, headers, expiration_in_seconds);
        }
        protected virtual string GetCanonicalURI(string path)
        {
            // path must start with the bucket name and be normalized already, e.g.
            // bucket/a%20b.wav gives /v1/bucket/a%20b.wav.
            return string.Format("/{0}/{1}", BceClientConfiguration.VERSION, path);
        }

    }
}
