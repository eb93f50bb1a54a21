/*
 * Uploads a local resource file to a Baidu BOS bucket in parts, then registers its record through
 * a web API, reporting progress, speed and status to bound views. Start drives the flow: it
 * launches a background loop that turns byte counts into speed and remaining time, snapshots this
 * object to a .model cache file, asks the server for the storage name, starts the multipart
 * transfer and finally posts the record. Part callbacks update Process and RemainingByte and write
 * a .dat resume file whenever a new round appears. LoadCache reads that file so a later upload can
 * continue from the saved upload id and parts. IsUploaded is the shared flag that stops the speed
 * loop.
 */
using ICSharpCode.SharpZipLib.Zip;
using veldaza.ResLibrary.Control;
using veldaza.DallaVel.WPF.Command;
using Calnorex.BaiDuBCE;
using Calnorex.BaiDuBCE.Model;
using Serializer = ssk.Serializer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using RelayCommand = GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>;

namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// 上传的课件对象
    /// </summary>
    [Serializable]
    public class VECResourcesUpload : VECResourcesInfo
    {
        /// <summary>
        /// 线程锁定对象
        /// </summary>
        private readonly object m_eventLock = new object();

        /// <summary>
        /// Leaves both cache paths as empty strings; only the copying constructor sets them.
        /// </summary>
        public VECResourcesUpload()
        {
            
        }

        /// <summary>
        /// Copies the listed properties from info and derives both cache file paths from Name, so
        /// two uploads with the same Name share the same .dat and .model files.
        /// </summary>
        public VECResourcesUpload(VECResourcesInfo info,string LocalPicturePath)
            : this()
        {
            CreateTime = info.CreateTime;
            Creator = info.Creator;
            EnterpriseId = info.EnterpriseId;
            FileAttr = info.FileAttr;
            FileName = info.FileName;
            Id = info.Id;
            IsDel = info.IsDel;
            IsPublish = info.IsPublish;
            MajorId = info.MajorId;
            MajorId2 = info.MajorId2;
            Name = info.Name;
            PaidBy = info.PaidBy;//课件分类（1免费，2众筹）
            this.LocalPicturePath = LocalPicturePath;
            PicturePath = info.PicturePath;
            Price = info.Price;
            ResType = info.ResType;
            // The source's ServerPath becomes the local file path that Start checks with
            // File.Exists and then uploads.
            LocalResPath = info.ServerPath;
            ShortIntroduction = info.ShortIntroduction;
            Size = info.Size;
            sourcestaus = info.sourcestaus;
            TaskId = info.TaskId;
            Type = info.Type;
            UpdateTime = info.UpdateTime;
            UploadState = info.UploadState;
            // With Name "lesson1" the paths are appCachePath\lesson1.dat for resume data and
            // appCachePath\lesson1.model for the serialized object.
            _CacheFilePath = Globals.appCachePath + "\\" + this.Name + ".dat";
            _CacheModelPath = Globals.appCachePath + "\\" + this.Name + ".model";
        }
        /// <summary>
        /// 进度改变事件
        /// </summary>
        [field: NonSerialized]
        public event EventHandler Uploading;
        /// <summary>
        /// 课件上传状态改变事件
        /// </summary>
        [field: NonSerialized]
        public event EventHandler UploadStatusChanged;

        [field: NonSerialized]
        private event Globals.OnEvented _Deleted;
        /// <summary>
        /// Accepts at most one subscriber. Add is ignored while a handler is already attached,
        /// remove does nothing when none is attached, and both run under m_eventLock.
        /// </summary>
        public event Globals.OnEvented Deleted
        {
            add
            {
                lock (m_eventLock)
                {
                    // A second subscription is dropped silently, so only the first handler is
                    // called by DeleteCmd.
                    if (this._Deleted != null) return;
                    this._Deleted += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    if (this._Deleted == null) return;
                    this._Deleted -= value;
                }
            }
        }

        /// <summary>
        /// 上传课件的相对路径
        /// </summary>
        private string _LocalResPath = string.Empty;
        public string LocalResPath
        {
            get { return _LocalResPath; }
            set { _LocalResPath = value; }
        }
        /// <summary>
        /// 上传课件的相对路径
        /// </summary>
        private string _LocalPicturePath = string.Empty;
        public string LocalPicturePath
        {
            get { return _LocalPicturePath; }
            set { _LocalPicturePath = value; }
        }

        /// <summary>
        /// The .dat file holds the CacheModel used to resume parts; the .model file holds the
        /// binary snapshot of this object written by Start.
        /// </summary>
        string _CacheFilePath = "";
        string _CacheModelPath = "";

        /// <summary>
        /// Stop condition of the UpdateMath loop. It is set by Start's catch blocks, by a
        /// successful model upload and by the completion callback.
        /// </summary>
        private bool IsUploaded = false;

        //上传工具
        PutMultipartObjectRequest putmultipartobjectrequest;

        //文件上传好比例
        private double _Process;
        public double Process
        {
            get { return _Process; }
            set { _Process = value; NotifyPropertyChanged("Process"); }
        }

        private long _UploadSpeed = 0;//上传速度
        public long UploadSpeed
        {
            get { return _UploadSpeed; }
            set { _UploadSpeed = value; NotifyPropertyChanged("UploadSpeed"); }
        }
        /// <summary>
        /// Bytes reported by part callbacks since UpdateMath's last pass. The loop reads and zeroes
        /// it about once a second, so the value it copies works as bytes per second.
        /// </summary>
        long UploadStepCount = 0;//上传增量

        //上传剩余时间
        private TimeSpan _RemainingTime;

        /// <summary>
        /// 上传速度在独立线程内计算
        /// </summary>
        private void UpdateMath()
        {
            // Runs on the thread started by Start and repeats about once per second until
            // IsUploaded becomes true.
            do
            {
                // Any exception from the estimate is swallowed, so the loop keeps running until
                // the upload ends.
                try
                {
                    UploadSpeed = UploadStepCount;
                    if (UploadSpeed > 0)
                    {
                        // Seconds left are the remaining bytes divided by the last second's bytes.
                        // For example, 146800640 remaining at 2097152 per second gives 70 seconds.
                        // When the speed is zero, the previous estimate is kept.
                        RemainingTime = new TimeSpan(0, 0, 0, (int)(RemainingByte / UploadSpeed));
                    }
                    UploadStepCount = 0;
                }
                catch { }
                Thread.Sleep(1000);
            }
            while (!IsUploaded);
        }

        public TimeSpan RemainingTime
        {
            get { return _RemainingTime; }
            set { _RemainingTime = value; NotifyPropertyChanged("RemainingTime"); }
        }

        //剩余的课件对象大小
        private long _RemainingByte;
        public long RemainingByte
        {
            get { return _RemainingByte; }
            set { _RemainingByte = value; NotifyPropertyChanged("RemainingByte"); }
        }

        //当前上传状态
        private UploadStatus _CurrentUploadStatus;
        public UploadStatus CurrentUploadStatus
        {
            get { return _CurrentUploadStatus; }
            set { _CurrentUploadStatus = value; NotifyPropertyChanged("CurrentUploadStatus"); }
        }

        private string _Status;

        /// <summary>
        /// 上传的状态
        /// </summary>
        public string Status
        {
            get { return _Status; }
            set { _Status = value; NotifyPropertyChanged("Status"); }
        }


        /// <summary>
        /// 开始上传方法
        /// </summary>
        public void Start()
        {
            //初始化赋值
            this.IsUploaded = false;

            // The speed loop starts before any file work and ends only when IsUploaded turns true.
            Thread trdUpdateMath = new Thread(new ThreadStart(UpdateMath));
            trdUpdateMath.Start();

            // Writes a fresh snapshot of this object before uploading. It is deleted only after
            // UploadModel succeeds, so it stays behind after a failure.
            byte[] data = Serializer.Binary.BinarySerialize(this);
            if (File.Exists(_CacheModelPath)) File.Delete(_CacheModelPath);
            File.WriteAllBytes(_CacheModelPath, data);

            try
            {
                //zip上传
                if (File.Exists(this.LocalResPath))
                {
                    this.Status = "上传素材";
                    //获取服务器端的资源保存路径
                    this.ServerPath = this.UploadResource(BosHelper.BUCKETNAME, Globals.WebApiAddress+ "api/PublicApi/GetVECBosResourcesServerPath?fileName=" + System.IO.Path.GetFileName(this.LocalResPath) + "&ResType=" + this.ResType, this.LocalResPath);
                    // FileName becomes the last segment of the server name, so "res/abc.zip" gives
                    // "abc.zip". With no slash, LastIndexOf returns -1 and the whole name is kept.
                    FileName = this.ServerPath.Substring(this.ServerPath.LastIndexOf("/") + 1);
                    // OnFaulted may already have set Faulted by the time UploadResource returns;
                    // in that case the status text becomes the exception message.
                    if (this.CurrentUploadStatus == UploadStatus.Faulted) throw new InvalidOperationException(this.Status);
                }
                else { this.Status = "无法找到素材。"; throw new ArgumentNullException(this.Status); }
                this.Status = "上传数据";
                // Posts this object's inherited fields, including the ServerPath and FileName just
                // set.
                if (this.UploadModel(this))
                {
                    if (File.Exists(_CacheModelPath)) File.Delete(_CacheModelPath);
                    if (File.Exists(_CacheFilePath)) File.Delete(_CacheFilePath);
                    //保存对象
                    this.IsUploaded = true;
                    this.CurrentUploadStatus = UploadStatus.Complete;
                }
                // This text is set even when UploadModel returns false. In that case
                // CurrentUploadStatus is not set to Complete and the cache files remain.
                this.Status = "上传成功";
            }
            catch (WebException exp)
            {
                // Setting IsUploaded stops the speed thread before the exception is rethrown.
                this.IsUploaded = true;
                this.CurrentUploadStatus = UploadStatus.Faulted;
                try
                {
                    // Reads the server's error body for the log. If there is no response or
                    // reading fails, the inner catch ignores it and only the rethrow remains.
                    string a = new System.IO.StreamReader(exp.Response.GetResponseStream()).ReadToEnd();
                    Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", "上传素材：" + a, exp.StackTrace));
                }
                catch { }
                throw;
            }
            catch (Exception ex)
            {
                this.IsUploaded = true;
                this.CurrentUploadStatus = UploadStatus.Faulted;
                Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace));
                throw;
            }
        }
        /// <summary>
        /// 暂停上传
        /// </summary>
        public void Pause()
        {
            // Does nothing until UploadResource has created the transfer object.
            if (putmultipartobjectrequest != null)
            {
                this.CurrentUploadStatus = UploadStatus.Pause;
                this.putmultipartobjectrequest.Pause();
            }
        }
        /// <summary>
        /// 等待上传
        /// </summary>
        public void Wait()
        {
            // Only changes the shown status; no transfer call is made.
            this.CurrentUploadStatus = UploadStatus.Wait;
        }
        /// <summary>
        /// 中断上传
        /// </summary>
        public void Abort()
        {
            // Marks the upload Faulted without calling the transfer object or stopping the speed
            // loop.
            this.CurrentUploadStatus = UploadStatus.Faulted;
        }
        /// <summary>
        /// 上传资料课件
        /// </summary>
        /// <param name="Command">WCF命令</param>
        /// <param name="localPath">本地Zip文件路径</param>
        private string UploadResource(string BucketName, string Command, string localPath)
        {
            //获取服务器端的资源保存路径
            string serverName = string.Empty;//上传文件到服务器上的名称

            string uri = string.Format(Command);
            DateTime beforDate = DateTime.Now;

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "GET";
            httpWebRequest.ContentType = "application/json; charset=utf-8";
            WebResponse webResponse = httpWebRequest.GetResponse();
            using (Stream res = webResponse.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(res))
                {
                    // The server answers with a quoted Base64 string. The quotes are stripped, and
                    // the decoded UTF-8 text is the object name under which the file is stored in
                    // the bucket.
                    byte[] array = Convert.FromBase64String(reader.ReadToEnd().Replace("\"", ""));
                    serverName = Encoding.UTF8.GetString(array);
                }
            }
            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();

            DateTime afterDate = DateTime.Now;

            // Logs the start time, end time and duration in seconds of the name request, together
            // with its URL.
            Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}",
                    beforDate.ToString("yyyy-MM-dd HH:mm:ss fff"),
                   afterDate.ToString("yyyy-MM-dd HH:mm:ss fff"),
                   (afterDate - beforDate).TotalSeconds,
                   uri));

            // Parts are 20971520 bytes (20 × 1024 × 1024), so a 50 MB file goes up as two full
            // parts and one of 10 MB.
            putmultipartobjectrequest = new PutMultipartObjectRequest(BucketName);
            //每块大小20M（最大20MB，最小100KB）
            putmultipartobjectrequest.PartSize = 20971520;
            // Signing is taken from the server side; the OnCreateSignature handler wired below
            // fetches each signature from the web API.
            putmultipartobjectrequest.signatureKeyFrom = SignatureKeyFromEnum.SERVER;
            putmultipartobjectrequest.OnInitiateMultipartUploadFinish += new InitiateMultipartUploadFinishedEventHandler(Putmultipartobjectrequest_OnInitiateMultipartUploadFinish);
            putmultipartobjectrequest.OnUploadedPart += new UploadedPartEventHandler(Putmultipartobjectrequest_OnUploadedPart);
            putmultipartobjectrequest.OnUploadCompleted += new CompletedPartEventHandler(Putmultipartobjectrequest_OnUploadCompleted);
            putmultipartobjectrequest.OnCreateSignature += new CreateSignatureEventHandler(Putmultipartobjectrequest_OnCreateSignature);
            putmultipartobjectrequest.OnFaulted += new FaultEventHandler(Putmultipartobjectrequest_OnFaulted);

            //通过传过来的服务器保存路径获取我们的Uri地址
            this.Url = putmultipartobjectrequest.GetTagetUri(serverName);

            // With a resume file, the saved upload id, round and finished parts are passed so the
            // transfer continues. Without one, it starts from round 0 with no id.
            CacheModel cacheModel = this.LoadCache();
            if (cacheModel != null)
            {
                putmultipartobjectrequest.AsyncPutPartObject(localPath, serverName, cacheModel.Key, cacheModel.Round, cacheModel.List);
            }
            else
            {
                putmultipartobjectrequest.AsyncPutPartObject(localPath, serverName, null, 0, null);
            }

            // Returns the storage name; progress, completion and faults arrive through the
            // handlers wired above.
            return serverName;
        }

        private CacheModel LoadCache()
        {
            if (File.Exists(_CacheFilePath))
            {
                // A file that does not deserialize to a CacheModel yields null, the same as no
                // file.
                CacheModel model = Serializer.Binary.BinaryDeserialize(File.ReadAllBytes(_CacheFilePath)) as CacheModel;
                if (model != null) return model;
            }
            return null;
        }
        /// <summary>
        /// Resume record written by the part callback. Key holds the upload id, Round the last
        /// round seen, and List the part results handed back to AsyncPutPartObject.
        /// </summary>
        [Serializable]
        public class CacheModel
        {
            public string Key { get; set; }
            public int Round { get; set; }
            public IList<BosUploadPartModel> List { get; set; }
        }
        //出现错误事件
        private void Putmultipartobjectrequest_OnFaulted(FaultEventHandlerArgs args)
        {
            Console.WriteLine(args.message);
            // Start checks this status after UploadResource returns and throws with the status
            // text.
            this.CurrentUploadStatus = UploadStatus.Faulted;
            this.Status = "上传错误";
        }

        /// <summary>
        /// Last round seen by the part callback, so the resume file is written once per new round
        /// rather than for every part.
        /// </summary>
        int _current_round = 0;
        //已经上传部分事件
        private void Putmultipartobjectrequest_OnUploadedPart(UploadedPartEventHandlerArgs args)
        {
            // Process is a 0–1 fraction; for example, part 3 of 10 gives 0.3.
            this.Process = (double)args.process / args.maxProcess;
            UploadStepCount += args.byteCount;
            // Estimates the remaining bytes as if every outstanding part were as large as this
            // one: 20971520 bytes with 7 parts left gives 146800640.
            RemainingByte = args.byteCount * (args.maxProcess - args.process);
            // Round 0 is never saved; the file is replaced only when the round number changes.
            if (args.round > 0 && _current_round != args.round)
            {
                //保存断点续存对象
                byte[] data = Serializer.Binary.BinarySerialize(
                    new CacheModel() { Key = args.uploadId, Round = args.round, List = args.resultPartModelsModels });
                if (File.Exists(_CacheFilePath)) File.Delete(_CacheFilePath);
                File.WriteAllBytes(_CacheFilePath, data);
            }

            // Listeners receive the library's part arguments as the EventArgs.
            if (Uploading != null) { Uploading(this, args); }

            // Updated after the save check, so the comparison above sees the previous callback's
            // round.
            _current_round = args.round;
        }

        //启动上传的时候挂起的事件
        private void Putmultipartobjectrequest_OnInitiateMultipartUploadFinish(InitiateMultipartUploadFinishedArgs args)
        {
            Console.WriteLine("上传开始:" + args.uploadId);
        }

        //上传完成触发事件
        private void Putmultipartobjectrequest_OnUploadCompleted(CompletedPartEventHandlerArgs args)
        {
            // Fills the progress bar and ends the speed loop. It does not change
            // CurrentUploadStatus, which Start sets to Complete after UploadModel succeeds.
            this.Process = 1;
            this.IsUploaded = true;
        }
        /// <summary>
        /// 当请求百度BOS对象需要生成签名时
        /// </summary>
        /// <param name="path"></param>
        /// <param name="queryString"></param>
        /// <param name="headers"></param>
        /// <param name="httpMethod"></param>
        /// <param name="expiration_in_seconds"></param>
        /// <returns></returns>
        private string Putmultipartobjectrequest_OnCreateSignature(string path, string queryString, string headers, string httpMethod, int expiration_in_seconds = 1800)
        {
            // Placeholders are out of argument order: {3} takes expiration_in_seconds and {4}
            // takes httpMethod, so each value lands in its named query parameter. The path,
            // queryString and headers pass through HttpUtils.normalizePath first.
            string uri = string.Format(Globals.WebApiAddress + "api/PublicApi/CreateSignature?path={0}&queryString={1}&headers={2}&httpMethod={4}&expiration_in_seconds={3}", HttpUtils.normalizePath(path), HttpUtils.normalizePath(queryString), HttpUtils.normalizePath(headers), expiration_in_seconds, httpMethod);
            string ret = string.Empty;

            DateTime beforDate = DateTime.Now;

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = "GET";
            httpWebRequest.ContentType = "application/json; charset=utf-8";
            WebResponse webResponse = httpWebRequest.GetResponse();
            using (Stream res = webResponse.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(res))
                {
                    // The signature comes back as a quoted Base64 string and is decoded to UTF-8
                    // text, the same way as the server name in UploadResource.
                    byte[] array = Convert.FromBase64String(reader.ReadToEnd().Replace("\"", ""));
                    ret = Encoding.UTF8.GetString(array);
                }
            }
            httpWebRequest.Abort();
            httpWebRequest = null;
            webResponse.Close();
            webResponse = null;

            DateTime afterDate = DateTime.Now;

            Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}",
                    beforDate.ToString("yyyy-MM-dd HH:mm:ss fff"),
                   afterDate.ToString("yyyy-MM-dd HH:mm:ss fff"),
                   (afterDate - beforDate).TotalSeconds,
                   uri));

            return ret;
        }

        /// <summary>
        /// 上传课件对象
        /// </summary>
        /// <param name="Info"></param>
        private bool UploadModel(VECResourcesInfo Info)
        {
            // Sends the record to the second API address with an empty third argument; Start
            // treats false as "do not mark complete".
            return UserCommand.UploadModel(Globals.WebApiAddress2 + "api/DallaVel/AddVECResources", Info, "");
        }


        #region  删除和上架操作
        /// <summary>
        /// Marked NonSerialized, so the command is not part of the .model snapshot and is rebuilt
        /// on first access after deserialization.
        /// </summary>
        [NonSerialized]
        private RelayCommand _deleteCmd = null;
        public ICommand DeleteCmd
        {
            get
            {
                if (this._deleteCmd == null)
                {
                    // Created once on first access. Executing it calls the single Deleted handler
                    // with this object and null, and does nothing when no handler is attached.
                    this._deleteCmd = new RelayCommand(o =>
                    {
                        if (this._Deleted != null)
                        {
                            this._Deleted(this, null);
                        }
                    });
                }
                return this._deleteCmd;
            }
        }
        #endregion
    }
}
