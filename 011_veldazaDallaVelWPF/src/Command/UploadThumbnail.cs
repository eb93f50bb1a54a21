/*
 * Uploads a local picture to object storage and reports progress, completion and failure through
 * events. Start asks the web API for an object path, which UploadResource receives as Base64 text.
 * UploadResource then starts a multipart upload of the file to that path. Start returns a URL
 * built from the endpoint, version, bucket and that path. During the upload the storage client
 * calls back for request signatures, which come from the CreateSignature web API. Its progress,
 * completion and fault callbacks are forwarded to Uploading, UploadCompleted and UploadFaulted.
 */
using Calnorex.BaiDuBCE;
using Calnorex.BaiDuBCE.Model;
using veldaza.Communication;
using System;
using System.IO;
using System.Net;
using System.Text;
namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    ///  资源拖拽上传操作类型，暂时不需求
    /// </summary>
    public class UploadThumbnail
    {
        /// <summary>
        /// Holds caller data. This class never reads or writes it.
        /// </summary>
        public object Tag { get; set; }

        public string Start(string LocalPicturePath)
        {
            // The local file name is sent as the fileName query value. The object path that comes
            // back is used as the upload key and in the returned URL.
            string netPicturePath = UploadResource(BosHelper.PUBLIC_BUCKETNAME, TerminalPool.WebApiAddress2 + "api/DallaVel/GetVECloudHeadPicture?fileName=" + Path.GetFileName(LocalPicturePath), LocalPicturePath);
            // Example: for the path "p/x.jpg" the result has the form
            // ENDPOINT/VERSION/bucket/p/x.jpg, after the path passes through
            // HttpUtils.normalizePath.
            netPicturePath = string.Format("{0}/{1}/{2}/{3}", BceClientConfiguration.ENDPOINT, BceClientConfiguration.VERSION, BosHelper.PUBLIC_BUCKETNAME, HttpUtils.normalizePath(netPicturePath));
            return netPicturePath;
        }

        /// <summary>
        ///  上传资源
        /// </summary>
        /// <param name="BucketName">服务器存储桶名称</param>
        /// <param name="Command">获取Task事件路径</param>
        /// <param name="localPath">磁盘文件路径</param>
        string UploadResource(string BucketName, string Command, string localPath)
        {
            string strpath = string.Empty;
            string url = string.Format(Command);

            #region Task
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "application/json; charset=utf-8";


            // The bearer token is added only when a user is logged in. Otherwise the request is
            // sent without Authorization.
            if (Globals.LoginUserInfo != null)
            {
                request.Headers.Add("Authorization", "Bearer " + Globals.LoginUserInfo.Token);
            }
            WebResponse response = request.GetResponse();
            #region 读取返回值
            using (Stream stream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string resultString = reader.ReadToEnd();
                    //资源地址转换  需要文件编码转换
                    byte[] base64EncodingBytes = Convert.FromBase64String(resultString.Replace("\"", ""));
                    // The quotes around the reply are stripped before Base64 decoding, and the
                    // decoded bytes are read as UTF-8 to give the object path.
                    strpath = Encoding.UTF8.GetString(base64EncodingBytes);
                }
            }
            #endregion

            request.Abort();
            request = null;
            response.Close();
            #endregion

            #region  分片上传
            // Parts are 20971520 bytes (20 × 1024 × 1024), so a 50 MiB file is sent in three
            // parts.
            PutMultipartObjectRequest putmultipartobjectrequest = new PutMultipartObjectRequest(BucketName)
            {
                PartSize = 20971520,
                signatureKeyFrom = SignatureKeyFromEnum.ClientCusKey
            };
            // Handlers are attached before AsyncPutPartObject is called, so that no callback from
            // the upload is missed.
            putmultipartobjectrequest.OnInitiateMultipartUploadFinish += Putmultipartobjectrequest_OnInitiateMultipartUploadFinish;
            putmultipartobjectrequest.OnUploadedPart += Putmultipartobjectrequest_OnUploadedPart;
            putmultipartobjectrequest.OnUploadCompleted += Putmultipartobjectrequest_OnUploadCompleted;
            putmultipartobjectrequest.OnFaulted += Putmultipartobjectrequest_OnFaulted;
            putmultipartobjectrequest.OnCreateSignature += Putmultipartobjectrequest_OnCreateSignature;
            putmultipartobjectrequest.AsyncPutPartObject(localPath, strpath, null);
            #endregion

            return strpath;
        }

        /// <summary>
        /// 产生异常事件 
        /// </summary>
        /// <param name="args"></param>
        private void Putmultipartobjectrequest_OnFaulted(FaultEventHandlerArgs args)
        {
            // Raised only when a handler is attached, and the fault arguments are passed on as the
            // EventArgs.
            if (UploadFaulted != null) this.UploadFaulted(this, args);
        }

        /// <summary>
        /// 分片上传进度
        /// </summary>
        /// <param name="args"></param>
        private void Putmultipartobjectrequest_OnUploadedPart(UploadedPartEventHandlerArgs args)
        {
            if (Uploading != null) this.Uploading(this, args.process / args.maxProcess);
        }

        /// <summary>
        /// 开始上传事件
        /// </summary>
        /// <param name="args"></param>
        private void Putmultipartobjectrequest_OnInitiateMultipartUploadFinish(InitiateMultipartUploadFinishedArgs args)
        {
        }

        /// <summary>
        /// 上传完成事件
        /// </summary>
        /// <param name="args"></param>
        private void Putmultipartobjectrequest_OnUploadCompleted(CompletedPartEventHandlerArgs args)
        {
            if (UploadCompleted != null)
            {
                // Cuts the location value out of the text in uploadId by position. It starts 12
                // characters after "location": to skip the 11-character key and the opening quote,
                // and stops before the next "," sequence. Example: {"location":"abc","x":1} yields
                // abc.
                string endpoint = args.uploadId.Substring(args.uploadId.IndexOf("\"location\":") + 12);
                endpoint = endpoint.Substring(0, endpoint.IndexOf("\",\""));
                UploadCompleted(this, endpoint);
            }
        }

        /// <summary>
        /// 创建请求凭证
        /// 如sess_token伪代码： "?mts=1418781154660&p=apibejing.baidubce.comato-api%2Fv1%2FCreateSession";
        /// headers:One"host:apibejing.baidubce.comnx-bce-date:2014-03-20T08:34:24Z";
        /// </summary>
        /// path:URL路径
        /// queryString: QS参数 UploadId = "6bbd28c147ba414bb9fd654503139b57"
        /// headers: http的头
        /// expiration_in_seconds: 签名有效时间单位秒,精度只在分钟级别, 我们默认30分钟, 也支持用户自己控制签名过期时间
        /// <returns>创建请求所需要的Json凭证</returns>
        private string Putmultipartobjectrequest_OnCreateSignature(string path, string queryString, string headers, string httpMethod, int expiration_in_seconds = 1800)
        {
            // The placeholders are out of order to match the argument list: {3} takes
            // expiration_in_seconds and {4} takes httpMethod.
            string url = string.Format(TerminalPool.WebApiAddress2 + "api/DallaVel/CreateSignature?path={0}&queryString={1}&headers={2}&httpMethod={4}&expiration_in_seconds={3}",
                HttpUtils.normalizePath(path), HttpUtils.normalizePath(queryString), HttpUtils.normalizePath(headers), expiration_in_seconds, httpMethod);

            string resultJson = string.Empty;

            #region Task
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "application/json; charset=utf-8";
            // Requires Globals.LoginUserInfo to be set, because the token is read here without the
            // check used in UploadResource.
            request.Headers.Add("Authorization", "Bearer " + Globals.LoginUserInfo.Token);
            WebResponse response = request.GetResponse();
            #region 读取返回值
            using (Stream stream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string resultString = reader.ReadToEnd();
                    //资源地址转换  需要文件编码转换
                    byte[] base64EncodingBytes = Convert.FromBase64String(resultString.Replace("\"", ""));
                    // The decoded text is returned unchanged to the storage client as the
                    // signature JSON.
                    resultJson = Encoding.UTF8.GetString(base64EncodingBytes);
                }
            }
            #endregion


            // The request and response are released after reading, and the reply stream was
            // already closed by the using blocks.
            request.Abort();
            request = null;
            response.Close();
            response = null;
            #endregion

            return resultJson;
        }

        /// <summary>
        /// 上传完成的回调函数
        /// </summary>
        /// <param name="o">当前实例</param>
        /// <param name="path">上传资源后的磁盘路径</param>
        public delegate void OnUploadCompleted(object o, string path);

        /// <summary>
        /// 上传中的回调函数
        /// </summary>
        /// <param name="o">当前实例</param>
        /// <param name="process">当前上传进度0.0-1.0</param>
        public delegate void OnUploading(object o, double process);
        /// <summary>
        /// 资源上传完成后触发的事件 
        /// </summary>
        public event OnUploadCompleted UploadCompleted = null;
        /// <summary>
        /// 上传中触发的事件
        /// </summary>
        public event OnUploading Uploading = null;
        /// <summary>
        /// 上传中触发的异常事件
        /// </summary>
        public event EventHandler UploadFaulted = null;
    }
}
