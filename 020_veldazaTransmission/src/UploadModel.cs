using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Calnorex.BaiDuBCE;
using Calnorex.BaiDuBCE.Model;
using log4net;
using ssk.Model;
using ssk.Serializer;
using veldaza.Communication;

namespace veldaza.Transmission
{
    /// <summary>
    /// One upload: the file at LocalPath stored in object storage in 20 MiB parts, under the object
    /// key and in the bucket that the web API gives, each request signed by the web API; then its
    /// PostCommands run through TerminalPool. Serializable, since the finished uploads are stored
    /// (UploadPool.Cache); the commands and the resume state are not stored with it.
    /// </summary>
    [Serializable]
    public class UploadModel<T> : abstractBaseInfo
    {
        private const int PartSize = 20 * 1024 * 1024;
        private static string bucket;
        private static string publicBucket;

        [NonSerialized]
        private CommandInfo[] _postCommands;
        [NonSerialized]
        private UploadState _state;
        private UploadStatus _uploadStatus;

        [field: NonSerialized]
        public event EventHandler OnComplate;

        public UploadModel(TransMissionInfo info)
        {
            Name = info.Name;
            LocalPath = info.LocalPath;
            Url = info.Url;
            LocalThumbnail = info.LocalThumbnail;
            ResType = info.ResType;
            FileType = Path.GetExtension(info.LocalPath);
            if (File.Exists(LocalPath))
            {
                Size = new FileInfo(LocalPath).Length;
                HashCode = HashUtils.GetMD5HashFromFile(LocalPath);
            }
        }

        /// <summary>
        /// Run after the file is stored. Each command's model gets the stored file's address in its
        /// Url or ServerPath (which the callers leave empty or holding the local path), and the id
        /// the platform replies with in its Id.
        /// </summary>
        public CommandInfo[] PostCommands
        {
            get { return _postCommands; }
            set { _postCommands = value; }
        }

        public string Name { get; set; }
        public string LocalPath { get; set; }
        /// <summary>The stored file's address (http://bj.bcebos.com/v1/bucket/key), known once the upload starts.</summary>
        public string Url { get; set; }
        public string ResType { get; set; }
        /// <summary>The picture shown for the resource, stored in the public bucket after the file (PicturePath of the records).</summary>
        public string LocalThumbnail { get; set; }
        public string FileType { get; set; }
        public long Size { get; set; }
        /// <summary>MD5 of the file.</summary>
        public string HashCode { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>Where the state of an unfinished upload is kept, so that Start can resume it.</summary>
        public string CacheFilePath { get; set; }
        public CubeResourceRecordModel CubeResourceRecordModel { get; set; } = new CubeResourceRecordModel();

        public UploadStatus UploadStatus
        {
            get { return _uploadStatus; }
            set { _uploadStatus = value; NotifyPropertyChanged("UploadStatus"); }
        }

        /// <summary>The number of parts an earlier, stopped run of this upload stored.</summary>
        internal int Round
        {
            get { return _state == null ? 0 : _state.Round; }
        }

        /// <summary>
        /// Uploads on the calling thread. round 0 starts anew; a later round resumes the upload that
        /// stopped after that many parts (its state kept here or in CacheFilePath). Ends in 已完成
        /// (then OnComplate is raised), 已失败 when storage or the platform (the record) refuses it, or 已暂停
        /// when Stop was called meanwhile.
        /// </summary>
        public void Start(int round)
        {
            UploadStatus = UploadStatus.正在上传;
            StartTime = DateTime.Now;
            try
            {
                UploadState resume = round > 0 ? _state ?? ReadState() : null;
                string key = resume != null ? resume.Key : Read(Globals.WebApiAddress2 + "api/DallaVel/GetVECBosResourcesServerPath?fileName="
                    + Uri.EscapeDataString(Path.GetFileName(LocalPath)) + "&ResType=" + ResType, true);
                var request = new PutMultipartObjectRequest(bucket ?? (bucket = Read(Globals.WebApiAddress2 + "api/DallaVel/GetServerBucket", false))) { PartSize = PartSize };
                bool stored = false;
                request.OnCreateSignature += CreateSignature;
                request.OnUploadCompleted += args => stored = true;
                request.OnUploadedPart += args =>
                {
                    // After each whole part (byteCount 0): keep the state; a stop ends the run here.
                    if (args.byteCount > 0)
                        return;
                    SaveState(new UploadState { Key = key, UploadId = args.uploadId, Round = args.round, Parts = args.resultPartModelsModels });
                    if (UploadStatus == UploadStatus.已暂停)
                        throw new OperationCanceledException();
                };
                Url = request.GetTagetUri(key);
                request.AsyncPutPartObject(LocalPath, key, resume?.UploadId, resume != null ? round : 0, resume?.Parts);
                if (!stored)
                {
                    UploadStatus = UploadStatus.已失败;
                    return;
                }
                SaveState(null);
                string picture = File.Exists(LocalThumbnail) ? StoreThumbnail() : null;
                foreach (CommandInfo command in PostCommands ?? new CommandInfo[0])
                    if (!RunPostCommand(command, picture))
                    {
                        // The file is stored, but the platform refused its record.
                        UploadStatus = UploadStatus.已失败;
                        return;
                    }
                UploadStatus = UploadStatus.已完成;
                OnComplate?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                if (UploadStatus == UploadStatus.已暂停)
                    return;
                LogManager.GetLogger("Error").Error(LocalPath + ": " + ex.Message, ex);
                UploadStatus = UploadStatus.已失败;
            }
        }

        /// <summary>Pauses the upload; a running one stops after the part it is sending.</summary>
        public void Stop()
        {
            UploadStatus = UploadStatus.已暂停;
        }

        /// <summary>Stores LocalThumbnail in the public bucket under a key the web API gives; its address.</summary>
        private string StoreThumbnail()
        {
            string key = Read(Globals.WebApiAddress2 + "api/DallaVel/GetVECloudHeadPicture?fileName=" + Uri.EscapeDataString(Path.GetFileName(LocalThumbnail)), true);
            var request = new PutMultipartObjectRequest(publicBucket ?? (publicBucket = Read(Globals.WebApiAddress2 + "api/DallaVel/GetServerPublicBucket", false))) { PartSize = PartSize };
            bool stored = false;
            request.OnCreateSignature += CreateSignature;
            request.OnUploadCompleted += args => stored = true;
            request.AsyncPutPartObject(LocalThumbnail, key, null, 0, null);
            return stored ? request.GetTagetUri(key) : null;
        }

        /// <summary>Posts the record of the stored file; false when the platform refuses it (answers 0 or nothing).</summary>
        private bool RunPostCommand(CommandInfo command, string picture)
        {
            object model = command.Model;
            foreach (string name in new[] { "Url", "ServerPath", "PicturePath" })
            {
                PropertyInfo property = model?.GetType().GetProperty(name);
                if (property != null && property.PropertyType == typeof(string) && (name != "PicturePath" || picture != null))
                    property.SetValue(model, name == "PicturePath" ? picture : Url);
            }
            object reply = TerminalPool.Write<object>(command);
            if (reply == null || reply is long && (long)reply == 0)
                return false;
            PropertyInfo id = model?.GetType().GetProperty("Id");
            if (reply is long && id != null)
                id.SetValue(model, Convert.ChangeType(reply, id.PropertyType));
            return true;
        }

        private string CreateSignature(string path, string queryString, string headers, string httpMethod, int expiration_in_seconds)
        {
            return Read(string.Format(Globals.WebApiAddress2 + "api/DallaVel/CreateSignature?path={0}&queryString={1}&headers={2}&httpMethod={4}&expiration_in_seconds={3}",
                HttpUtils.normalizePath(path), HttpUtils.normalizePath(queryString), HttpUtils.normalizePath(headers), expiration_in_seconds, httpMethod), true);
        }

        /// <summary>GET with the user's token; the reply is a JSON string, holding Base64 of the text when base64 is set.</summary>
        private static string Read(string url, bool base64)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "application/json; charset=utf-8";
            if (Globals.LoginUserInfo != null)
                request.Headers.Add("Authorization", "Bearer " + Globals.LoginUserInfo.Token);
            using (WebResponse response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string text = reader.ReadToEnd().Replace("\"", "");
                return base64 ? Encoding.UTF8.GetString(Convert.FromBase64String(text)) : text;
            }
        }

        private UploadState ReadState()
        {
            return File.Exists(CacheFilePath) ? Binary.BinaryDeserialize(File.ReadAllBytes(CacheFilePath)) as UploadState : null;
        }

        private void SaveState(UploadState state)
        {
            _state = state;
            if (CacheFilePath == null)
                return;
            if (state == null)
                File.Delete(CacheFilePath);
            else
                File.WriteAllBytes(CacheFilePath, Binary.BinarySerialize(state));
        }

        [Serializable]
        private class UploadState
        {
            public string Key;
            public string UploadId;
            public int Round;
            public IList<BosUploadPartModel> Parts;
        }
    }
}
