using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using log4net;
using ssk.Model;
using veldaza.ResLibrary.Control;

namespace veldaza.Transmission
{
    /// <summary>
    /// One download: the file at Url copied over HTTP to LocalPath. Serializable, since the finished
    /// downloads are stored (DownloadPool.Cache) and read back by the offline export and import.
    /// </summary>
    [Serializable]
    public class DownloadModel<T> : abstractBaseInfo
    {
        private DownloadStatus _status;
        private string _localPath;

        public DownloadModel(TransMissionInfo info) : this(info, info.Id)
        {
        }

        /// <summary>resourceId: the platform's id of the resource, by which DownloadPool.Exists finds it.</summary>
        public DownloadModel(TransMissionInfo info, int resourceId)
        {
            Id = info.Id;
            ResourceId = resourceId;
            Name = info.Name;
            Url = info.Url;
            LocalPath = info.LocalPath;
            FileType = Path.GetExtension(info.LocalPath);
            IsPublic = info.IsPublic;
            IsTrial = info.IsTrial;
            EndDateTime = info.EndDateTime;
        }

        public int Id { get; set; }
        public int ResourceId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string HashCode { get; set; }
        /// <summary>The extension of the local file with its dot, e.g. ".mp4".</summary>
        public string FileType { get; set; }
        public bool IsPublic { get; set; }
        public bool IsTrial { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime StartTime { get; set; }

        public string LocalPath
        {
            get { return _localPath; }
            set { _localPath = value; NotifyPropertyChanged("LocalPath"); }
        }

        public DownloadStatus Status
        {
            get { return _status; }
            set { _status = value; NotifyPropertyChanged("Status"); }
        }

        /// <summary>
        /// Starts the transfer on a worker thread and returns. It ends in Complete, or in Stopping
        /// when the address fails; setting Stop meanwhile ends it too. A file left unfinished is
        /// deleted.
        /// </summary>
        public void Download()
        {
            StartTime = DateTime.Now;
            Status = DownloadStatus.Downloading;
            Task.Factory.StartNew(Run);
        }

        private void Run()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LocalPath));
                using (WebResponse response = WebRequest.Create(Url).GetResponse())
                using (Stream source = response.GetResponseStream())
                using (FileStream file = File.Create(LocalPath))
                {
                    var buffer = new byte[81920];
                    int count;
                    while (Status == DownloadStatus.Downloading && (count = source.Read(buffer, 0, buffer.Length)) > 0)
                        file.Write(buffer, 0, count);
                }
                if (Status == DownloadStatus.Downloading)
                {
                    if (IsPublic && (FileType == ".swf" || FileType == ".mp4" || FileType == ".unity3d"))
                        Seal();
                    Status = DownloadStatus.Complete;
                    return;
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Error").Error(Url + ": " + ex.Message, ex);
                if (Status == DownloadStatus.Downloading)
                    Status = DownloadStatus.Stopping;
            }
            File.Delete(LocalPath);
        }

        /// <summary>
        /// A public Flash, video or Unity file is kept as a .jgr beside LocalPath (where the client's
        /// LocalFileIsExists looks), encrypted for this device as the offline import writes it: under
        /// SouceLoad.NEW_SECURITY (the device's code), which follows it with BUFFER_NE. A trial's key is
        /// the code's first 23 bytes, "@" and its last day (yyyyMMdd), the stamp that the player checks.
        /// </summary>
        private void Seal()
        {
            string jgr = Path.ChangeExtension(LocalPath, ".jgr");
            File.Delete(jgr);
            File.Move(LocalPath, jgr);
            byte[] device = SouceLoad.NEW_SECURITY;
            byte[] key = IsTrial ? device.Take(23).Concat(Encoding.Default.GetBytes("@" + EndDateTime.ToString("yyyyMMdd"))).ToArray() : device;
            using (var file = new FileStream(jgr, FileMode.Open))
            {
                SouceLoad.Encrypt(file, true, key);
                file.Position = file.Length;
                file.Write(key, 0, key.Length);
                file.Write(SouceLoad.BUFFER_NE, 0, SouceLoad.BUFFER_NE.Length);
            }
        }
    }
}
