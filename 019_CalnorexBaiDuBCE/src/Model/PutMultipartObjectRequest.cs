/*
 * Uploads a local file in parts through a three-step multipart exchange: a POST with ?uploads
 * returns an uploadId, each part is PUT with its partNumber and that uploadId, and a final POST
 * sends the collected part numbers and ETags. PutPartObject does this in one blocking pass and
 * lets exceptions escape. AsyncPutPartObject also runs on the caller's thread. It reports
 * progress, completion and faults through events, can resume from a given part with earlier
 * results, and checks the status set by Start, Pause and Stop between blocks. Part results live in
 * resultPartModelsModels between the upload and complete steps. Each step sets _Method and
 * _ContentType before signing through the overridden CreateSignature, which may hand signing to an
 * OnCreateSignature handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    ///     分段上传Object类
    /// </summary>
    [Serializable]
    public class PutMultipartObjectRequest : ObjectRequest
    {
        /// <summary>
        ///     分段上传下一个块最大字节数
        /// </summary>
        private int _maxpartsize = 5242880;

        /// <summary>
        ///     分段上传或断点续传，每次读取文件块大小
        /// </summary>
        private int _blocksize = 16384;

        /// <summary>
        ///     签名KEY来自方式
        /// </summary>
        public SignatureKeyFromEnum signatureKeyFrom = SignatureKeyFromEnum.auto;
        /// <summary>
        /// Read by the AsyncUploadPart loops before each part and each block, and written by Start,
        /// Pause, Stop and AsyncPutPartObject.
        /// </summary>
        private UploadStatusEnum uploadStatusEnum = UploadStatusEnum.unstart;
        /// <summary>
        /// Filled part by part with partNumber and ETag, then turned into the JSON body of the
        /// complete request; the complete step must therefore run on the same instance after the
        /// upload step.
        /// </summary>
        private IList<BosUploadPartModel> resultPartModelsModels;
        private string nextSignatureStr = null;

        /// <summary>
        ///     当前服务器时间
        /// </summary>
        public DateTime ServerDateTime
        {
            // Defaults to the local time at construction and is sent as the Date header of every
            // multipart request, so callers set it when that time is to match the server.
            get;
            set;
        } = DateTime.Now;

        /// <summary>
        ///     分段上传下一个块最大字节数
        /// </summary>
        public int PartSize
        {
            get
            {
                return _maxpartsize;
            }
            // Offsets in both upload paths are round * PartSize, so a resumed upload must use the
            // same PartSize as the run that produced its part list; otherwise parts would start at
            // other offsets.
            set
            {
                _maxpartsize = value;
            }
        }

        /// <summary>
        ///     状态（运行，暂停）
        /// </summary>
        private UploadStatusEnum UploadStatusEnum
        {
            get
            {
                return uploadStatusEnum;
            }
            set
            {
                uploadStatusEnum = value;
            }
        }


        /// <summary>
        ///     完成
        /// </summary>
        public event InitiateMultipartUploadFinishedEventHandler OnInitiateMultipartUploadFinish;

        /// <summary>
        ///     完成
        /// </summary>
        public event UploadedPartEventHandler OnUploadedPart;
  
        /// <summary>
        ///     完成
        /// </summary>
        public event CompletedPartEventHandler OnUploadCompleted;

        /// <summary>
        ///     故障
        /// </summary>
        public event FaultEventHandler OnFaulted;

        /// <summary>
        ///     创建签名
        /// </summary>
        public event CreateSignatureEventHandler OnCreateSignature;

        /// <summary>
        ///     构造函数
        /// </summary>
        public PutMultipartObjectRequest()
        {
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        public PutMultipartObjectRequest(string bucketName)
            : base(bucketName)
        {
        }

        /// <summary>
        ///     开始
        /// </summary>
        public void Start()
        {
            // Only sets the status; it does not begin an upload.
            uploadStatusEnum = UploadStatusEnum.running;
        }

        /// <summary>
        ///     暂停
        /// </summary>
        public void Pause()
        {
            // While paused, the AsyncUploadPart loop sleeps in 3-second steps before the next
            // part, without advancing.
            uploadStatusEnum = UploadStatusEnum.pause;
        }

        /// <summary>
        ///     停止
        /// </summary>
        public void Stop()
        {
            // The loops in AsyncUploadPart exit at their next status check; a part already being
            // written is cut short.
            UploadStatusEnum = UploadStatusEnum.stop;
        }

        /// <summary>
        ///     异步批量上传文件
        /// </summary>
        /// <param name="sourcePath">文件路径</param>
        /// <param name="serverPath">上传到云服务对应路径</param>
        /// <param name="uploadId">上传ID</param>
        /// <param name="cRound">断点续传的室已上传数量（轮次）</param>
        /// <param name="models">已经上传数据得到的响应结果集(用于断点续传数据集合)</param>
        public void AsyncPutPartObject( string sourcePath, string serverPath, string uploadId = null,int cRound=0,IList<BosUploadPartModel> models=null)
        {
            // This URL is used only to initiate a new upload; part and complete requests build
            // their URLs from HOST directly.
            string targetUri = GetTagetUri(serverPath);
            string filename = Path.GetFileName(sourcePath);
            string uploadIdResult = uploadId;
            // The status is set to running here and again inside AsyncUploadPart, so an earlier
            // Stop or Pause does not carry into a new call.
            uploadStatusEnum = UploadStatusEnum.running;
            //断点续传
            if (!string.IsNullOrWhiteSpace(uploadIdResult) && cRound > 0 && models != null)
            {

                // Resumes at part number cRound + 1, reading from byte offset cRound * PartSize,
                // and appends to the given part list.
                if (!AsyncUploadPart(sourcePath, serverPath, uploadIdResult, cRound, models))
                {
                    uploadStatusEnum = UploadStatusEnum.stop;
                    return;
                }

                // Completion runs only when every part was sent; failures while completing reach
                // callers only through OnFaulted.
                AsyncCompletePartUpload(serverPath, uploadIdResult);
            }
            else
            {
                // A null result means initiation failed and OnFaulted was already raised.
                uploadIdResult = AsyncInitiateMultipartUpload(targetUri, serverPath);
                if (uploadIdResult == null)
                {
                    uploadStatusEnum = UploadStatusEnum.stop;
                    return;
                }
                if (!AsyncUploadPart(sourcePath, serverPath, uploadIdResult, 0, null))
                {
                    uploadStatusEnum = UploadStatusEnum.stop;
                    return;
                }
                AsyncCompletePartUpload(serverPath, uploadIdResult);
            }

            // Whatever the outcome, the status ends as stop, so Pause or Start after this call has
            // no upload to act on.
            uploadStatusEnum = UploadStatusEnum.stop;

        }







        /// <summary>
        ///     异步初始化批量上传
        /// </summary>
        /// <param name="targetUrl">上传网址</param>
        /// <param name="serverPath">文件路径</param>
        private string AsyncInitiateMultipartUpload(string targetUrl, string serverPath)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;

            try
            {
                // The ?uploads query starts a new multipart upload; its canonical form for signing
                // is "uploads=".
                string url = string.Format("{0}?uploads", targetUrl);
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

                DateTime time = DateTime.UtcNow;
                _Method = "POST";
                _ContentType = "application/octet-stream;charset=utf-8";

                httpWebRequest.Host = BceClientConfiguration.HOST;
                httpWebRequest.Date = ServerDateTime;
                httpWebRequest.Method = _Method;
                httpWebRequest.ContentType = _ContentType;
                // No body is sent, and the signed content-length:0 line must match this value.
                httpWebRequest.ContentLength = 0;


                // Here the content type is signed in its URI-encoded form, with the same host
                // header the request carries.
                string signature = CreateSignature(
                    _bucketName + "/" + HttpUtils.normalizePath(serverPath),
                    "uploads=",
                    string.Format("content-length:0\ncontent-type:{0}\nhost:{1}", HttpUtils.UriEncode(_ContentType, true), BceClientConfiguration.HOST));

                httpWebRequest.Headers.Add("Authorization", signature);

                //返回提交结果
                webResponse = httpWebRequest.GetResponse();

                using (StreamReader stream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                {
                    string responseResult = stream.ReadToEnd();

                    var resultObj = (JObject)JsonConvert.DeserializeObject(responseResult);

                    // Subscribers receive the uploadId before the parts are sent, so it can be
                    // stored for a later resume.
                    if (OnInitiateMultipartUploadFinish != null)
                    {
                        var args = new InitiateMultipartUploadFinishedArgs();
                        args.uploadId = resultObj["uploadId"]   .ToString();
                        OnInitiateMultipartUploadFinish(args);                        
                    }
                    return resultObj["uploadId"].ToString();
                }
            }
            catch (WebException ex)
            { 
                // The error body is read and then discarded; only the exception message reaches
                // OnFaulted.
                if (ex.Response != null)
                {
                    Stream responseStream = ex.Response.GetResponseStream();

                    using (StreamReader stream = new StreamReader(responseStream, Encoding.UTF8))
                    {
                        string responseResult = stream.ReadToEnd();

                    }
                }
                // Round 0 and a null uploadId mark a fault during initiation; the caller treats
                // the null return as failure.
                if (OnFaulted != null)
                {
                    var args = new FaultEventHandlerArgs();
                    args.uploadId = null;
                    args.round = 0;
                    args.message = "初始化上传测评失败";
                    var errex = new BaiDuBosException(ex.Message, ex);
                    args.ex = errex;
                    OnFaulted(args);
                }
                return null;
            }
            catch (Exception ex)
            {
                if (OnFaulted != null)
                {
                    var args = new FaultEventHandlerArgs();
                    args.uploadId = null;
                    args.round = 0;
                    args.message = "初始化上传测评失败";
                    var errex = new BaiDuBosException(ex.Message, ex);
                    args.ex = errex;
                    OnFaulted(args);
                }
               
                return null;
            }
            finally
            {
                // Runs in every outcome, releasing whatever request or response was created.
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                    httpWebRequest = null;
                }

                if (webResponse != null)
                {
                    webResponse.Close();
                    webResponse = null;
                }
            }
        }


        /// <summary>
        ///     异步批量上传对象
        /// </summary>
        /// <param name="sourcePath">文件路径</param>
        /// <param name="serverPath">上传到云服务对应路径</param>
        /// <param name="uploadId">上传任务ID</param>
        /// <param name="cRound">断点续传上传轮次（默认为0,所谓轮次为上传分片次（默认上传块小为5M）</param>
        /// <param name="models">已上传的响应结果集（用于断点续传）</param>
        private bool AsyncUploadPart(string sourcePath, string serverPath, string uploadId, int cRound=0, IList<BosUploadPartModel> models = null)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;

            // A non-empty list passed in is used as-is and grows with new parts, so the caller's
            // list ends up holding every part; a null or empty list is replaced by a new one.
            if (models != null && models.Count > 0)
                resultPartModelsModels = models;
            else
                resultPartModelsModels = new List<BosUploadPartModel>();

            var round = cRound;
            uploadStatusEnum = UploadStatusEnum.running;
            //跳转到指定上传位置偏移量
            try
            {
                using (FileStream stream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {


                    //上传对象方法
                    _Method = "PUT";
                    _ContentType = "application/json; charset=utf-8";

                    // Bytes still to send from this round's offset; for a 12,000,000-byte file
                    // resumed at round 1 this is 12,000,000 − 5,242,880 = 6,757,120.
                    long lastpartleng = stream.Length - (long)round * PartSize;

                    var uploadUrl = string.Empty;

                    // Total number of blocks, rounded up: 12,000,000 / 16384 = 732.4, so 733.
                    // Together with currentPoint it forms the progress pair passed to
                    // OnUploadedPart.
                    var handyCount = stream.Length % _blocksize > 0 ? stream.Length / _blocksize + 1 : stream.Length / _blocksize;

                    // Blocks already counted for finished parts, e.g. round 2 gives 2 * 320 = 640;
                    // this is exact only when PartSize is a multiple of _blocksize.
                    var currentPoint = (cRound * (PartSize / _blocksize));

                    // Each pass sends one part; a stop ends the loop with bytes left, which makes
                    // the method return false below.
                    while (lastpartleng > 0 && uploadStatusEnum != UploadStatusEnum.stop)
                    {
                        // Part length is the smaller of PartSize and the remainder; the 6,757,120
                        // bytes above go as 5,242,880 and then 1,514,240.
                        long maxlength = lastpartleng > PartSize ? PartSize : lastpartleng;
                        //暂停3秒在继续执行
                        if (UploadStatusEnum == UploadStatusEnum.pause)
                        {
                            Thread.Sleep(3000);
                            continue;
                        }

                        string urlPrefix = string.Format("http://{0}/{1}/{2}",
                        BceClientConfiguration.HOST,
                        BceClientConfiguration.VERSION,
                        _bucketName);
                        // Part numbers are 1-based, so round 0 sends partNumber=1.
                        uploadUrl = string.Format("{0}/{1}?partNumber={2}&uploadId={3}", urlPrefix, HttpUtils.normalizePath(serverPath), round + 1, uploadId);

                        // Seeking from the file start makes every part begin at round * PartSize,
                        // independent of how much the previous part read.
                        stream.Seek((long)round * PartSize, SeekOrigin.Begin);

                        httpWebRequest = (HttpWebRequest)WebRequest.Create(uploadUrl);

                        DateTime time = DateTime.UtcNow;

                        httpWebRequest.Host = BceClientConfiguration.HOST;
                        httpWebRequest.Date = ServerDateTime;
                        httpWebRequest.Method = _Method;
                        httpWebRequest.ContentType = _ContentType;


                        // The length is declared before writing, so the blocks written below must
                        // add up to exactly maxlength.
                        httpWebRequest.ContentLength = maxlength;

                        // Signs content-length equal to the declared part size and the
                        // partNumber/uploadId query of this part.
                        string signature = CreateUploadPartSignature(serverPath, uploadId, round, (int)maxlength);

                        httpWebRequest.Headers.Add("Authorization", signature);

                        byte[] bytes;

                        int count;

                        try
                        {
                            // A pause lets this part finish, and the next part waits. A stop leaves
                            // the part short of its declared length, so the request fails when the
                            // response is fetched.
                            while (maxlength > 0 && uploadStatusEnum != UploadStatusEnum.stop)
                            {

                                // Buffer size is the smaller of 16384 and the bytes left in this
                                // part, so the last block of a part can be shorter.
                                bytes = new byte[maxlength > _blocksize ? _blocksize : maxlength]; //获取云文件每次读写的大小                          

                                // Read may return fewer bytes than the buffer holds; only count
                                // bytes are written and subtracted.
                                count = stream.Read(bytes, 0, bytes.Length);

                                httpWebRequest.GetRequestStream().Write(bytes, 0, count);

                                maxlength -= count;

                                lastpartleng -= count;

                                // Raised once per block with byteCount set; process is the index
                                // of the block just written, counted across the whole file.
                                if (OnUploadedPart != null)
                                {
                                    var args = new UploadedPartEventHandlerArgs();
                                    args.uploadId = uploadId;
                                    args.round = round;
                                    args.resultPartModelsModels = resultPartModelsModels;
                                    args.process = currentPoint;
                                    args.maxProcess = handyCount;
                                    args.byteCount = count;
                                    OnUploadedPart(args);
                                }

                                currentPoint++;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (OnFaulted != null)
                            {
                                var args = new FaultEventHandlerArgs();
                                args.uploadId = uploadId;
                                args.round = round;
                                args.message = "分段上传文件失败";
                                var errex = new BaiDuBosException(ex.Message, ex);
                                args.ex = errex;
                                OnFaulted(args);
                            }
                            else
                            {
                                throw;
                            }
                        }

                        //返回提交结果
                        webResponse = httpWebRequest.GetResponse();

                       var responseModel = new BosUploadPartModel();
                        responseModel.partNumber = round + 1;
                        // The service returns the ETag in quotes; the quotes are stripped before
                        // it goes into the complete request.
                        responseModel.eTag = webResponse.Headers["Etag"].Replace("\"", "");
                        resultPartModelsModels.Add(responseModel);
                        webResponse.Close();
                        webResponse = null;

                        // round now counts finished parts, so it is also the cRound to pass when
                        // resuming after this point.
                        round++;

                        // Raised once per finished part without byteCount; the part list in args
                        // is what a caller saves for a later resume.
                        if (OnUploadedPart != null)
                        {
                            var args = new UploadedPartEventHandlerArgs();
                            args.uploadId = uploadId;
                            args.round = round;
                            args.process = currentPoint;
                            args.maxProcess = handyCount;
                            args.resultPartModelsModels = resultPartModelsModels;
                            OnUploadedPart(args);
                        }
                    }

                    //上传Upload
                    if (lastpartleng > 0)
                        return false;
                }
                // Returns true only when every part has been sent.
                return true;
            }
            catch (WebException ex)
            {
                // With no OnFaulted handler the exception is rethrown; with one, execution falls
                // through to return false.
                if (OnFaulted != null)
                {
                    FaultEventHandlerArgs args;

                    BaiDuBosException errex;
                    if (ex.Response != null)
                    {
                        using (Stream responseStream = ex.Response.GetResponseStream())
                        {
                            using (var stream = new StreamReader(responseStream))
                            {
                                string responseResult = stream.ReadToEnd();
                            }
                        }
                    }
                    args = new FaultEventHandlerArgs();
                    args.uploadId = uploadId;
                    // round here is the part that failed, or the count of finished parts when the
                    // failure came between parts.
                    args.round = round;
                    args.message = "分段上传文件失败";
                    errex = new BaiDuBosException(ex.Message, ex);
                    args.ex = errex;
                    OnFaulted(args);
                    
                }
                else
                {
                    throw;
                }
            }
            catch (Exception ex)
            {
                if (OnFaulted != null)
                {
                    var args = new FaultEventHandlerArgs();
                    args.uploadId = uploadId;
                    args.round = round;
                    args.message = "分段上传文件失败";
                    var errex = new BaiDuBosException(ex.Message, ex);
                    args.ex = errex;
                    OnFaulted(args);
                    
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                    httpWebRequest = null;
                }

                if (webResponse != null)
                {
                    webResponse.Close();
                    webResponse = null;
                }
            }
            // Reached only after a fault was reported through OnFaulted.
            return false;
        }

        /// <summary>
        ///     异步完成批量上传
        /// </summary>
        /// <param name="serverPath">上传到云服务对应路径</param>
        /// <param name="uploadId">上传ID</param>
        private void AsyncCompletePartUpload(string serverPath, string uploadId)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;
            try
            {
                string urlPrefix = string.Format("http://{0}/{1}/{2}",
                BceClientConfiguration.HOST,
                BceClientConfiguration.VERSION,
               _bucketName);

                // The uploadId query tells the service which multipart upload the part list
                // belongs to.
                string uploadUrl = string.Format("{0}/{1}?uploadId={2}", urlPrefix,
                    HttpUtils.normalizePath(serverPath),
                    uploadId);

                httpWebRequest = (HttpWebRequest)WebRequest.Create(uploadUrl);
                _Method = "POST";//对象上传方法POST
                _ContentType = "application/json";


                DateTime time = DateTime.UtcNow;

                httpWebRequest.Host = BceClientConfiguration.HOST;
                httpWebRequest.Date = ServerDateTime;
                httpWebRequest.Method = _Method;
                httpWebRequest.ContentType = _ContentType;

                //合并POST参数
                BosUploadJsonModel bosUploadJson = new BosUploadJsonModel();
                // Parts are listed in upload order, which is ascending part number because rounds
                // run upward.
                bosUploadJson.parts = resultPartModelsModels.ToArray();

                //序列化JSON
                string responseJsonBody = JsonConvert.SerializeObject(bosUploadJson);


                //对参数进行处理
                byte[] requestJsonBody = Encoding.UTF8.GetBytes(responseJsonBody);

                // The signed content-length is the UTF-8 byte count of the JSON body written
                // below.
                string signature = CreateSignature(
                    _bucketName + "/" + HttpUtils.normalizePath(serverPath),
                    string.Format("uploadId={0}", uploadId),
                    string.Format("content-length:{0}\ncontent-type:{1}\nhost:{2}",
                        requestJsonBody.Length.ToString(),
                        HttpUtils.normalize(_ContentType),
                        BceClientConfiguration.HOST));

                httpWebRequest.Headers.Add("Authorization", signature);
                // The body is written and the stream disposed before GetResponse, so the request
                // is complete when it is sent.
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(requestJsonBody, 0, requestJsonBody.Length);
                }
                //提交结果

                webResponse = httpWebRequest.GetResponse();

                using (var stream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                {
                    string responseResult = stream.ReadToEnd();   
                    var resultObj = (JObject)JsonConvert.DeserializeObject(responseResult);                    
                    if (OnUploadCompleted != null)
                    {                       
                        var args = new CompletedPartEventHandlerArgs();
                        args.uploadId = responseResult;
                        // bucket, key and eTag are read from the JSON reply; a missing field makes
                        // ToString throw, and the catch below reports it.
                        args.bucket = resultObj["bucket"].ToString();
                        args.key= resultObj["key"].ToString();
                        args.eTag = resultObj["eTag"].ToString();
                        OnUploadCompleted(args);
                    }
                }

            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    using (var stream = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        string responseResult = stream.ReadToEnd();

                    }
                }
                // Faults are reported with round 0 and not rethrown, so callers learn of a failed
                // completion only through OnFaulted.
                if (OnFaulted != null)
                {
                    var args = new FaultEventHandlerArgs();
                    args.uploadId = uploadId;
                    args.round = 0;
                    args.message = "合并文件失败";
                    var errex = new BaiDuBosException(ex.Message, ex);
                    args.ex = errex;
                    OnFaulted(args);
                }
            }
            catch (Exception ex)
            {
                if (OnFaulted != null)
                {
                    var args = new FaultEventHandlerArgs();
                    args.uploadId = uploadId;
                    args.round = 0;
                    args.message = "合并文件失败";
                    var errex = new BaiDuBosException(ex.Message, ex);
                    args.ex = errex;
                    OnFaulted(args);
                }
            }
            finally
            {
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                    httpWebRequest = null;
                }

                if (webResponse!=null)
                {
                    webResponse.Close();
                    webResponse = null;
                }
            }
        }

        /// <summary>
        ///     批量上传对象
        /// </summary>
        /// <param name="sourcePath">文件路径</param>
        /// <param name="serverPath">上传到云服务对应路径</param>
        /// <returns>上传任务ID</returns>
        public string PutPartObject(string sourcePath, string serverPath)
        {
            // Blocking path with no events, pause or resume; any failure in the three steps
            // propagates to the caller.
            string targetUri = GetTagetUri(serverPath);
            string filename = Path.GetFileName(sourcePath);

            string uploadId = InitiateMultipartUpload(targetUri, serverPath);

            UploadPart(sourcePath, serverPath, uploadId);

            CompletePartUpload(serverPath, uploadId);
            // Returns the uploadId only after the completion request has succeeded.
            return uploadId;

        }

        /// <summary>
        ///     初始化批量上传
        /// </summary>
        /// <param name="targetUrl">上传网址</param>
        /// <param name="serverPath">文件路径</param>
        private string InitiateMultipartUpload(string targetUrl, string serverPath)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;

            try
            {
                string url = string.Format("{0}?uploads", targetUrl);
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

                DateTime time = DateTime.UtcNow;
                _Method = "POST";
                // This content type differs from the resumable initiation, and the value signed is
                // the one sent.
                _ContentType = "application/json;charset=utf-8";

                httpWebRequest.Host = BceClientConfiguration.HOST;
                httpWebRequest.Date = ServerDateTime;
                httpWebRequest.Method = _Method;
                httpWebRequest.ContentType = _ContentType;
                httpWebRequest.ContentLength = 0;

                string signature = CreateSignature(
                    _bucketName + "/" + HttpUtils.normalizePath(serverPath),
                    "uploads=",
                    string.Format("content-length:0\ncontent-type:{0}\nhost:{1}", HttpUtils.UriEncode(_ContentType, true), BceClientConfiguration.HOST));

                httpWebRequest.Headers.Add("Authorization", signature);

                //返回提交结果
                webResponse = httpWebRequest.GetResponse();
                using (StreamReader stream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
                {
                    string responseResult = stream.ReadToEnd();

                    var resultObj = (JObject)JsonConvert.DeserializeObject(responseResult);

                    return resultObj["uploadId"].ToString();
                }
            }
            catch (WebException ex)
            {
                // The WebException reaches the caller only after the finally block has released
                // the request and response.
                throw ex;
            }
            finally
            {
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                    httpWebRequest = null;
                }

                if (webResponse != null)
                {
                    webResponse.Close();
                    webResponse = null;
                }
            }
        }

        /// <summary>
        ///     批量上传对象
        /// </summary>
        /// <param name="sourcePath">文件路径</param>
        /// <param name="serverPath">上传到云服务对应路径</param>
        /// <param name="uploadId">上传任务ID</param>
        /// <returns>返回uploadMultipartPart请求返回的结果集合,用于合并文件块</returns>
        private IList<BosUploadPartModel> UploadPart(string sourcePath, string serverPath, string uploadId)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;
            // Always starts a fresh list, so earlier part results on the instance are discarded.
            resultPartModelsModels = new List<BosUploadPartModel>();
            //跳转到指定上传位置偏移量
            using (FileStream stream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read))
            {
                int percount = PartSize;
                int round = 0;

                long lastpartleng = stream.Length - (long)round * percount;

                byte[] bytes;

                var uploadUrl = string.Empty;
                //上传对象方法
                _Method = "PUT";
                _ContentType = "application/json; charset=utf-8";
                while (lastpartleng > 0)
                {
                    // The cast to int holds because the value never exceeds PartSize.
                    int maxlength = (int)(lastpartleng > percount ? percount : lastpartleng);

                    // The whole part is held in memory, up to PartSize bytes at a time.
                    bytes = new byte[maxlength];
                    string urlPrefix = string.Format("http://{0}/{1}/{2}",
                        BceClientConfiguration.HOST,
                        BceClientConfiguration.VERSION,
                        _bucketName);
                    uploadUrl = string.Format("{0}/{1}?partNumber={2}&uploadId={3}", urlPrefix, HttpUtils.normalizePath(serverPath), round + 1, uploadId);

                    // Offset of this part: total length minus what remains, e.g. 5,242,880 for the
                    // second part.
                    long currentpoint = stream.Length - lastpartleng;
                    stream.Position = currentpoint;
                    stream.Read(bytes, 0, maxlength);

                    httpWebRequest = (HttpWebRequest)WebRequest.Create(uploadUrl);

                    DateTime time = DateTime.UtcNow;

                    httpWebRequest.Host = BceClientConfiguration.HOST;
                    httpWebRequest.Date = ServerDateTime;
                    httpWebRequest.Method = _Method;
                    httpWebRequest.ContentType = _ContentType;
                    httpWebRequest.ContentLength = bytes.Length;

                    // Signs the same content-length, query and headers the request carries; the
                    // format matches CreateUploadPartSignature.
                    string signature = CreateSignature(
                        _bucketName + "/" + HttpUtils.normalizePath(serverPath),
                        string.Format("partNumber={0}&uploadId={1}", round + 1, uploadId),
                        string.Format("content-length:{0}\ncontent-type:{1}\nhost:{2}",
                            bytes.Length.ToString(),
                            HttpUtils.normalize(_ContentType),
                            BceClientConfiguration.HOST));

                    httpWebRequest.Headers.Add("Authorization", signature);

                    //写入请求体
                    httpWebRequest.GetRequestStream().Write(bytes, 0, bytes.Length);


                    //上传，返回上传结果


                    //提交结果

                    webResponse = httpWebRequest.GetResponse();

                    //获取提交结果

                    //处理存储egtag和partNumber
                    var responseModel = new BosUploadPartModel();
                    responseModel.partNumber = round + 1;
                    responseModel.eTag = webResponse.Headers["Etag"].Replace("\"", "");

                    resultPartModelsModels.Add(responseModel);

                    round++;

                    // Remaining bytes are recomputed from round: 12,000,000 − 3 * 5,242,880 < 0
                    // after the third part, so the loop ends.
                    lastpartleng = stream.Length - (long)round * percount;

                    // On the last part the request and response are closed before leaving the loop.
                    if (lastpartleng <= 0)
                    {
                        httpWebRequest.Abort();
                        httpWebRequest = null;

                        webResponse.Close();
                        webResponse = null;
                        break;
                    }
                    else
                    {
                        httpWebRequest.Abort();
                        httpWebRequest = null;

                        webResponse.Close();
                        webResponse = null;
                    }

                    //上传Upload
                }
            }
            // An empty file sends no parts, and the list stays empty for the completion request.
            return resultPartModelsModels;
        }

        /// <summary>
        ///     完成批量上传
        /// </summary>
        /// <param name="serverPath">上传到云服务对应路径</param>
        /// <param name="uploadId">上传ID</param>
        private bool CompletePartUpload(string serverPath, string uploadId)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;

            string urlPrefix = string.Format("http://{0}/{1}/{2}",
                BceClientConfiguration.HOST,
                BceClientConfiguration.VERSION,
               _bucketName);

            string uploadUrl = string.Format("{0}/{1}?uploadId={2}",urlPrefix,
                HttpUtils.normalizePath(serverPath),
                uploadId);

            httpWebRequest = (HttpWebRequest)WebRequest.Create(uploadUrl);
            _Method = "POST";//对象上传方法POST
            _ContentType = "application/json";
                

            DateTime time = DateTime.UtcNow;

            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = ServerDateTime;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;

            //合并POST参数
            BosUploadJsonModel bosUploadJson = new BosUploadJsonModel();
            // Takes the list filled by UploadPart, so CompletePartUpload must follow UploadPart on
            // the same instance.
            bosUploadJson.parts = resultPartModelsModels.ToArray();

            //序列化JSON
            string responseJsonBody = JsonConvert.SerializeObject(bosUploadJson);

           
            //对参数进行处理
            byte[] requestJsonBody = Encoding.UTF8.GetBytes(responseJsonBody);

            string signature = CreateSignature(
                 _bucketName+ "/" + HttpUtils.normalizePath(serverPath),
                 string.Format("uploadId={0}", uploadId),
                 string.Format("content-length:{0}\ncontent-type:{1}\nhost:{2}",
                     requestJsonBody.Length.ToString(),
                     HttpUtils.normalize(_ContentType),
                     BceClientConfiguration.HOST));

            httpWebRequest.Headers.Add("Authorization", signature);
            using (Stream stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(requestJsonBody, 0, requestJsonBody.Length);
            }

            //提交结果

            webResponse = httpWebRequest.GetResponse();
            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();
            webResponse = null;
            // True means only that GetResponse did not throw.
            return true;

        }


        /// <summary>
        ///     获取创建上传请求包含请求体
        /// </summary>
        /// <param name="upLoadUrl">上传路径包括上传文件名</param>
        /// <param name="bytes">请求体</param>
        private HttpWebRequest CreatePartUploadRequest(string upLoadUrl, byte[] bytes)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(upLoadUrl);

            DateTime time = DateTime.UtcNow;

            httpWebRequest.Host = "bj.bcebos.com";
            httpWebRequest.Date = ServerDateTime;
            httpWebRequest.Method = "PUT";//对象上传方法PUT
            httpWebRequest.ContentType = "application/octet-stream";

            httpWebRequest.ContentLength = bytes.Length;

            //写入请求体
            httpWebRequest.GetRequestStream().Write(bytes, 0, bytes.Length);

            return httpWebRequest;
        }

        /// <summary>
        /// 获取访问Object的默认URL
        /// </summary>
        /// <param name="serverPath">文件路径名称</param>
        /// <returns>Object的默认URL</returns>
        public string GetTagetUri(string serverPath)
        {
            //组合目标地址
            string targetUri = string.Format("{0}/{1}/{2}/{3}", BceClientConfiguration.ENDPOINT
                                                                                , BceClientConfiguration.VERSION
                                                                                , _bucketName
                                                                                , HttpUtils.normalizePath(serverPath));

            // Same URL shape as GetObjectRequest: {ENDPOINT}/{VERSION}/bucket/normalizedPath.
            return targetUri;
        }

        /// <summary>
        ///     重载签名，判断是否是自定义签名
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="queryString">字符串</param>
        /// <param name="headers">头信息</param>
        /// <param name="expiration_in_seconds">过期时间(单位秒)，缺省1800秒</param>
        /// <returns> Authorization认证字符串</returns>
        protected override string CreateSignature(string path, string queryString, string headers, int expiration_in_seconds = 1800)
        {
            //优先使用自定义的密匙
            if (signatureKeyFrom == SignatureKeyFromEnum.custom)
            {
                // With custom keys the base implementation always signs, even when an
                // OnCreateSignature handler is attached.
                return base.CreateSignature(path, queryString, headers, expiration_in_seconds);
            }           
            else
            {
                if (OnCreateSignature != null)
                {
                    // The handler also receives _Method, so each step sets _Method before it
                    // signs.
                    return OnCreateSignature(path, queryString, headers,_Method, expiration_in_seconds);
                }
                else
                {
                   return base.CreateSignature(path, queryString, headers, expiration_in_seconds);
                }
                
            }
        }

        /// <summary>
        ///     生成批量上传一块的authString
        /// </summary>
        /// <param name="serverPath">文件路径</param>
        /// <param name="uploadId">任务ID</param>
        /// <param name="round">轮次</param>
        /// <param name="contentLength">块字节数</param>
        /// <returns>authString</returns>
        private string CreateUploadPartSignature(string serverPath, string uploadId, int round, int contentLength)
        {
            string authStr = string.Empty;
                      
            // The content type comes from the current _ContentType, so this must run after the
            // part request's content type has been set; otherwise the signed header would differ
            // from the one sent.
            authStr = CreateSignature(
                   _bucketName + "/" + HttpUtils.normalizePath(serverPath),
                   string.Format("partNumber={0}&uploadId={1}", round + 1, uploadId),
                   string.Format("content-length:{0}\ncontent-type:{1}\nhost:{2}",
                       contentLength.ToString(),
                       HttpUtils.normalize(_ContentType),
                       BceClientConfiguration.HOST));
        
            return authStr;
        }
    }
}
