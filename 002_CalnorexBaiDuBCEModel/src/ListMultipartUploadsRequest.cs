/*
 * Lists the bucket's in-progress multipart uploads. It sends a GET to
 * {ENDPOINT}/v1/{bucket}?uploads, signed over the bucket path, the query uploads= and the
 * content-type and host lines, and deserializes the JSON body into ListMultipartUploadsModel.
 * Errors from sending or parsing propagate to the caller, and the finally block always releases
 * the request and the response.
 */
using System;
using System.Net;
using Calnorex.BaiDuBCE;
using System.Web;
using System.IO;
using Newtonsoft.Json;

namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// 获取列表
    /// </summary>
    public class ListMultipartUploadsRequest : ObjectRequest
    {
        /// <summary>
        /// bucket名
        /// </summary>
        /// <param name="bucketName"></param>
        public ListMultipartUploadsRequest(String bucketName)
            : base(bucketName)
        {
            _Method = "GET";
            _ContentType = "application/json; charset=utf-8";
        }

        /// <summary>
        /// 获取文件片段列表
        /// </summary>
        public ListMultipartUploadsModel ListMultipartUploads()
        {
            ListMultipartUploadsModel model = null;
            string tagetUri = GetTagetUri();

            _request = (HttpWebRequest)HttpWebRequest.Create(tagetUri);
            _request.Timeout = 30000;
            DateTime Date = System.DateTime.UtcNow;



            _request.Method = _Method;

            _request.ContentType = _ContentType;

            _request.Host = BceClientConfiguration.HOST;

            _request.Date = Date;


            // The bare ?uploads in the URL is signed as uploads=, the canonical form of a key
            // without a value. The space in this content type is encoded, giving
            // content-type:application%2Fjson%3B%20charset%3Dutf-8.
            string authorization = CreateSignature(_bucketName, "uploads=", string.Format("{0}\n{1}", "content-type:" + HttpUtils.UriEncode(_ContentType, true), "host:" + BceClientConfiguration.HOST), BceClientConfiguration.DEFAULT_EXPIRATION_IN_SECONDS);

            _request.Headers.Add("Authorization", authorization);

            string result = string.Empty;

            WebResponse res = null;
            try
            {


                res = _request.GetResponse();


                using (StreamReader reader = new StreamReader(res.GetResponseStream()))
                {

                    // Body fields with no matching property are ignored and properties absent from
                    // the body keep their default values; malformed JSON throws.
                    model = JsonConvert.DeserializeObject<ListMultipartUploadsModel>(reader.ReadToEnd());
                    return model;



                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            finally
            {
                // Runs whether or not parsing succeeded, releasing the connection and clearing
                // _request so the instance holds no finished request.
                if (_request != null)
                {
                    _request.Abort();
                    _request = null;

                }
                if (res != null)
                {
                    res.Close();
                    res = null;
                }
            }
        }
        string GetTagetUri() {

            return string.Format("{0}/{1}/{2}?uploads", BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, _bucketName);
        }

    }
}
