using System;
using System.IO;
using System.Net;
using veldaza.ResLibrary.Control;
using veldaza.ResLibrary.Interface;

namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// One resource of the download list: fetches serverPath into localPath over HTTP, going on
    /// from what localPath already holds, and reports its progress and status. DownloadPool starts
    /// and queues it; it is kept with the list between runs (its pool handlers with it).
    /// </summary>
    [Serializable]
    public class ResExtend : BaseInfo, IResExtend
    {
        [NonSerialized]
        private bool stop;

        /// <summary>
        /// DownloadPool hands in the resource key's security and the web API; the HTTP download
        /// itself uses neither.
        /// </summary>
        public ResExtend(ISecurity security, IWebApiRequest webApiRequest)
        {
        }

        public event Globals.OnDownloading Downloading;

        public event Globals.OnDownloadStatusChanged DownloadStatusChanged;

        public event Globals.OnEvented DeletedEvent;

        public event Globals.OnEvented OpenFolderEvent;

        public event Globals.OnEvented PlayerEvent;

        public SourceStatus sourcestaus { get; set; }

        private DownloadStatus status;

        /// <summary>Setting it tells DownloadStatusChanged (DownloadPool starts a download on Process).</summary>
        public DownloadStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
                DownloadStatusChanged?.Invoke(this, value);
            }
        }

        public string localPath { get; set; }

        public string serverPath { get; set; }

        public string localPicturePath { get; set; }

        public string PicturePath { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public int MajorId { get; set; }

        public int MajorId2 { get; set; }

        public bool IsLogin { get; set; }

        public long DownloadCount { get; set; }

        private TimeSpan remainingTime;

        public TimeSpan RemainingTime
        {
            get { return remainingTime; }
            set { remainingTime = value; NotifyPropertyChanged("RemainingTime"); }
        }

        private string downloadSpeed;

        public string DownloadSpeed
        {
            get { return downloadSpeed; }
            set { downloadSpeed = value; NotifyPropertyChanged("DownloadSpeed"); }
        }

        private double downloadProcess;

        public double DownloadProcess
        {
            get { return downloadProcess; }
            set { downloadProcess = value; NotifyPropertyChanged("DownloadProcess"); }
        }

        public long FileLength { get; private set; }

        public long DownloadLength { get; private set; }

        public override string ToString()
        {
            return localPath;
        }

        /// <summary>Downloads on the calling thread until the file is complete or Stop is called.</summary>
        public void Download()
        {
            stop = false;
            try
            {
                long have = File.Exists(localPath) ? new FileInfo(localPath).Length : 0;
                var request = (HttpWebRequest)WebRequest.Create(serverPath);
                request.Timeout = Globals.Timeout;
                if (have > 0)
                    request.AddRange(have);
                using (var response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (var file = new FileStream(localPath, response.StatusCode == HttpStatusCode.PartialContent ? FileMode.Append : FileMode.Create))
                {
                    DownloadLength = file.Length;
                    FileLength = DownloadLength + response.ContentLength;
                    byte[] buffer = new byte[8192];
                    int read;
                    while (!stop && !Globals.IsExit && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, read);
                        DownloadLength += read;
                        DownloadProcess = (double)DownloadLength / FileLength;
                        Downloading?.Invoke(this, DownloadProcess, read);
                    }
                }
                if (DownloadLength == FileLength)
                    Status = DownloadStatus.Complete;
            }
            catch (Exception ex)
            {
                Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace));
                // A download stopped by the pool (its thread aborted) keeps the status the pool gave it.
                if (!stop)
                    Status = DownloadStatus.Error;
            }
        }

        /// <summary>Queues serverPath for download into localPath.</summary>
        public void Download(string serverPath, string localPath)
        {
            this.serverPath = serverPath;
            this.localPath = localPath;
            DownloadPool.Add(this);
        }

        public void Stop()
        {
            stop = true;
        }

        public void Start()
        {
            Status = DownloadStatus.Process;
        }

        /// <summary>Nothing in the tree calls it, and the server call it stands for is not known.</summary>
        public void Favorites()
        {
        }
    }
}
