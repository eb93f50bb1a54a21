/*
 * Uploads a local file to object storage in numbered parts. An initiate call returns an uploadId,
 * each part is PUT with partNumber and uploadId, and a complete call posts the list of part
 * numbers and ETags. PutPartObject runs InitiateMultipartUpload, UploadPart and CompletePartUpload
 * and lets exceptions escape. AsyncPutPartObject runs the Async variants, reports progress and
 * failures through events, can resume from a given round, and honours Start, Pause and Stop
 * through uploadStatusEnum. Each upload step fills resultPartModelsModels, which the following
 * complete step serializes, so complete must run after upload on the same instance.
 */
using Calnorex.BaiDuBCE;
using Calnorex.BaiDuBCE.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;


namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    ///  一次分块上传Object
    /// </summary>
    [Serializable]
    public class PutMultipartObjectRequest : ObjectRequest
    {
        /// <summary>
        /// 服务器时间
        /// </summary>
        public DateTime ServerDateTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Raised by AsyncInitiateMultipartUpload with the new uploadId, which a caller can keep
        /// and later pass back to AsyncPutPartObject to resume.
        /// </summary>
        public event InitiateMultipartUploadFinishedEventHandler OnInitiateMultipartUploadFinish;
        /// <summary>
        /// Raised by AsyncUploadPart after each block written, with byteCount set. It is raised
        /// again after each part's response, with round already advanced and byteCount left at 0.
        /// </summary>
        public event UploadedPartEventHandler OnUploadedPart;
        /// <summary>
        /// Raised by AsyncCompletePartUpload with bucket, key and eTag taken from the reply.
        /// </summary>
        public event CompletedPartEventHandler OnUploadCompleted;
        /// <summary>
        /// Raised by the Async methods instead of throwing. In AsyncUploadPart, when no handler is
        /// attached, the exception is rethrown instead.
        /// </summary>
        public event FaultEventHandler OnFaulted;
        /// <summary>
        /// Consulted by CreateSignature unless signatureKeyFrom is custom. When a handler is
        /// attached, its return value becomes the Authorization header and the base signer is
        /// skipped.
        /// </summary>
        public event CreateSignatureEventHandler OnCreateSignature;

        public PutMultipartObjectRequest()
        {
        }
        /// <summary>
        /// Part size in bytes (5 MiB = 5,242,880), exposed as PartSize. Resumption seeks to round ×
        /// PartSize, so resuming with a different PartSize than the earlier parts used would start
        /// at another offset.
        /// </summary>
        private int _maxpartsize = 1024 * 1024 * 5;
        /// <summary>
        /// Block size of 16,384 bytes: AsyncUploadPart writes each part in blocks of this size and
        /// counts progress in them. Example: a 12 MiB file has maxProcess 768, and a 5 MiB part is
        /// 320 blocks.
        /// </summary>
        private int _blocksize = 1024 * 16;
        /// <summary>
        /// custom makes CreateSignature use the base signer even when OnCreateSignature has a
        /// handler.
        /// </summary>
        public SignatureKeyFromEnum signatureKeyFrom;
        /// <summary>
        /// Read by AsyncUploadPart's loops. Stop is checked before every block and every part;
        /// pause is checked only before a part.
        /// </summary>
        private UploadStatusEnum uploadStatusEnum;
        /// <summary>
        /// Part numbers and ETags gathered by the upload step and serialized by the complete step.
        /// AsyncUploadPart can adopt a caller's list and append new parts to it.
        /// </summary>
        private IList<BosUploadPartModel> resultPartModelsModels;
        private string nextSignatureStr;
        public int PartSize
        {
            get { return _maxpartsize; }
            set
            {
                _maxpartsize = value;
            }
        }
        /// <summary>
        /// 上传状态
        /// </summary>
        private UploadStatusEnum UploadStatusEnum
        {
            get => uploadStatusEnum;
            set => uploadStatusEnum = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bucketName"></param>
        public PutMultipartObjectRequest(string bucketName) : base(bucketName)
        {
        }   
        /// <summary>
        /// Also resumes a paused AsyncUploadPart, whose loop sleeps in 3-second steps until the
        /// status leaves pause.
        /// </summary>
        public void Start()
        {
            uploadStatusEnum = UploadStatusEnum.running;
        }
         /// <summary>
         /// Takes effect at the start of the next part; the part being written is finished first.
         /// </summary>
         public void Pause()
        {
            uploadStatusEnum = UploadStatusEnum.pause;
        }
         /// <summary>
         /// Ends the block and part loops at their next check. AsyncPutPartObject skips the
         /// complete step whenever AsyncUploadPart returns false.
         /// </summary>
         public void Stop()
        {
            UploadStatusEnum = UploadStatusEnum.stop;
        }
        /// <summary>
        /// Runs on the calling thread until the upload ends; results and failures arrive only
        /// through the events.
        /// </summary>
        public void AsyncPutPartObject(string sourcePath, string serverPath, string uploadId = null, int cRound = 0,IList<BosUploadPartModel> models=null)
        {
            var targetUrl = GetTagetUri(serverPath);
            var serverFileName = Path.GetFileName(sourcePath);
            string _uploadId = uploadId;
            uploadStatusEnum = UploadStatusEnum.running;
            // Resumes only when uploadId is non-blank, cRound > 0 and models is non-null;
            // otherwise a new upload is initiated and every part is sent. Example: resuming a 12
            // MiB file with cRound 2 and 5 MiB parts starts at byte 10,485,760 and sends one 2 MiB
            // part numbered 3.
            if (!string.IsNullOrWhiteSpace(_uploadId) && cRound > 0&&models!=null)
            {
                if (!AsyncUploadPart(sourcePath, serverPath, _uploadId,cRound,models))
                {
                    uploadStatusEnum = UploadStatusEnum.stop;
                    return ;
                }
                // AsyncCompletePartUpload reports its own failures through OnFaulted rather than
                // returning them, so the status becomes stop either way.
                AsyncCompletePartUpload(serverPath, _uploadId);
            }
            else
            {

                // A null uploadId means initiation failed, and OnFaulted, if it has a handler, has
                // already been raised.
                _uploadId = AsyncInitiateMultipartUpload(targetUrl,serverPath);
                if (_uploadId == null)
                {
                    uploadStatusEnum = UploadStatusEnum.stop;
                    return ;
                }
                if(!AsyncUploadPart(sourcePath, serverPath, _uploadId))
                {
                    uploadStatusEnum = UploadStatusEnum.stop;
                    return ;
                }
                AsyncCompletePartUpload(serverPath, _uploadId);
            }
             // Every return from this method leaves the status at stop, including after a
             // successful complete.
             uploadStatusEnum = UploadStatusEnum.stop;
             
        }
        //执行异步请求
        private string AsyncInitiateMultipartUpload(string targetUrl,string serverPath)
        {
            // POSTs to the object URL plus ?uploads with an empty body; the signed query string is
            // "uploads=" and the signed header lines begin with content-length:0. Any failure is
            // reported with round 0 and a null uploadId, and null is returned.
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create($"{targetUrl}?uploads");
                _ = DateTime.UtcNow;
                _Method = "POST";
                // Octet-stream here, while InitiateMultipartUpload uses JSON; each method signs
                // whatever value it sends.
                _ContentType = "application/octet-stream;charset=utf-8";
                httpWebRequest.Host = BceClientConfiguration.HOST;
                // The Date header is ServerDateTime, set to the local time at construction unless
                // reassigned, rather than the current time.
                httpWebRequest.Date = ServerDateTime;
                httpWebRequest.Method = _Method;
                httpWebRequest.ContentType = _ContentType;
                httpWebRequest.ContentLength = 0;
                string authorizationStr = CreateSignature(_bucketName +"/"+HttpUtils.normalizePath(serverPath), "uploads=", $"{"content-length:0"}\n{"content-type:" + HttpUtils.UriEncode(_ContentType, true)}\n{"host:" + BceClientConfiguration.HOST}");
                httpWebRequest.Headers.Add("Authorization", authorizationStr);
                webResponse = httpWebRequest.GetResponse();
                using (StreamReader responseStreamReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    JObject jsonResult = (JObject)JsonConvert.DeserializeObject(responseStreamReader.ReadToEnd());
                    // A reply without uploadId throws inside the try block and is reported through
                    // the general catch.
                    if (OnInitiateMultipartUploadFinish!=null)
                    {
                        var arg = new InitiateMultipartUploadFinishedArgs();
                        arg.uploadId = jsonResult["uploadId"].ToString();
                        OnInitiateMultipartUploadFinish(arg);
                    }
                    return jsonResult["uploadId"].ToString();
                }
            }
            catch (WebException webException)
            {
                // The error body is read and dropped; only the exception reaches OnFaulted.
                if (webException.Response != null)
                {
                    using (StreamReader reader = new StreamReader(webException.Response.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        var results = reader.ReadToEnd();
                    }
                }
                if (OnFaulted != null)
                {
                    var arg = new FaultEventHandlerArgs();
                    arg.uploadId = null;
                    arg.round = 0;
                    arg.message = "初始化上传测评失败";
                    arg.ex = new BaiDuBosException(webException.Message, webException);
                    this.OnFaulted(arg);
                }
                return null;
            }
            catch (Exception ex)
            {
                if (OnFaulted != null)
                {
                    var arg = new FaultEventHandlerArgs();
                    arg.uploadId = null;
                    arg.round = 0;
                    arg.message = "初始化上传测评失败";
                    arg.ex = new BaiDuBosException(ex.Message, ex);
                    this.OnFaulted(arg);
                }
                return null;
            }
            finally
            {
                // Runs on success and on failure, aborting the request and closing the response if
                // they were created.
                if (httpWebRequest!=null)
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
        /// Returns true only when every part is sent. A pause waits before the next part until Start;
        /// a stop ends the loop and returns false, so the caller does not complete.
        /// </summary>
        private bool AsyncUploadPart(string sourcePath, string serverPath, string uploadId,int cRound=0, IList<BosUploadPartModel> models=null)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;
            // A non-empty models list is reused, so the parts it already holds go into the
            // complete request; a null or empty list starts fresh.
            if (models!=null&&models.Count>0)
            {
                resultPartModelsModels = models;
            }
            else
            {
                resultPartModelsModels = new List<BosUploadPartModel>();
            }
            int count = 0;
            byte[] buff;
            int round = cRound;
            uploadStatusEnum = UploadStatusEnum.running;
            try
            {
                using (var fileStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    _Method = "PUT";
                    _ContentType = "application/json; charset=utf-8";
                    // Bytes still to send from the resume point. Example: a 12 MiB file at round 2
                    // with 5 MiB parts leaves 2,097,152.
                    var size = fileStream.Length - (long)round * PartSize;
                    var partSizeInByte = string.Empty;

                    //  算是一种粗略的算法...
                    var maxProcess = fileStream.Length % _blocksize > 0 ? fileStream.Length / _blocksize +1 : fileStream.Length / this._blocksize;
                    // Starting progress on a resume counts every earlier part as
                    // PartSize/_blocksize blocks, 320 per round with the defaults.
                    var process = cRound * (PartSize / _blocksize);
                    // Each pass sends one part. Stop ends the loop at the next check; pause keeps
                    // it spinning without reading.
                    while (size > 0 && uploadStatusEnum != UploadStatusEnum.stop)
                    {
                        // The last part takes whatever remains, for example 2 MiB of a 12 MiB file
                        // after two 5 MiB parts.
                        long currentlyPartSizeInByte = size > PartSize ? PartSize : size;
                        if (this.UploadStatusEnum == UploadStatusEnum.pause)
                        {
                            // Rechecks every 3 seconds without touching the file or the network,
                            // so a paused upload continues with the same part.
                            Thread.Sleep(3000);
                            continue;
                        }
                        var uploadRequestUrl = $"http://{BceClientConfiguration.HOST}/{BceClientConfiguration.VERSION}/{_bucketName}";
                        // The part number is round + 1, so round 0 is sent as part 1.
                        string targetUrl = $"{uploadRequestUrl}/{HttpUtils.normalizePath(serverPath)}?partNumber={round + 1}&uploadId={uploadId}";
                        // Seeking to round × PartSize on each pass makes the file offset depend
                        // only on round, which is what lets an upload resume from cRound.
                        fileStream.Seek((long)round * PartSize, SeekOrigin.Begin);
                        httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
                        DateTime utcNow = DateTime.UtcNow;
                        httpWebRequest.Host = BceClientConfiguration.HOST;
                        httpWebRequest.Date = ServerDateTime;
                        httpWebRequest.Method = _Method;
                        httpWebRequest.ContentType = _ContentType;
                        // The length is fixed before any write, so exactly this many bytes must
                        // follow in the request stream.
                        httpWebRequest.ContentLength = currentlyPartSizeInByte;
                        // The cast to int cannot overflow, because the value never exceeds
                        // PartSize.
                        var authorizationStrb = CreateUploadPartSignature(serverPath, uploadId, round, (int)currentlyPartSizeInByte);

                        httpWebRequest.Headers.Add("Authorization", authorizationStrb);
                        try
                        {
                            // Example: a 5 MiB part goes out as 320 writes of 16,384 bytes, each
                            // followed by an OnUploadedPart event.
                            while (currentlyPartSizeInByte > 0 && uploadStatusEnum != UploadStatusEnum.stop)
                            {
                                buff = new byte[currentlyPartSizeInByte > _blocksize ? _blocksize : currentlyPartSizeInByte];
                                count = fileStream.Read(buff, 0, buff.Length);
                                httpWebRequest.GetRequestStream().Write(buff, 0, count);
                                // Both counters drop by what Read actually returned, so a short
                                // read only adds another pass.
                                currentlyPartSizeInByte -= count;
                                size -= count;
                                if (OnUploadedPart != null)
                                {
                                    var arg = new UploadedPartEventHandlerArgs();
                                    arg.uploadId = uploadId;
                                    arg.round = round;
                                    arg.resultPartModelsModels = this.resultPartModelsModels;
                                    arg.process = process;
                                    arg.maxProcess = maxProcess;
                                    arg.byteCount = count;
                                    this.OnUploadedPart(arg);
                                }
                                process++;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while writing is reported with this part's round, and
                            // execution then continues to GetResponse. With no handler the
                            // exception is rethrown, and the outer catches rethrow it again.
                            if (OnFaulted != null)
                            {
                                var arg = new FaultEventHandlerArgs();
                                arg.uploadId = uploadId;
                                arg.round = round;
                                arg.message = "分段上传文件失败";
                                arg.ex = new BaiDuBosException(ex.Message, ex);
                                this.OnFaulted(arg);
                            }
                            else
                            {
                                throw;
                            }
                        }

                        // The part's ETag header, stripped of quotes, is recorded with its part
                        // number; the complete request lists these.
                        webResponse = httpWebRequest.GetResponse();
                        var bosUploadPartModel = new BosUploadPartModel();
                        bosUploadPartModel.partNumber = round + 1;
                        bosUploadPartModel.eTag = webResponse.Headers["Etag"].Replace("\"", "");
                        webResponse.Close();
                        resultPartModelsModels.Add(bosUploadPartModel);

                        // After a successful part, round is the value to pass as cRound to resume
                        // after it.
                        round++;
                        // This second event per part carries the advanced round and the updated
                        // list, which a caller can save for a resume.
                        if (OnUploadedPart != null)
                        {
                            var arg = new UploadedPartEventHandlerArgs();
                            arg.uploadId = uploadId;
                            arg.round = round;
                            arg.process = process;
                            arg.maxProcess = maxProcess;
                            arg.resultPartModelsModels = this.resultPartModelsModels;
                            this.OnUploadedPart(arg);
                        }
                    }
                }
                // Returns false if Stop was called, even when every byte was sent.
                return uploadStatusEnum != UploadStatusEnum.stop;
            }
            catch (WebException webException)
            {
                // Errors from opening the file or getting a response land here. When a handler is
                // attached, the method continues to the final return false.
                if (OnFaulted!=null)
                {
                    if (webException.Response != null)
                    {
                        using (var stream = webException.Response.GetResponseStream())
                        {

                            using (var reader = new StreamReader(stream))
                            {
                                var results = reader.ReadToEnd();

                            }
                        }
                    }
                    var arg = new FaultEventHandlerArgs();
                    arg.uploadId = uploadId;
                    arg.round = round;
                    arg.message = "分段上传文件失败";
                    arg.ex = new BaiDuBosException(webException.Message, webException);
                    this.OnFaulted(arg);
                }
                else
                {
                    throw;
                }
            }
            catch(Exception ex)
            {
                if (OnFaulted != null)
                {
                    var arg = new FaultEventHandlerArgs();
                    arg.uploadId = uploadId;
                    arg.round = round;
                    arg.message = "分段上传文件失败";
                    arg.ex = new BaiDuBosException(ex.Message, ex);
                    this.OnFaulted(arg);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                if (httpWebRequest!=null)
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
            // Reached only after a failure reported through OnFaulted.
            return false;
        }
        /// <summary>
        /// POSTs the JSON list of recorded parts to the object URL with ?uploadId=… and signs the
        /// exact UTF-8 body length. Success raises OnUploadCompleted and failure raises OnFaulted
        /// with round 0; exceptions are not rethrown.
        /// </summary>
        private void AsyncCompletePartUpload(string serverPath, string uploadId)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;
            try
            {
                var uploadRequestUrl = $"http://{BceClientConfiguration.HOST}/{BceClientConfiguration.VERSION}/{_bucketName}";
                string targetUrl = $"{uploadRequestUrl}/{HttpUtils.normalizePath(serverPath)}?uploadId={uploadId}";
                httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
                _Method = "POST";
                _ContentType = "application/json";
                DateTime utcNow = DateTime.UtcNow;
                httpWebRequest.Host = BceClientConfiguration.HOST;
                httpWebRequest.Date = ServerDateTime;
                httpWebRequest.Method = _Method;
                httpWebRequest.ContentType = _ContentType;
                var bosUploadJsonModel = new BosUploadJsonModel();
                // Parts are listed in the order they were added, which gives ascending part
                // numbers when any resumed models were in order too.
                bosUploadJsonModel.parts = resultPartModelsModels.ToArray();
                var jsonData = JsonConvert.SerializeObject(bosUploadJsonModel);
                //json string to  byte[]  byteArray
                var byteArray = Encoding.UTF8.GetBytes(jsonData);
                var authorizationStr = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), $"uploadId={uploadId}", $"{"content-length:" + byteArray.Length}\n{"content-type:" + HttpUtils.normalize(_ContentType)}\n{"host:" + BceClientConfiguration.HOST}");
                httpWebRequest.Headers.Add("Authorization", authorizationStr);
                // Disposing the request stream before GetResponse ends the body.
                using (var stream =httpWebRequest.GetRequestStream())
                {
                    stream.Write(byteArray,0,byteArray.Length);
                }
                webResponse = httpWebRequest.GetResponse();
                using (var responseStreamReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    var resultStr = responseStreamReader.ReadToEnd();
                    JObject jsonResult = (JObject)JsonConvert.DeserializeObject(resultStr);
                    if (OnUploadCompleted != null)
                    {
                        var arg = new CompletedPartEventHandlerArgs();
                        // This field receives the full reply text; the id itself is the uploadId
                        // parameter.
                        arg.uploadId = resultStr;
                        arg.bucket = jsonResult["bucket"].ToString();
                        arg.key = jsonResult["key"].ToString();
                        arg.eTag = jsonResult["eTag"].ToString();
                        this.OnUploadCompleted(arg);
                    }
                }

                 return ;
            }
            catch (WebException webException)
            {
                if (webException.Response != null)
                {
                    using (StreamReader reader = new StreamReader(webException.Response.GetResponseStream()))
                    {
                        var results = reader.ReadToEnd();

                    }
                }
                if (OnFaulted != null)
                {
                    var arg = new FaultEventHandlerArgs();
                    arg.uploadId = uploadId;
                    arg.round = 0;
                    arg.message = "合并文件失败";
                    arg.ex = new BaiDuBosException(webException.Message, webException);
                    this.OnFaulted(arg);
                }
               
            }
            catch(Exception ex)
            {
                if (OnFaulted != null)
                {
                    var arg = new FaultEventHandlerArgs();
                    arg.uploadId = uploadId;
                    arg.round = 0;
                    arg.message = "合并文件失败";
                    arg.ex = new BaiDuBosException(ex.Message, ex);
                    this.OnFaulted(arg);
                }
            }
            finally
            {
                if (httpWebRequest!=null)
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
        /// Synchronous path with no events or status checks: any WebException or I/O error reaches
        /// the caller, and the returned uploadId names the finished upload.
        /// </summary>
        public string PutPartObject(string sourcePath, string serverPath)
        {
            var targetUrl = GetTagetUri(serverPath);
            var serverFileName = Path.GetFileName(sourcePath);
            string _uploadId = InitiateMultipartUpload(targetUrl, serverPath);
            UploadPart(sourcePath, serverPath, _uploadId);

            CompletePartUpload(serverPath, _uploadId);
            return _uploadId;

        }
        /// <summary>
        /// Same request as AsyncInitiateMultipartUpload except for a JSON content type; it raises
        /// no events and rethrows the WebException.
        /// </summary>
        private string InitiateMultipartUpload(string targetUrl,string serverPath)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create($"{targetUrl}?uploads");
                _ = DateTime.UtcNow;
                _Method = "POST";
                _ContentType = "application/json;charset=utf-8";
                httpWebRequest.Host = BceClientConfiguration.HOST;
                httpWebRequest.Date = ServerDateTime;
                httpWebRequest.Method = _Method;
                httpWebRequest.ContentType = _ContentType;
                httpWebRequest.ContentLength = 0;
                var authorizationStr = CreateSignature(_bucketName +"/"+ HttpUtils.normalizePath(serverPath), "uploads=", $"{ "content-length:0"}\n{"content-type:"+ HttpUtils.UriEncode(_ContentType, true)}\n{"host:" + BceClientConfiguration.HOST}");
                httpWebRequest.Headers.Add("Authorization", authorizationStr);
                webResponse = httpWebRequest.GetResponse();
                using (StreamReader responseStreamReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    JObject jsonResult = (JObject)JsonConvert.DeserializeObject(responseStreamReader.ReadToEnd());
                    return jsonResult["uploadId"].ToString();
                }
            }
            catch (WebException webException)
            {
                throw webException;
            }
            finally
            {
                if (httpWebRequest!=null)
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
        private IList<BosUploadPartModel> UploadPart(string sourcePath, string serverPath, string uploadId)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;
            // Starts a new list every time, so this path cannot resume.
            resultPartModelsModels = new List<BosUploadPartModel>();
            using (var fileStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read))
            {
                int defaultPartSizeInByte = this.PartSize;
                int round = 0;
                var size = fileStream.Length - (long)round * defaultPartSizeInByte;
                var partSizeInByte = string.Empty;
                _Method = "PUT";
                _ContentType = "application/json; charset=utf-8";
                while (size > 0)
                {
                    // The cast cannot overflow, because the value never exceeds PartSize.
                    int currentlyPartSizeInByte = (int)(size > defaultPartSizeInByte ? defaultPartSizeInByte : size);

                    // Each part is read whole into memory: up to PartSize bytes, 5 MiB by default.
                    byte[] bytes = new byte[currentlyPartSizeInByte];
                    var uploadRequestUrl = $"http://{BceClientConfiguration.HOST}/{BceClientConfiguration.VERSION}/{_bucketName}";
                    string targetUrl = $"{uploadRequestUrl}/{HttpUtils.normalizePath(serverPath)}?partNumber={round + 1}&uploadId={uploadId}";
                    // The offset is file length minus the remaining size, i.e. round × PartSize.
                    // Example: a 12 MiB file after two parts has size 2 MiB and offset 10 MiB.
                    var offset = fileStream.Length - size;

                    fileStream.Position = offset;
                    fileStream.Read(bytes,0,currentlyPartSizeInByte);

                    httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
                    DateTime utcNow = DateTime.UtcNow;
                    httpWebRequest.Host = BceClientConfiguration.HOST;
                    httpWebRequest.Date = ServerDateTime;
                    httpWebRequest.Method = _Method;
                    httpWebRequest.ContentType = _ContentType;
                    httpWebRequest.ContentLength = bytes.Length;
                    // Signs partNumber and uploadId as the query string together with the length,
                    // the normalized content type and the host, matching CreateUploadPartSignature
                    // on the async path.
                    var authorizationStr = CreateSignature(_bucketName +"/"+HttpUtils.normalizePath(serverPath), $"partNumber={round + 1}&uploadId={uploadId}", $"{"content-length:" + bytes.Length}\n{"content-type:" + HttpUtils.normalize(_ContentType)}\n{ "host:" + BceClientConfiguration.HOST}");
                    httpWebRequest.Headers.Add("Authorization", authorizationStr);

                    httpWebRequest.GetRequestStream().Write(bytes, 0, bytes.Length);

                    webResponse = httpWebRequest.GetResponse();

                    var bosUploadPartModel = new BosUploadPartModel();
                    bosUploadPartModel.partNumber = round + 1;
                    bosUploadPartModel.eTag = webResponse.Headers["Etag"].Replace("\"", "");
                    resultPartModelsModels.Add(bosUploadPartModel);

                    round++;
                    // Recomputed from round rather than decremented. Example: 12 MiB with 5 MiB
                    // parts gives 7 MiB, then 2 MiB, then -3 MiB, which ends the loop after three
                    // parts.
                    size = fileStream.Length - (long)round * defaultPartSizeInByte;

                    httpWebRequest.Abort();
                    httpWebRequest = null;
                    webResponse.Close();
                    webResponse = null;
                }
            }
            return resultPartModelsModels;
        }
        /// <summary>
        /// Posts the same part list as the async complete call and returns true once a response
        /// arrives. An error status shows up as a WebException from GetResponse rather than as
        /// false.
        /// </summary>
        private bool CompletePartUpload(string serverPath, string uploadId)
        {
            HttpWebRequest httpWebRequest = null;
            WebResponse webResponse = null;

            var uploadRequestUrl = $"http://{BceClientConfiguration.HOST}/{BceClientConfiguration.VERSION}/{_bucketName}";
            string targetUrl = $"{uploadRequestUrl}/{HttpUtils.normalizePath(serverPath)}?uploadId={uploadId}";
            httpWebRequest = (HttpWebRequest)WebRequest.Create(targetUrl);
            _Method = "POST";
            _ContentType = "application/json";
            DateTime utcNow = DateTime.UtcNow;
            httpWebRequest.Host = BceClientConfiguration.HOST;
            httpWebRequest.Date = ServerDateTime;
            httpWebRequest.Method = _Method;
            httpWebRequest.ContentType = _ContentType;
            var bosUploadJsonModel = new BosUploadJsonModel();
            bosUploadJsonModel.parts = resultPartModelsModels.ToArray();
            var jsonData = JsonConvert.SerializeObject(bosUploadJsonModel);
            //json string to  byte[]  byteArray
            var byteArray = Encoding.UTF8.GetBytes(jsonData);
            var authorizationStr = CreateSignature(_bucketName + "/" + HttpUtils.normalizePath(serverPath), $"uploadId={uploadId}", $"{"content-length:" + byteArray.Length}\n{"content-type:" + HttpUtils.normalize(_ContentType)}\n{"host:" + BceClientConfiguration.HOST}");
            httpWebRequest.Headers.Add("Authorization", authorizationStr);
            using (var stream = httpWebRequest.GetRequestStream())
            {
                stream.Write(byteArray, 0, byteArray.Length);
            }
            webResponse = httpWebRequest.GetResponse();
            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();
            webResponse = null;
            return true;
        }
        /// <summary>
        /// Creates a PUT with octet-stream type and writes the whole array to the body before
        /// returning, so headers can no longer be changed on the returned request.
        /// </summary>
        private HttpWebRequest CreatePartUploadRequest(string upLoadUrl, byte[] bytes)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(upLoadUrl);
            DateTime utcNow = DateTime.UtcNow;
            httpWebRequest.Host = "bj.bcebos.com";
            httpWebRequest.Date = ServerDateTime;
            httpWebRequest.Method = "PUT";
            httpWebRequest.ContentType = "application/octet-stream";
            httpWebRequest.ContentLength = bytes.Length;
            httpWebRequest.GetRequestStream().Write(bytes, 0, bytes.Length);
            return httpWebRequest;
        }

        /// <summary>
        /// 获取最终请求Url
        /// </summary>
        /// <param name="serverPath"></param>
        /// <returns></returns>
        public string GetTagetUri(string serverPath)
        {
            return $"{BceClientConfiguration.ENDPOINT}/{BceClientConfiguration.VERSION}/{_bucketName}/{HttpUtils.normalizePath(serverPath)}";
        }
        /// <summary>
        /// The current _Method is passed to an OnCreateSignature handler, so each caller sets
        /// _Method before signing. Every request built in this class does so.
        /// </summary>
        protected override String CreateSignature(String path, String queryString, String headers, int expiration_in_seconds=1800)
        {
            // custom takes priority over any attached OnCreateSignature handler.
            if (signatureKeyFrom == SignatureKeyFromEnum.custom)
            {
                return base.CreateSignature(path, queryString, headers, expiration_in_seconds);
            }
            if (OnCreateSignature!=null)
            {
                // The handler's string is used as is, with the path, query string, header lines
                // and expiry it is given.
                return OnCreateSignature(path, queryString, headers,_Method, expiration_in_seconds);
            }
            // With no handler attached, signing falls back to the base implementation.
            return base.CreateSignature(path, queryString, headers, expiration_in_seconds);
        }
        private string CreateUploadPartSignature(string serverPath, string uploadId, int round, int contentLength)
        {
            var partSizeInByte = string.Empty;
            // Example: round 0 with uploadId u signs the query partNumber=1&uploadId=u.
            // contentLength is the part's byte count, and _ContentType is the part type set by
            // AsyncUploadPart.
            return CreateSignature(_bucketName +"/"+ HttpUtils.normalizePath(serverPath), $"partNumber={round + 1}&uploadId={uploadId}", $"{"content-length:" + contentLength}\n{"content-type:" + HttpUtils.normalize(_ContentType)}\n{"host:" + BceClientConfiguration.HOST}");
        }
    }
    /// <summary>
    /// 初始化分段上传任务完成
    /// </summary>
    public class InitiateMultipartUploadFinishedArgs: EventArgs
    {
        /// <summary>
        /// The id that the part and complete requests need, and that AsyncPutPartObject accepts
        /// back for a resume.
        /// </summary>
        public string uploadId;
        public BaiDuBosException ex;
    }
    /// <summary>
    /// 分段上传文件事件
    /// </summary>
    [Serializable]
    public class UploadedPartEventHandlerArgs : EventArgs
    {
        public string uploadId;
        /// <summary>
        /// 轮次
        /// </summary>
        public int round;
        /// <summary>
        /// 返回进度
        /// </summary>
        public long process;
        /// <summary>
        /// 最大进度
        /// </summary>
        public long maxProcess;
        /// <summary>
        /// 最后上传大小
        /// </summary>
        public long byteCount;
        /// <summary>
        /// 文件信息
        /// </summary>
        public IList<BosUploadPartModel> resultPartModelsModels;
    }
    /// <summary>
    /// 完成分段上传
    /// </summary>
    [Serializable]
    public class CompletedPartEventHandlerArgs : EventArgs
    {
        public string uploadId;
        /// <summary>
        /// Bucket名称
        /// </summary>
        public string bucket;
        /// <summary>
        /// Object名称
        /// </summary>
        public string key;
        /// <summary>
        /// Object资源的Etag值
        /// </summary>
        public string eTag;
    }
    /// <summary>
    /// 每次操作都有可能出现异常
    /// </summary>
    [Serializable]
    public class FaultEventHandlerArgs : EventArgs
    {
        public string uploadId;
        /// <summary>
        /// Zero-based index of the failing part in AsyncUploadPart, and 0 for initiate and complete
        /// failures.
        /// </summary>
        public int round;
        /// <summary>
        /// A fixed text for each step: initiate, part upload or merge.
        /// </summary>
        public string message;
        public BaiDuBosException ex;
    }
}
