/*
 * Cancels a multipart upload on BOS. The constructor fixes the DELETE method and the JSON content
 * type. AbortMultipartUpload builds the object URL with the uploadId query, signs the path, the
 * query and the content-type and host header lines through ObjectRequest.CreateSignature, then
 * sends the request. It returns true when a response arrives and false for any failure while
 * getting the response, rather than throwing.
 */
using System;
using System.Net;
using Calnorex.BaiDuBCE;
using System.IO;

namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// 删除文件段
    /// </summary>
    public class AbortMultipartUploadRequest : ObjectRequest
    {
        /// <summary>
        /// bucket名
        /// </summary>
        /// <param name="bucketName"></param>
        public AbortMultipartUploadRequest(String bucketName)
            : base(bucketName)
        {
            _Method = "DELETE";
            _ContentType = "application/json;charset=utf-8";
        }
        /// <summary>
        /// 删除文件段
        /// </summary>
        /// <param name="serverPath"></param>
        public Boolean AbortMultipartUpload(string serverPath, string uploadId)
        {
            string tagetUri = GetTagetUri(serverPath, uploadId);
            _request = (HttpWebRequest)HttpWebRequest.Create(tagetUri);
            _request.Timeout = 30000;
            DateTime Date = System.DateTime.UtcNow;
            _request.Method = _Method;
            _request.ContentType = _ContentType;
            _request.Host = BceClientConfiguration.HOST;
            _request.Date = Date;

            // The signed header lines must match the headers actually sent. For this content type
            // the first line reads content-type:application%2Fjson%3Bcharset%3Dutf-8, then a
            // newline, then host:bj.bcebos.com.
            string authorization = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), string.Format("uploadId={0}", uploadId), string.Format("{0}\n{1}", "content-type:" + HttpUtils.UriEncode(_ContentType, true), "host:" + BceClientConfiguration.HOST), BceClientConfiguration.DEFAULT_EXPIRATION_IN_SECONDS);
            _request.Headers.Add("Authorization", authorization);



            WebResponse res = null;
            try
            {


                // An error status makes GetResponse throw a WebException, so reaching the next
                // line means the service accepted the abort.
                res = _request.GetResponse();
                return true;

            }
            catch (Exception ex)
            {

                return false;
            }
            finally
            {
                // This runs on both outcomes. Aborting the request and closing the response
                // release the connection, and clearing _request stops this object from holding a
                // finished request.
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
        /// <summary>
        /// 生成目标URL
        /// </summary>
        /// <param name="serverPath"></param>
        /// <param name="uploadId"></param>
        /// <returns></returns>
        private string GetTagetUri(string serverPath, string uploadId)
        {


            return string.Format("{0}/{1}/{2}/{3}?uploadId={4}", BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, _bucketName, HttpUtils.normalizePath(serverPath), HttpUtils.normalizePath(uploadId));

        }
    }

}
