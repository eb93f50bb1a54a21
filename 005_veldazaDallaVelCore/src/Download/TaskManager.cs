using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using veldaza.DallaVel.Core.Events;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using DownloadProgressChangedEventArgs = veldaza.DallaVel.Core.Events.DownloadProgressChangedEventArgs;

namespace veldaza.DallaVel.Core.Download
{
    /// <summary>
    /// 下载任务管理: the downloads of training tools from DownUrl + CODE.zip into the download
    /// folder of LocalConfigInfo (calnorex\Data\Download\CODE), at most ParallelTaskNumber at a
    /// time. Progress and state changes go out through the Messenger (no token) as
    /// DownloadProgressChangedEventArgs and DownloadStateChangedEventArgs, on the synchronization
    /// context of the thread that started the download (the UI thread in the program). A paused
    /// download continues where it stopped (an HTTP range request). The unfinished downloads are
    /// kept in Downloading.json, the finished ones in Downloaded.json, beside the other caches.
    /// </summary>
    public class TaskManager
    {
        private const string CompletedFile = "Downloaded.json";
        private const string UncompletedFile = "Downloading.json";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly object locker = new object();
        private static TaskManager instance;
        private readonly List<UserVbDes> completed;
        private readonly List<UserVbDes> uncompleted;
        private readonly Dictionary<long, DownloadTask> running = new Dictionary<long, DownloadTask>();
        private readonly SemaphoreSlim slots = new SemaphoreSlim(LocalConfigInfo.Instance.ParallelTaskNumber);

        private TaskManager()
        {
            completed = LocalFile.Read<List<UserVbDes>>(CompletedFile) ?? new List<UserVbDes>();
            uncompleted = LocalFile.Read<List<UserVbDes>>(UncompletedFile) ?? new List<UserVbDes>();
        }

        public static TaskManager Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                        instance = new TaskManager();
                }
                return instance;
            }
        }

        /// <summary>Where a tool is downloaded to, and unpacked.</summary>
        private static string PathOf(UserVbDes vb)
        {
            return LocalConfigInfo.Instance.DownloadDirectory + vb.vbCode;
        }

        private static LocalDiskFile FileOf(UserVbDes vb)
        {
            string path = PathOf(vb);
            long size;
            long.TryParse(vb.vbSize, out size);
            DateTime time = Directory.Exists(path) ? Directory.GetLastWriteTime(path) : File.GetLastWriteTime(path);
            return new LocalDiskFile(vb.vbId, path, vb.vbName, vb.vbThumbnail, FileTypeEnum.NECourseC4D, size, time, vb.vbVer);
        }

        private void Save()
        {
            LocalFile.Write(CompletedFile, completed);
            LocalFile.Write(UncompletedFile, uncompleted);
        }

        /// <summary>Starts downloading the tool, or continues its unfinished download; nothing while it is downloading.</summary>
        public void CreateTask(UserVbDes vb)
        {
            lock (locker)
            {
                if (running.ContainsKey(vb.vbId))
                    return;
                if (!uncompleted.Any(x => x.vbId == vb.vbId))
                {
                    uncompleted.Add(vb);
                    Save();
                }
            }
            Start(vb);
        }

        private void Start(UserVbDes vb)
        {
            var task = new DownloadTask(vb, SynchronizationContext.Current);
            lock (locker)
                running[vb.vbId] = task;
            task.Work = Task.Run(() => Download(task));
        }

        /// <summary>Stops the download under way, which ends in state; the download, or null when none was under way.</summary>
        private async Task<DownloadTask> Stop(long fileId, DownloadStateEnum state)
        {
            DownloadTask task;
            lock (locker)
                running.TryGetValue(fileId, out task);
            if (task != null)
            {
                task.Stop(state);
                await task.Work;
            }
            return task;
        }

        /// <summary>Stops the download; it ends as Paused and can be continued.</summary>
        public Task PauseTask(long fileId)
        {
            return Stop(fileId, DownloadStateEnum.Paused);
        }

        /// <summary>Continues a paused download from where it stopped.</summary>
        public Task ContinueTask(long fileId)
        {
            UserVbDes vb;
            lock (locker)
                vb = running.ContainsKey(fileId) ? null : uncompleted.FirstOrDefault(x => x.vbId == fileId);
            if (vb != null)
                Start(vb);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Forgets the tool: a download under way stops, and its part is deleted; an unfinished
        /// download ends as Download_Failed (it is gone without its file). A finished tool leaves
        /// the completed list; its files are the caller's to delete.
        /// </summary>
        public async Task RemoveTask(long fileId)
        {
            DownloadTask task = await Stop(fileId, DownloadStateEnum.Download_Failed);
            UserVbDes unfinished;
            lock (locker)
            {
                unfinished = uncompleted.FirstOrDefault(x => x.vbId == fileId);
                uncompleted.RemoveAll(x => x.vbId == fileId);
                completed.RemoveAll(x => x.vbId == fileId);
                Save();
            }
            if (unfinished == null)
                return;
            File.Delete(PathOf(unfinished));
            if (task == null)
                Send(SynchronizationContext.Current, new DownloadStateChangedEventArgs(fileId, DownloadStateEnum.Paused, DownloadStateEnum.Download_Failed));
        }

        /// <summary>The finished downloads.</summary>
        public List<LocalDiskFile> GetCompletedList()
        {
            lock (locker)
                return completed.Select(FileOf).ToList();
        }

        /// <summary>The downloads started and not finished (paused, or stopped when the program last closed).</summary>
        public List<LocalDiskFile> GetUncompletedList()
        {
            lock (locker)
                return uncompleted.Select(FileOf).ToList();
        }

        /// <summary>The training tools downloaded on this machine.</summary>
        public List<UserVbDes> GetCompletedUserVbDes()
        {
            lock (locker)
                return completed.ToList();
        }

        private static void Send<T>(SynchronizationContext context, T message)
        {
            if (context == null)
                Messenger.Default.Send(message);
            else
                context.Post(m => Messenger.Default.Send((T)m), message);
        }

        private void Download(DownloadTask task)
        {
            UserVbDes vb = task.Vb;
            string path = PathOf(vb);
            DownloadStateEnum state;
            bool slot = false;
            Send(task.Context, new DownloadStateChangedEventArgs(vb.vbId, DownloadStateEnum.Created, DownloadStateEnum.Waiting));
            try
            {
                slots.Wait(task.Cancel.Token);
                slot = true;
                Send(task.Context, new DownloadStateChangedEventArgs(vb.vbId, DownloadStateEnum.Waiting, DownloadStateEnum.Downloading));
                task.Request = (HttpWebRequest)WebRequest.Create(Globals.DownUrl + vb.vbCode + ".zip");
                long have = File.Exists(path) ? new System.IO.FileInfo(path).Length : 0;
                if (have > 0)
                    task.Request.AddRange(have);
                using (var response = (HttpWebResponse)task.Request.GetResponse())
                using (Stream source = response.GetResponseStream())
                {
                    // A server that ignores the range sends the whole file again.
                    bool resumed = response.StatusCode == HttpStatusCode.PartialContent;
                    have = resumed ? have : 0;
                    using (var target = new FileStream(path, resumed ? FileMode.Append : FileMode.Create))
                    {
                        var buffer = new byte[64 * 1024];
                        var watch = Stopwatch.StartNew();
                        long since = have;
                        int count;
                        while (!task.Cancel.IsCancellationRequested && (count = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            target.Write(buffer, 0, count);
                            have += count;
                            if (watch.ElapsedMilliseconds >= 500)
                            {
                                Send(task.Context, new DownloadProgressChangedEventArgs(vb.vbId, new DataSize(have), new DataSize((have - since) * 1000 / watch.ElapsedMilliseconds)));
                                since = have;
                                watch.Restart();
                            }
                        }
                    }
                }
                if (task.Cancel.IsCancellationRequested)
                {
                    state = task.StopState;
                }
                else
                {
                    Send(task.Context, new DownloadProgressChangedEventArgs(vb.vbId, new DataSize(have), default(DataSize)));
                    state = DownloadStateEnum.Download_Succeeded;
                    lock (locker)
                    {
                        uncompleted.RemoveAll(x => x.vbId == vb.vbId);
                        completed.RemoveAll(x => x.vbId == vb.vbId);
                        completed.Add(vb);
                        Save();
                    }
                }
            }
            catch (Exception e)
            {
                if (task.Cancel.IsCancellationRequested)
                {
                    state = task.StopState;
                }
                else
                {
                    logger.Error("下载失败：" + vb.vbCode + " " + e.Message);
                    state = DownloadStateEnum.Download_Failed;
                    lock (locker)
                    {
                        uncompleted.RemoveAll(x => x.vbId == vb.vbId);
                        Save();
                    }
                }
            }
            finally
            {
                if (slot)
                    slots.Release();
                lock (locker)
                    running.Remove(vb.vbId);
            }
            Send(task.Context, new DownloadStateChangedEventArgs(vb.vbId, DownloadStateEnum.Downloading, state));
        }

        /// <summary>A download under way.</summary>
        private class DownloadTask
        {
            public DownloadTask(UserVbDes vb, SynchronizationContext context)
            {
                Vb = vb;
                Context = context;
            }

            public UserVbDes Vb { get; }
            public SynchronizationContext Context { get; }
            public CancellationTokenSource Cancel { get; } = new CancellationTokenSource();
            public HttpWebRequest Request { get; set; }
            public Task Work { get; set; }
            /// <summary>The state the download ends in when stopped.</summary>
            public DownloadStateEnum StopState { get; private set; }

            public void Stop(DownloadStateEnum state)
            {
                StopState = state;
                Cancel.Cancel();
                Request?.Abort();
            }
        }
    }
}
