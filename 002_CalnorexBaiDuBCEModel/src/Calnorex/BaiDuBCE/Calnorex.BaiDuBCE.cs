/*
 * Client-side helpers for the BOS object store and the media transcoding service. Each BosClient
 * operation builds a fresh request object for its bucket and delegates one call to it. Most
 * operations also turn an HTTP error that carries a server response into a BaiDuBosException.
 * BceClientConfiguration supplies the static endpoint, host, API version, auth version and the key
 * pair read from appSettings, which every request shares. HttpUtils produces the percent-encoded
 * paths, query strings and header values that feed the signature. HashUtils and DateUtils supply
 * digests and UTC timestamp text, and MediaJobModel is a plain record for tracking a transcoding
 * job.
 */
using Calnorex.BaiDuBCE.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using System.Security.Cryptography;
namespace Calnorex.BaiDuBCE
{
    /// <summary>
    /// BOS 请求异常
    /// </summary>
    public class BaiDuBosException : Exception
    {
        public BaiDuBosException()
        {
        }

        public BaiDuBosException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// BosClient throws this with the response body text as the message and the original
        /// WebException as the inner exception, so status and headers stay reachable through
        /// InnerException.
        /// </summary>
        public BaiDuBosException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// baidu云 配置类
    /// </summary>
    public class BceClientConfiguration
    {
        /// <summary>
        /// BOS AccessKey
        /// </summary>
        public static readonly string ACCESS_KEY_ID = ConfigurationManager.AppSettings["BaiduBosAK"];

        /// <summary>
        /// BOS SecretKey
        /// </summary>
        public static readonly string SECRET_ACCESS_KEY = ConfigurationManager.AppSettings["BaiduBosSK"];

        /// <summary>
        /// Requests go to ENDPOINT, and HOST must match its host name, because both the Host header
        /// and the signed host: line use it. Changing one without the other breaks every signature.
        /// </summary>
        public static readonly string ENDPOINT = "http://bj.bcebos.com";
        public static readonly string HOST = "bj.bcebos.com";


        public static readonly string ENDPOINT1 = "http://media-bucket.example";
        public static readonly string HOST1 = "media-bucket.example";

        /// <summary>
        /// VERSION is the first path segment both in request URLs and in the canonical URI that
        /// ObjectRequest signs, e.g. /v1/{bucket}/{key}.
        /// </summary>
        public static readonly string VERSION = "v1";

        public static readonly string BCE_AUTH_VERSION = "bce-auth-v1";

        public static readonly string DEFAULT_ENCODING = "UTF-8";

        /// <summary>
        /// 1800 seconds, i.e. 30 minutes; it is written into the auth string prefix as the validity
        /// window of each signature.
        /// </summary>
        public static readonly int DEFAULT_EXPIRATION_IN_SECONDS = 1800;

        /// <summary>
        /// The media endpoint, host and version are kept separate from the storage ENDPOINT, HOST
        /// and VERSION above.
        /// </summary>
        public static readonly string MEDIA_ENDPOINT = "http://media.bj.baidubce.com";
        public static readonly string MEDIA_HOST = "media.bj.baidubce.com";
        public static readonly string MEDIA_VERSION = "v3";
        /// <summary>
        /// 转码默认的预设
        /// </summary>
        public static readonly string MEDIA_DEFAULTPRESET = "bce.video_mp4_854x480_800kbps";
        /// <summary>
        /// 流水线名称
        /// </summary>
        public static readonly string MEDIA_PIPELINENAME1 = "weixue";
        /// <summary>
        /// Each read returns a new lowercase GUID string, so read it once and keep the value if the
        /// same id is needed twice.
        /// </summary>
        public static string MEDIA_REQUEST_ID
        {
            get { return Guid.NewGuid().ToString().ToLower(); }
        }
    }
}
namespace Calnorex.BaiDuBCE
{
    /// <summary>
    /// Each operation creates a new request object, because request objects keep the per-call
    /// HttpWebRequest in a field; this lets one BosClient be reused across calls. The bucket name
    /// comes from the constructor, and the parameterless constructor leaves it null.
    /// </summary>
    public class BosClient
    {
        private string _bucketName;
        public BosClient()
        {
        }
        public BosClient(string bucketName)
        {
            this._bucketName = bucketName;
        }
        /// <summary>
        /// 上传文件 (未用MultipartUpload方式分开上传)
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="serverPath"></param>
        public string PutObject(string sourcePath, string serverPath)
        {
            try
            {
                string fileName = Path.GetFileName(sourcePath);/*上传到BOS的文件名*/
                PutObjectRequest putObjectRequest = new PutObjectRequest(_bucketName);
                /*serverPath:为BOS上的路径，如:Recordings/Tom20151126133200.wav*/
                return putObjectRequest.PutObject(sourcePath, serverPath);
            }
            catch (WebException ex)
            {
                // A WebException without a response, such as a timeout or a connection failure, is
                // rethrown as it is. Only one that carries a server response becomes a
                // BaiDuBosException, whose message is that response body read as UTF-8.
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 上传文件 (未用MultipartUpload方式分开上传)
        /// </summary>
        /// <param name="uploadFileBytes"> 上传文件的字节数组</param>
        /// <param name="fileName"> 文件名</param>
        /// <param name="serverPath">目录名</param>
        public string PutObject(byte[] uploadFileBytes, string fileName, string serverPath)
        {
            try
            {
                PutObjectRequest putObjectRequest = new PutObjectRequest(_bucketName);
                /*serverPath:为BOS上的路径，如:Recordings/Tom20151126133200.wav*/
                return putObjectRequest.PutObject(uploadFileBytes, fileName, serverPath);
            }

            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 将文件片段上传到BOS
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="serverPath"></param>
        public string PutPartObject(string sourcePath, string serverPath)
        {
            try
            {
                string fileName = Path.GetFileName(sourcePath);
                // Opening the file here makes a missing or locked file fail with an IO exception
                // before any request is built. That exception is not a WebException, so it leaves
                // through the general catch with its type unchanged.
                using (FileStream fileStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read))
                {
                    PutMultipartObjectRequest putObjectRequest = new PutMultipartObjectRequest(_bucketName);
                    return putObjectRequest.PutPartObject(sourcePath, serverPath);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 转换媒体
        /// </summary>
        /// <param name="sourceKey">原路径</param>
        /// <param name="targetKey">目标路径</param>
        /// <param name="media_pipelineName">第2步,媒体处理创建的流水线名，值为pipelineName</param>
        /// <returns></returns>
        public string PutConvertMediaJob(string sourceKey, string targetKey, string media_pipelineName = null)
        {
            try
            {
                MediaObjectRequest mediaObjectRequest = new MediaObjectRequest();
                return mediaObjectRequest.PutConvertMediaJob(sourceKey, targetKey, media_pipelineName);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 转换结果
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns></returns>
        public MediaSearchJobResultModel SearchConvertMediaJob(string jobId)
        {
            try
            {
                MediaObjectRequest mediaObjectRequest = new MediaObjectRequest();
                return mediaObjectRequest.SearchConvertMediaJob(jobId);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获得文件信息
        /// </summary>
        /// <param name="serverPath"></param>
        /// <returns></returns>
        public ObjectMetaModel GetObjectMeta(string serverPath)
        {
            try
            {
                PutObjectRequest putObjectRequest = new PutObjectRequest(_bucketName);
                return putObjectRequest.GetObjectMeta(serverPath);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="serverPath"></param>
        public void DeleteObject(string serverPath)
        {
            try
            {
                PutObjectRequest putObjectRequest = new PutObjectRequest(_bucketName);
                putObjectRequest.DeleteObject(serverPath);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获得文件链接
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="expirationInSeconds"></param>
        /// <returns></returns>
        public string GetObjectUrl(string serverPath, int expirationInSeconds)
        {
            try
            {
                PutObjectRequest putObjectRequest = new PutObjectRequest(_bucketName);
                return putObjectRequest.GetObjectUrl(serverPath, expirationInSeconds);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获得文件链接
        /// </summary>
        /// <param name="serverPath"></param>
        /// <returns></returns>
        public string GetObjectUrl(string serverPath)
        {
            try
            {
                PutObjectRequest putObjectRequest = new PutObjectRequest(_bucketName);
                return putObjectRequest.GetObjectUrl(serverPath);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 获得文件片段
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="authorizationStr"></param>
        /// <returns></returns>
        public byte[] GetObjectBytes(string serverPath, int offset, int count, string authorizationStr = null)
        {
            try
            {
                GetObjectRequest getObjectRequest = new GetObjectRequest(_bucketName);
                return getObjectRequest.GetObjectBytes(serverPath, offset, count, authorizationStr);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 取消文件片段
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="uploadId"></param>
        /// <returns></returns>
        public bool AbortMultipartUpload(string serverPath, string uploadId)
        {
            try
            {
                AbortMultipartUploadRequest putMultipartObjectRequest = new AbortMultipartUploadRequest(_bucketName);
                // The request object catches response errors itself and returns false for a
                // rejected DELETE. Only failures raised before sending, such as building the URI
                // or the signature, reach these catch blocks.
                return putMultipartObjectRequest.AbortMultipartUpload(serverPath, uploadId);
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// 解析文件片段列表
        /// </summary>
        /// <returns></returns>
        public ListMultipartUploadsModel ListMultipartUploads()
        {
            try
            {
                ListMultipartUploadsRequest listMultipartUploadsRequest = new ListMultipartUploadsRequest(_bucketName);
                // The request carries no marker, so the result starts at the first upload;
                // isTruncated and nextKeyMarker on the model report whether more remain.
                return listMultipartUploadsRequest.ListMultipartUploads();
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    throw new BaiDuBosException(reader.ReadToEnd(), ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取查询签名
        /// </summary>
        /// <returns></returns>
        public string GetSignature(string serverPath)
        {

            // Unlike the other operations, the GetSignature overloads have no try/catch, so any
            // exception from building the signature reaches the caller unwrapped.
            GetObjectRequest getObjectRequest = new GetObjectRequest(this._bucketName);

            return getObjectRequest.GetSignature(serverPath, BceClientConfiguration.DEFAULT_EXPIRATION_IN_SECONDS);
        }
        /// <summary>
        /// 获取查询签名
        /// </summary>
        /// <returns></returns>
        public string GetSignature(string serverPath, int expirationInSeconds = 1800)
        {

            // A call with only serverPath binds to the one-argument overload above, because C#
            // prefers the candidate that needs no default argument. Both paths end up with 1800
            // seconds.
            GetObjectRequest getObjectRequest = new GetObjectRequest(this._bucketName);

            return getObjectRequest.GetSignature(serverPath, expirationInSeconds);
        }

        /// <summary>
        /// The signature of a GET: path, queryString and headers are signed exactly as passed, so
        /// they must already be in canonical form, as HttpUtils produces it.
        /// </summary>
        public string GetSignature(string path, string queryString, string headers, int expiration_in_seconds = 1800)
        {
            // The variable is typed as ObjectRequest, but the call is virtual, so any GetSignature
            // override in GetObjectRequest still runs. The HTTP method in the canonical request is
            // whatever that instance holds in _Method.
            ObjectRequest or = new GetObjectRequest(this._bucketName);
            return or.GetSignature(path, queryString, headers, expiration_in_seconds);
        }
    }
}

namespace Calnorex.BaiDuBCE
{
    public class DateUtils
    {
        /// <summary>
        /// This is evaluated once, when the class is first initialized, so it holds that moment's
        /// UTC time as text rather than a format pattern, and it does not change afterwards.
        /// </summary>
        public static string iso8601DateFormat = DateTime.UtcNow.ToString("yyyy-MM-dd\\THH:mm:ss\\Z");

        public static String formatAlternateIso8601Date(DateTime date)
        {
            // ToUniversalTime leaves a Utc-kind value unchanged and treats a Local or Unspecified
            // one as local time. The result has the shape yyyy-MM-ddTHH:mm:ssZ, with T and Z as
            // literals.
            return date.ToUniversalTime().ToString("yyyy-MM-dd\\THH:mm:ss\\Z");
        }
    }
}

namespace Calnorex.BaiDuBCE
{
    public class HashUtils
    {
        /// <summary>
        /// 获取文件md5码
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                // FileShare.Read lets other readers keep the file open while it is hashed, and the
                // using block closes the stream afterwards.
                using (FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read,System.IO.FileShare.Read))
                {
                    System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    byte[] retVal = md5.ComputeHash(file);

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    for (int i = 0; i < retVal.Length; i++)
                    {
                        // x2 writes two lowercase hex digits per byte, so the 16-byte MD5 becomes
                        // a 32-character string.
                        sb.Append(retVal[i].ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, becomes a plain Exception that carries only
                // the original message text.
                throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
            }
        }
        /// <summary>
        /// 获取文件md5码
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetMD5HashFromFileStream(FileStream fileName)
        {
            try
            {
                // The caller owns the stream: it is neither rewound nor closed here. Hashing
                // starts at the current position and leaves the stream at its end, so rewind it
                // before reusing it or hashing again.
                FileStream file = fileName;
               
                System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(file);
 

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetMD5HashFromFileStream() fail,error:" + ex.Message);
            }
        }
        public static String GetSha256HashFromFileStream(FileStream fileName)
        {
            try
            {
                // Like the MD5 variant, this reads from the stream's current position to its end
                // without rewinding or closing it.
                Stream file = fileName;
               

                SHA256CryptoServiceProvider sha256_prov = new SHA256CryptoServiceProvider();
                byte[] hash = sha256_prov.ComputeHash(file);
               

                sbyte[] sA = new sbyte[hash.Length];
                for(int i = 0; i < hash.Length; i++)
                {
                    // The cast keeps the same bits, and hex formatting of an sbyte uses its 8-bit
                    // two's complement, so -1 prints as ff. The output equals the byte-wise hex,
                    // 64 characters for SHA-256.
                    sA[i] = (sbyte)hash[i];
                }

                StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < sA.Length; i++)
                {
                    sb.Append(sA[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetSha256HashFromFileStream() fail,error:" + ex.Message);
            }
        }
        public static String GetSha256HashFromBytes(Byte[] bytes)
        {
            try
            {
              
                SHA256CryptoServiceProvider sha256_prov = new SHA256CryptoServiceProvider();
                // This hashes the whole array. The hex conversion below matches the stream
                // variant, so equal content gives equal strings.
                byte[] hash = sha256_prov.ComputeHash(bytes);


                sbyte[] sA = new sbyte[hash.Length];
                for (int i = 0; i < hash.Length; i++)
                {
                    sA[i] = (sbyte)hash[i];
                }

                StringBuilder sb = new System.Text.StringBuilder();
                for (int i = 0; i < sA.Length; i++)
                {
                    sb.Append(sA[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetSha256HashFromFileStream() fail,error:" + ex.Message);
            }
        }
    }
}

namespace Calnorex.BaiDuBCE
{
    public class HttpUtils
    {

        /// <summary>
        /// Unreserved characters stay as they are, and everything else is percent-encoded. For
        /// example, with encodeSlash true, application/json;charset=utf-8 becomes
        /// application%2Fjson%3Bcharset%3Dutf-8.
        /// </summary>
        public static String UriEncode(String input, Boolean encodeSlash)
        {
           StringBuilder result = new StringBuilder();

            for (int i = 0; i < input.Length; i++)
            {
                char ch = input[i];
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == '_' || ch == '-' || ch == '~' || ch == '.')
                {
                    result.Append(ch);
                }
                else if (ch == '/')
                {
                    // With encodeSlash false, both '/' and a space pass through unchanged; with
                    // true they become %2F and %20.
                    result.Append(encodeSlash ? "%2F" : ch.ToString());
                }
                else if (ch == ' ')
                {
                    result.Append(encodeSlash ? "%20" : ch.ToString());
                }
                else
                {
                    // UrlEncode yields lowercase hex such as %3b for ';', and ToUpper turns it
                    // into %3B to match the uppercase form that normalize produces.
                    result.Append(System.Web.HttpUtility.UrlEncode(ch.ToString()).ToUpper());
                }
            }
            return result.ToString();
        }

        public static String normalizePath(String path)
        {
            // normalize encodes '/' as %2F, and this turns it back so path separators survive,
            // e.g. Recordings/Tom a.wav becomes Recordings/Tom%20a.wav.
            return normalize(path).Replace("%2F", "/");
        }

        public static String normalize(String str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in str)
            {
                // Letters, digits and _ - ~ . are appended raw. Every other character is
                // percent-encoded as UTF-8 with uppercase hex, so a space becomes %20.
                if (!((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9') || ch == '_' || ch == '-' || ch == '~' || ch == '.'))
                {
                    // A non-ASCII character yields one %XX for each UTF-8 byte, so é becomes
                    // %C3%A9.
                    foreach (byte b in Encoding.UTF8.GetBytes(ch.ToString()))
                        sb.Append("%" + b.ToString("X2"));
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString().Replace(" ", "%20");
        }


        /// <summary>
        /// A null dictionary gives an empty string. Otherwise each entry becomes key=value with
        /// both sides normalized, the list is sorted, and every item is followed by '&amp;', so the
        /// result ends with '&amp;'; e.g. uploadId set to "a b" gives uploadId=a%20b&amp;.
        /// </summary>
        public static String getCanonicalQueryString(Dictionary<String, String> parameters, bool forSignature)
        {
            if (parameters == null)
                return "";
            List<string> parameterStrings = new List<string>();
            foreach (KeyValuePair<String, String> entry in parameters)
            {
                // When building the string to sign, a parameter whose key equals
                // Headers.AUTHORIZATION, ignoring case, is left out.
                if (forSignature && Headers.AUTHORIZATION.Equals(entry.Key, StringComparison.OrdinalIgnoreCase))
                    continue;

                String key = entry.Key;
                String value = entry.Value;
                if (value == null)
                {
                    // A null value is signed as key= but appears as a bare key in a URL, e.g.
                    // uploads= versus uploads.
                    if (forSignature)
                    {
                        parameterStrings.Add(normalize(key) + "=");
                    }
                    else
                    {
                        parameterStrings.Add(normalize(key));
                    }
                }
                else
                {
                    parameterStrings.Add(normalize(key) + "=" + normalize(value));
                }
            }
            // The sort runs on the finished key=value strings with the default string comparer, so
            // the order depends on the whole pair text, not on the key alone.
            parameterStrings.Sort();
            string sortQueryString = "";
            foreach (var item in parameterStrings)
            {
                sortQueryString = sortQueryString + item + "&";
            }
            return sortQueryString;
        }

        /// <summary>
        /// The result always has exactly one leading slash: null gives /, and "a b/c" gives
        /// /a%20b/c.
        /// </summary>
        public static String getCanonicalURIPath(String path)
        {
            if (path == null)
            {
                return "/";
            }
            else if (path.StartsWith("/"))
            {
                return normalizePath(path);
            }
            else
            {
                return "/" + normalizePath(path);
            }
        }
        public static Uri appendUri(Uri baseUri, params String[] pathComponents)
        {
            StringBuilder sb = new StringBuilder(baseUri.ToString());
            foreach (String eachPath in pathComponents)
            {
                if (eachPath != null && eachPath.Length > 0)
                {

                    // The leading-slash test looks at the normalized form, but the component is
                    // appended below unencoded.
                    if (normalizePath(eachPath).StartsWith("/"))
                    {
                        if (sb.ToString().Substring(sb.Length - 1, 1) == "/")
                        {
                            // Drops one trailing slash, so joining / and /x does not produce //.
                            sb.Length = sb.Length - 1;
                        }
                    }
                    else
                    {
                        if (sb.ToString().Substring(sb.Length - 1, 1) != "/")
                        {
                            // Adds the separator when neither side has one.
                            sb.Append('/');
                        }
                    }
                    sb.Append(eachPath);
                }
            }
            try
            {

                return new Uri(sb.ToString());
            }
            catch (Exception e)
            {
                // An invalid joined string is rethrown wrapped, with the original exception kept
                // as the inner exception.
                throw new Exception("Unexpected error", e);
            }
        }
    }
}


namespace Calnorex.BaiDuBCE
{
    /// <summary>
    /// 媒体任务类
    /// </summary>
    [Serializable]
    public class MediaJobModel
    {
        /// <summary>
        /// 原文件请求数据库数据主键
        /// </summary>
        public int EntityId { get; set; }
        /// <summary>
        /// 转码任务ID
        /// </summary>
        public string JobId { get; set; }
        /// <summary>
        /// 原文件名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 提交时间
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// 原文件 src
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 原文件类型 模块对象
        /// </summary>
        public MediaJobModelTypeEnum TypeEnum { get; set; }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public string DBName { get; set; }


    }
}
