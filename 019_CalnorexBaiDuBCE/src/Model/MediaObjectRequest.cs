/*
 * Submits media transcoding jobs to a media service and queries their state. PutConvertMediaJob
 * serializes a pipeline name, source key, target key and a configured preset into a JSON body,
 * signs it under the job path and returns the jobId from the reply. SearchConvertMediaJob sends a
 * signed GET for one job and deserializes the reply into a result model. Both set _Method and
 * _ContentType before signing and keep their request in the shared httpWebRequest field, which
 * each call replaces. GetCanonicalURI prefixes the relative paths passed for signing with the
 * media API version.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using System.IO;

namespace Calnorex.BaiDuBCE.Model
{
    public class MediaObjectRequest:ObjectRequest
    {
        private HttpWebRequest httpWebRequest;
        public MediaObjectRequest()
        { }

        /// <summary>
        /// Network and HTTP errors surface as WebException from GetResponse; nothing in this method
        /// catches them.
        /// </summary>
        public string PutConvertMediaJob(string sourceKey,string targetKey,string media_pipelineName=null)
        {
            string requestUrl = GetTagetUri();
            //创建HTTP连接实体
            httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUrl);

             _Method = "POST";//创建转码任务请求方法POST
             _ContentType = "application/json; charset=utf-8";//ContentType支持的类型application/json; charset=utf-8

            // The signed path is passed as the literal "job" below, and this local is not used
            // further.
            string canonicalURI = BceClientConfiguration.MEDIA_REQUEST_ID;

            DateTime time = DateTime.UtcNow;

            httpWebRequest.Host = BceClientConfiguration.MEDIA_HOST;
            httpWebRequest.Date = time;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType =_ContentType;
            httpWebRequest.UserAgent = "bce-sdk-java/0.2.0/Windows_7/6.1/Java_HotSpot(TM)_64-Bit_Server_VM/25.45-b02/1.8.0_45/zh/";

            MediaCreateJobParamModel paramObj = new MediaCreateJobParamModel();

            // A null, empty or whitespace name falls back to MEDIA_PIPELINENAME1; any other name
            // is trimmed, so " p1 " becomes "p1".
            paramObj.pipelineName = string.IsNullOrWhiteSpace(media_pipelineName) ? BceClientConfiguration.MEDIA_PIPELINENAME1 : media_pipelineName.Trim();

            Source sourceObj = new Source();
            sourceObj.sourceKey = sourceKey;

            Target targetObj = new Target();
            targetObj.targetKey = targetKey;
            // The preset always comes from configuration; callers choose only the pipeline, source
            // and target.
            targetObj.presetName = BceClientConfiguration.MEDIA_DEFAULTPRESET;

            
            paramObj.source = sourceObj;
            paramObj.target = targetObj;
            string responseJsonBody = JsonConvert.SerializeObject(paramObj);

            // The signed content-length must equal the bytes actually sent, so it is taken from
            // this UTF-8 array and not from the string length.
            byte[] requestJsonBody = Encoding.UTF8.GetBytes(responseJsonBody);

            

           // For a 120-byte body the signed headers read content-length:120, then the normalized
           // content type and the media host. The path "job" is relative, and GetCanonicalURI
           // supplies the version prefix.
           string authString = CreateSignature(
                    "job",
                    "",
                    string.Format("content-length:{0}\ncontent-type:{1}\nhost:{2}", 
                    requestJsonBody.Length.ToString(), 
                    HttpUtils.normalize(_ContentType),
                    BceClientConfiguration.MEDIA_HOST));

            httpWebRequest.Headers.Add("Authorization", authString);
            // The body is written after the Authorization header; on HttpWebRequest, headers
            // cannot be changed once the request stream has been obtained.
            httpWebRequest.GetRequestStream().Write(requestJsonBody, 0, requestJsonBody.Length);

            WebResponse webResponse=null;

            webResponse = httpWebRequest.GetResponse();


            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                string result = reader.ReadToEnd();
                var jObj = (JObject)JsonConvert.DeserializeObject(result);
                httpWebRequest.Abort();
                httpWebRequest = null;
                // If the reply has no jobId, the indexer yields null and ToString throws.
                return jObj["jobId"].ToString();
            }
        }

        public MediaSearchJobResultModel SearchConvertMediaJob(string jobId)
        {
            // For example, jobId "abc" gives {MEDIA_ENDPOINT}/{MEDIA_VERSION}/job/abc, and the
            // signed path below is job/abc to match it.
            var path = string.Format("{0}/{1}", GetTagetUri(), jobId);

            httpWebRequest = (HttpWebRequest)WebRequest.Create(path);
            _Method = "GET";
            _ContentType = "application/json; charset=utf-8";
            DateTime time = DateTime.UtcNow;
            httpWebRequest.Host = BceClientConfiguration.MEDIA_HOST;
            httpWebRequest.Date = time;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;

            // No body is sent, so only content-type and host are signed; unlike
            // PutConvertMediaJob, there is no content-length line.
            var authString = CreateSignature(
               "job/" + jobId,
               "",
               string.Format("content-type:{0}\nhost:{1}",
                    HttpUtils.normalize(_ContentType),
                    BceClientConfiguration.MEDIA_HOST));

            httpWebRequest.Headers.Add("Authorization", authString);
            WebResponse webResponse = null;
            webResponse = httpWebRequest.GetResponse();


            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                string result = reader.ReadToEnd();

                // By Json.NET's default settings, reply fields that MediaSearchJobResultModel
                // lacks are ignored rather than raising an error.
                MediaSearchJobResultModel jobResultModel =JsonConvert.DeserializeObject<MediaSearchJobResultModel>(result);
                httpWebRequest.Abort();
                httpWebRequest = null;
                return jobResultModel;

            }
           
        }

        /// <summary>
        ///     重写URL地址
        /// </summary>
        /// <param name="path">Object路径及名称</param>
        /// <returns>URL地址</returns>
        protected override string GetCanonicalURI(string path)
        {

            // For path "job" this returns "/{MEDIA_VERSION}/job", matching the version segment of
            // the URL built by GetTagetUri.
            return string.Format("/{0}/{1}",BceClientConfiguration.MEDIA_VERSION, path);
        }

        private string GetTagetUri()
        {

            //组合目标地址
            string targetUri = string.Format("{0}/{1}/job",
                BceClientConfiguration.MEDIA_ENDPOINT,
                BceClientConfiguration.MEDIA_VERSION);


            return targetUri;
        }

    }
}
