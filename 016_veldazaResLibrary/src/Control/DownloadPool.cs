/*
 * Queues and runs resource downloads. _resExtendList holds every known item and is persisted
 * through LocalCache under "resExtendList". downloadingList holds the running items, at most
 * MAX_DOWNLOAD_COUNT of them, and threadList maps each running item's Id to its worker thread. Add
 * registers an item and hooks its events; from then on, status changes drive scheduling, so an
 * item that finishes, pauses or fails frees its slot for the next waiting one. A one-second timer
 * turns the bytes counted by the Downloading event into speed and remaining time.
 * InitializeComponent reloads the cached list and re-adds unfinished items as new objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using veldaza.ResLibrary.Interface;
using veldaza.ResLibrary.Model;
using System.Windows;

namespace veldaza.ResLibrary.Control
{
    public static class DownloadPool
    {
        /// <summary>
        /// Public and mutable. Both the Process branch and the refill after a stop compare
        /// downloadingList.Count against it at the moment the status changes.
        /// </summary>
        public static int MAX_DOWNLOAD_COUNT = 2;

        /// <summary>
        /// Every item shown to the user, finished or not, exposed through resExtendList.
        /// </summary>
        private static ObservableCollection<IResExtend> _resExtendList = new ObservableCollection<IResExtend>();

        /// <summary>
        /// Items that currently have a worker thread; the timer updates only these.
        /// </summary>
        private static List<IResExtend> downloadingList = new List<IResExtend>();
        /// <summary>
        /// One worker thread per item Id. An existing entry for an Id is removed before a new
        /// thread is added under it.
        /// </summary>
        private static Dictionary<int, Thread> threadList = new Dictionary<int, Thread>();

        /// <summary>
        /// 初始化
        /// </summary>
        public static void InitializeComponent()
        {
            try
            {
                _resExtendList = LocalCache.Load("resExtendList") as ObservableCollection<IResExtend>;

                if (_resExtendList != null)
                {
                    downloadThumbnailList.Clear();

                    for (int i = _resExtendList.Count - 1; i >= 0; i--)
                    {
                        if (_resExtendList[i] == null)
                        {
                            _resExtendList.RemoveAt(i);
                        }
                        else
                        {
                            if (!System.IO.File.Exists(_resExtendList[i].localPicturePath))
                            {
                                _resExtendList[i].localPicturePath = Globals.appCachePath + "\\defaultImage.png";
                            }

                            if (_resExtendList[i].Status != DownloadStatus.Complete)
                            {
                                IResExtend resExtend = _resExtendList[i];
                                _resExtendList.RemoveAt(i);
                                Add(new ResExtend(new Security(Globals.SECURITY), new WebApiRequest())
                                {
                                    Id = resExtend.Id,
                                    localPath = resExtend.localPath,
                                    Name = resExtend.Name,
                                    serverPath = resExtend.serverPath,
                                    localPicturePath = resExtend.localPicturePath,
                                    MajorId = resExtend.MajorId,
                                    MajorId2 = resExtend.MajorId2,
                                    sourcestaus = resExtend.sourcestaus
                                });
                            }
                        }
                    }
                }
                else
                {
                    _resExtendList = new ObservableCollection<IResExtend>();
                }
            }
            catch (Exception ex) { Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace)); }
        }

        public static ObservableCollection<IResExtend> resExtendList { get { return _resExtendList; } }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="resExtend"></param>
        private static void Cache(IResExtend resExtend)
        {
            // Builds a fresh snapshot rather than saving _resExtendList itself. An item not yet in
            // the list is put first, followed by all current items. When called with null, as
            // after completion or removal, a null entry goes first unless the list already holds
            // null; loading drops null entries.
            ObservableCollection<IResExtend> _resDownloadList = new ObservableCollection<IResExtend>();

            if (!_resExtendList.Contains(resExtend))
                _resDownloadList.Add(resExtend);


            foreach (IResExtend temp in _resExtendList)
            {
                _resDownloadList.Add(temp);
            }

            LocalCache.Cache("resExtendList", _resDownloadList);
        }


        /// <summary>
        /// Fires one second after class initialization and then every second on a thread-pool
        /// thread. It disposes itself once Globals.IsExit is set.
        /// </summary>
        private static System.Threading.Timer timer = new Timer(TimerTick, null, 1000, 1000);

        private static void TimerTick(object o)
        {
            int queueTime = 0;
            for (int i = downloadingList.Count - 1; i >= 0; i--)
            {
                try
                {
                    if (downloadingList.Count == 0)
                        break;

                    // DownloadCount is the byte total added by resExtend_Downloading since the
                    // last tick, so it is bytes per second. For example, 1048576 displays as "1.00
                    // MB".
                    downloadingList[i].DownloadSpeed = downloadingList[i].DownloadCount == 0 ? "0.00 B" : Common.GetBufferSize(downloadingList[i].DownloadCount);

                    // Remaining seconds = bytes left / bytes per second. For example, FileLength
                    // 10485760, DownloadLength 4194304 and a count of 1048576 give 6 s. A second
                    // with no bytes shows zero.
                    if (downloadingList[i].DownloadCount == 0)
                        queueTime = 0;
                    else
                        queueTime = (int)((downloadingList[i].FileLength - downloadingList[i].DownloadLength) / downloadingList[i].DownloadCount);

                    downloadingList[i].RemainingTime = new TimeSpan(0, 0, queueTime);

                    // Reset so the next tick measures only the following second.
                    downloadingList[i].DownloadCount = 0;
                }
                catch { }
            }

            if (Globals.IsExit)
                timer.Dispose();
        }

        public static bool Add(IResExtend resExtend)
        {
            // An Id already in the list is refused, and nothing else happens.
            if (_resExtendList.FirstOrDefault(model => model != null && model.Id == resExtend.Id) != null)
                return false;

            // Takes the server path's extension including the dot, e.g. ".mp4". A path without a
            // dot makes LastIndexOf return -1 and Substring throw.
            var extend = resExtend.serverPath.Substring(resExtend.serverPath.LastIndexOf("."));

            // Paths that already end in .tmp, such as items restored from the cache, are left as
            // they are, so the suffix is never doubled.
            if (resExtend.localPath.Substring(resExtend.localPath.LastIndexOf(".")) != ".tmp")
            {
                if (resExtend.sourcestaus == SourceStatus.PUBLIC)
                {
                    var result = Globals.MediaElementType.Find(model => model.Value == extend.ToLower());

                    // Public Flash, U3d and video resources get a .jgr extension instead of their
                    // own. For example, "C:\res\a.mp4" becomes "C:\res\a.jgr" and then
                    // "C:\res\a.jgr.tmp". Other resources keep their name and gain ".tmp".
                    if (result.Key == MediaType.Flash || result.Key == MediaType.U3d || result.Key == MediaType.Video)
                    {
                        if (resExtend.localPath.IndexOf(".") > 0)
                            resExtend.localPath = resExtend.localPath.Substring(0, resExtend.localPath.LastIndexOf(".")) + ".jgr";
                        else
                            resExtend.localPath += ".jgr";
                    }
                }

                resExtend.localPath += ".tmp";
            }

            _resExtendList.Add(resExtend);

            // Saved to the cache right after insertion, before any download starts.
            Cache(resExtend);

            resExtend.DeletedEvent += resExtend_DeletedEvent;
            resExtend.PlayerEvent += resExtend_PlayerEvent;
            resExtend.OpenFolderEvent += resExtend_OpenFolderEvent;
            resExtend.Downloading += resExtend_Downloading;
            resExtend.DownloadStatusChanged += resExtend_DownloadStatusChanged;
            // The handlers are attached before this assignment, so a status-change notification it
            // raises reaches resExtend_DownloadStatusChanged.
            resExtend.Status = DownloadStatus.Process;

            return true;
        }

        static void resExtend_OpenFolderEvent(object sender, string args)
        {
            // The sender's string form is used as the file path, and Explorer opens its folder
            // with the file selected. Nothing happens if the file is missing.
            var resultPath = sender.ToString();

            if (System.IO.File.Exists(resultPath))
            {
                try { System.Diagnostics.Process.Start(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows) + "\\explorer.exe", "/select," + resultPath); }
                catch { }
            }
        }

        static void resExtend_PlayerEvent(object sender, string args)
        {
            IResExtend resExtend = sender as IResExtend;
            if (resExtend == null)
                return;

            // Clears the active flag on the first history entry marked active, then hands the item
            // to the Play subscribers.
            var result = Globals.initdata.listFileModel.FirstOrDefault(p => p.Action_Res == true);
            if (result != null)
                result.Action_Res = false;

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(resExtend.localPath);

            var type = Globals.MediaElementType.Find(model => model.Value == fileInfo.Extension);

            // Evaluated as (known media type) || (extension is .jgr), so .jgr files reach Play
            // even if MediaElementType has no entry for them.
            if (type.Key != MediaType.Other && type.Key != MediaType.None || fileInfo.Extension == ".jgr")
            {
                if (Play != null)
                    Play(resExtend);
            }
            else
            {
                System.Windows.MessageBox.Show("该资源已损坏或不存在！");
            }
        }

        static void resExtend_DeletedEvent(object sender, string args)
        {
            IResExtend resExtend = sender as IResExtend;

            // A Deleteing subscriber that returns false cancels the removal. With several
            // subscribers, only the last one's return value counts, as with any multicast
            // delegate.
            if (Deleteing != null && !Deleteing())
                return;

            Remove(resExtend.Id);
        }

        static void resExtend_DownloadStatusChanged(object sender, DownloadStatus Status)
        {
            IResExtend resExtend = sender as IResExtend;

            if (resExtend == null)
                return;

            switch (Status)
            {
                case DownloadStatus.Process:
                    // A free slot starts a worker now. Otherwise the item is set to Wait and is
                    // picked up later by the refill in the stop branch.
                    if (downloadingList.Count < MAX_DOWNLOAD_COUNT)
                    {
                        downloadingList.Add(resExtend);

                        // A leftover thread entry for this Id is dropped and the item stopped
                        // before the replacement is added, so Dictionary.Add does not hit a
                        // duplicate key.
                        if (threadList.ContainsKey(resExtend.Id))
                        {
                            threadList.Remove(resExtend.Id);
                            resExtend.Stop();
                        }

                        threadList.Add(resExtend.Id, new Thread((o) =>
                        {
                            IResExtend r = o as IResExtend;

                            if (r == null)
                                return;

                            // The worker makes sure Globals.Config.CachePath exists, then runs the
                            // blocking Download call on its own thread.
                            if (!System.IO.Directory.Exists(Globals.Config.CachePath))
                                System.IO.Directory.CreateDirectory(Globals.Config.CachePath);

                            r.Download();
                        }));
                        threadList[resExtend.Id].Start(resExtend);
                    }
                    else
                        resExtend.Status = DownloadStatus.Wait;
                    break;
                case DownloadStatus.Complete:
                case DownloadStatus.Pause:
                case DownloadStatus.Error:
                    // Stops the transfer and removes the item from downloadingList and threadList,
                    // which frees its slot.
                    resExtend.Stop();

                    for (int i = downloadingList.Count - 1; i >= 0; i--)
                    {
                        try
                        {
                            if (downloadingList[i] != null && downloadingList[i].Id == resExtend.Id)
                            {
                                downloadingList.RemoveAt(i);
                                break;
                            }
                        }
                        catch { }
                    }

                    if (threadList.ContainsKey(resExtend.Id))
                        threadList.Remove(resExtend.Id);

                    resExtend.DownloadSpeed = "0.00";
                    resExtend.RemainingTime = new TimeSpan(0, 0, 0);

                    IResExtend nextModel = null;
                    // The scan runs from the end, so the last-listed Wait item is chosen rather
                    // than the oldest.
                    for (int i = _resExtendList.Count - 1; i >= 0; i--)
                    {
                        if (_resExtendList[i] != null && _resExtendList[i].Status == DownloadStatus.Wait)
                        {
                            nextModel = _resExtendList[i];
                            break;
                        }
                    }

                    if (nextModel != null && downloadingList.Count < MAX_DOWNLOAD_COUNT)
                    {
                        downloadingList.Add(nextModel);
                        // The handler is detached while Status is set to Process, so the Process
                        // branch does not run for this item, add it to downloadingList a second
                        // time or replace the thread created here.
                        nextModel.DownloadStatusChanged -= resExtend_DownloadStatusChanged;
                        nextModel.Status = DownloadStatus.Process;
                        nextModel.DownloadStatusChanged += resExtend_DownloadStatusChanged;
                        try
                        {
                            // Dictionary.Add throws if a thread is still registered for this Id.
                            // The catch then leaves the item in downloadingList without a new
                            // thread.
                            threadList.Add(nextModel.Id, new Thread((o) =>
                                {
                                    IResExtend r = o as IResExtend;

                                    if (r == null)
                                        return;

                                    r.Download();
                                }));
                            threadList[nextModel.Id].Start(nextModel);
                        }
                        catch { }
                    }
                    break;
            }

            // On completion, the ".tmp" suffix is removed by cutting at the last dot, so
            // "a.jgr.tmp" becomes "a.jgr". An older file at the final path is deleted first so
            // File.Move does not fail. The cache is then saved with the new path and
            // DownloadCompleted is raised.
            if (Status == DownloadStatus.Complete && resExtend.localPath.IndexOf(".tmp") > 0)
            {
                var newLocalPath = resExtend.localPath;
                var path = resExtend.localPath.Substring(0, resExtend.localPath.LastIndexOf("."));

                if (System.IO.File.Exists(path) && System.IO.File.Exists(newLocalPath))
                    System.IO.File.Delete(path);

                if (System.IO.File.Exists(newLocalPath))
                    System.IO.File.Move(newLocalPath, path);
                resExtend.localPath = path;
                Cache(null);

                if (DownloadCompleted != null)
                    DownloadCompleted(resExtend, "");
            }
        }

        static void resExtend_Downloading(object sender, double Process, long ReadLength)
        {
            IResExtend resExtend = sender as IResExtend;

            if (resExtend == null)
                return;

            // Only adds up bytes; the timer reads this counter and resets it every second.
            resExtend.DownloadCount += ReadLength;
        }

        public static bool Remove(int Id)
        {
            // An unknown Id returns false and changes nothing.
            IResExtend resExtend = _resExtendList.FirstOrDefault(model => model.Id == Id);
            if (resExtend != null)
            {
                resExtend.Downloading -= resExtend_Downloading;
                resExtend.DownloadStatusChanged -= resExtend_DownloadStatusChanged;
                resExtend.DeletedEvent -= resExtend_DeletedEvent;

                _resExtendList.Remove(resExtend);

                if (downloadingList.Contains(resExtend))
                    downloadingList.Remove(resExtend);

                // If the same instance is still listed after the first removal, it is removed once
                // more.
                if (_resExtendList.FirstOrDefault(model => model.Id == resExtend.Id) != null)
                    _resExtendList.Remove(resExtend);

                if (threadList.ContainsKey(resExtend.Id))
                {
                    // The worker thread is aborted and its entry forgotten.
                    threadList[resExtend.Id].Abort();
                    threadList.Remove(resExtend.Id);
                }

                resExtend.Status = DownloadStatus.Null;

                try
                {
                    // Deletes whatever file the item's local path points to, either the partial
                    // .tmp file or the finished file. Deletion errors are logged, not thrown.
                    if (System.IO.File.Exists(resExtend.localPath))
                    {
                        System.IO.File.Delete(resExtend.localPath);
                    }
                }
                catch (Exception ex) { Common.SaveLog(string.Format("{0}\r\n{1}", ex.Message, ex.InnerException)); }

                resExtend.Stop();

                // The saved snapshot no longer contains the removed item.
                Cache(null);
                return true;
            }

            return false;
        }

        #region Events
        /// <summary>
        /// Play receives the item to play, Deleteing can veto a delete, and DownloadCompleted
        /// receives each finished item.
        /// </summary>
        public static event Globals.OnPlay Play = null;

        public static event Globals.OnDeleteing Deleteing = null;

        public static event Globals.OnEvented DownloadCompleted = null;
        #endregion

        #region 下载所有操作

        public static void AllPause()
        {
            // The status handler is detached while each item is set to Pause, so the stop branch
            // does not start waiting items. The running list and all threads are then cleared in
            // one pass.
            foreach (var item in resExtendList.Where(model => model.Status != DownloadStatus.Complete))
            {
                item.DownloadStatusChanged -= resExtend_DownloadStatusChanged;
                item.Status = DownloadStatus.Pause;
                item.Stop();
                item.DownloadStatusChanged += resExtend_DownloadStatusChanged;
            }
            downloadingList.Clear();
            foreach (int key in threadList.Keys)
            {
                threadList[key].Abort();
            }
            threadList.Clear();
        }

        public static void AllStart()
        {
            foreach (var item in resExtendList.Where(model => model.Status != DownloadStatus.Complete))
            {
                // Calls Start on every unfinished item, including paused and waiting ones.
                item.Start();
            }
        }

        #endregion

        #region 加载资源用地方
        private static List<IResExtend> downloadThumbnailList = new List<IResExtend>();
        #endregion
    }
}
