/*
 * Submits a media transcoding job and looks up a job's state through a job endpoint kept apart
 * from object storage. PutConvertMediaJob serializes a source key, a target key, a pipeline name
 * and the configured default preset into JSON. It signs the path "job" with the body length,
 * content type and media host, POSTs the body and returns the jobId field of the reply.
 * SearchConvertMediaJob GETs job/{jobId}, signed the same way without a length, and maps the reply
 * onto MediaSearchJobResultModel. GetCanonicalURI returns /MEDIA_VERSION/path, the same prefix
 * that GetTagetUri puts in front of "job".
 */
using Calnorex.BaiDuBCE.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// 媒体请求
    /// </summary>
    public class MediaObjectRequest : ObjectRequest
    {
        /// <summary>
        /// Request of the call in progress; each method replaces it and sets it to null once the
        /// reply has been read.
        /// </summary>
        HttpWebRequest httpWebRequest;

        public MediaObjectRequest()
        {
        }
        public string PutConvertMediaJob(string sourceKey ,string targetKey,string media_pipelineName =null)
        {
            var targetUrl = GetTagetUri();
            httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
            // Set before signing and copied into the request below, so after a call these
            // inherited fields hold that call's values.
            _Method = "POST";
            _ContentType = "application/json; charset=utf-8";
            var bce_request_id = BceClientConfiguration.MEDIA_REQUEST_ID;
            DateTime utcNow = DateTime.UtcNow;
            httpWebRequest.Host = BceClientConfiguration.MEDIA_HOST;
            httpWebRequest.Date = utcNow;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;
            httpWebRequest.UserAgent = "bce-sdk-java/0.2.0/Windows_7/6.1/Java_HotSpot(TM)_64-Bit_Server_VM/25.45-b02/1.8.0_45/zh/";
            // The pipeline falls back to MEDIA_PIPELINENAME1 when media_pipelineName is null,
            // empty or whitespace; otherwise it is trimmed, so "  p1 " becomes "p1".
            var createJobModel = new MediaCreateJobParamModel() { pipelineName = string.IsNullOrWhiteSpace(media_pipelineName) == true ? BceClientConfiguration.MEDIA_PIPELINENAME1 : media_pipelineName.Trim() } ;
            var source = new Source();
            source.sourceKey = sourceKey;
            var target = new Target();
            target.targetKey = targetKey;
            target.presetName = BceClientConfiguration.MEDIA_DEFAULTPRESET;
            createJobModel.source = source;
            createJobModel.target = target;

            var jsonData = JsonConvert.SerializeObject(createJobModel);
            var byteArray =   Encoding.UTF8.GetBytes(jsonData);
            // The signed header lines are content-length, content-type and host, in that order,
            // each as name:value on its own line. content-length is the UTF-8 byte count rather
            // than the string length, so keys with non-ASCII characters still match the body sent.
            var authorizationStr = CreateSignature("job", "", $"{ "content-length:" + byteArray.Length}\n{ "content-type:" + HttpUtils.normalize(_ContentType)}\n{ "host:" + BceClientConfiguration.MEDIA_HOST}");
            // The Authorization header goes in before the body: HttpWebRequest allows no header
            // change once the request stream has been obtained.
            httpWebRequest.Headers.Add("Authorization", authorizationStr);
            httpWebRequest.GetRequestStream().Write(byteArray, 0, byteArray.Length);
            using (var responseStreamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream(), System.Text.Encoding.UTF8))
            {
                // A reply without jobId makes the indexer return null, and the ToString call then
                // throws a NullReferenceException; nothing in this method catches it.
                JObject jsonResult = (JObject)JsonConvert.DeserializeObject(responseStreamReader.ReadToEnd());
                httpWebRequest.Abort();
                httpWebRequest = null;
                return jsonResult["jobId"].ToString();
            }
        }
        public MediaSearchJobResultModel SearchConvertMediaJob(string jobId)
        {
            // jobId is appended unencoded both to the URL and to the signed path "job/"+jobId, so
            // the two stay identical.
            var targetUrl = $"{GetTagetUri()}/{jobId}" ;
            httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
            _Method = "GET";
            _ContentType = "application/json; charset=utf-8";

            DateTime utcNow = DateTime.UtcNow;
            httpWebRequest.Host = BceClientConfiguration.MEDIA_HOST;
            httpWebRequest.Date = utcNow;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;
            // No content-length line is signed, because this GET sends no body.
            var authorizationStr = CreateSignature("job/"+jobId, "", $"{"content-type:" + HttpUtils.normalize(_ContentType)}\n{ "host:" + BceClientConfiguration.MEDIA_HOST}");
            httpWebRequest.Headers.Add("Authorization", authorizationStr);
            using (var responseStreamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream(),Encoding.UTF8))
            {
                var resultData = responseStreamReader.ReadToEnd();
                var createJobModel =JsonConvert.DeserializeObject<MediaSearchJobResultModel>(resultData);
                httpWebRequest.Abort();
                httpWebRequest = null;
                return createJobModel;
            }
        }
        protected override String GetCanonicalURI(String path)
        {
            // Example: path "job/abc" gives "/" + MEDIA_VERSION + "/job/abc".
            return String.Format("/{0}/{1}", BceClientConfiguration.MEDIA_VERSION , path);
        }
        private string GetTagetUri()
        {
            // Base URL for both calls; SearchConvertMediaJob appends /jobId to it.
            return $"{BceClientConfiguration.MEDIA_ENDPOINT}/{BceClientConfiguration.MEDIA_VERSION }/job";
        }

    }
}
