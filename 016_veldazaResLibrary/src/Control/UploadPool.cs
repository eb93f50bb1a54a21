/*
 * Keeps one process-wide queue of resource uploads, saved to a binary cache file so it survives
 * restarts, and runs at most MAX_UPLOAD_COUNT of them at a time. Add puts new items in the queue,
 * and StartInfo picks the next waiting item and runs it on a background task. Status changes and
 * deletions raised by each item come back through Info_PropertyChanged and Info_Deleted, which
 * start the next item and rewrite the cache. All state is static and shared by every caller.
 */
namespace veldaza.ResLibrary.Control
{
    using veldaza.ResLibrary;
    using veldaza.ResLibrary.Model;
    using Serializer = ssk.Serializer;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Threading.Tasks;

    public class UploadPool
    {
        /// <summary>
        /// Full path of the binary file that holds the serialized queue; Cache writes it and the
        /// static constructor reads it.
        /// </summary>
        private static string _CachePath;
        /// <summary>
        /// Limit on how many items StartInfo lets be in the Uploading status at once; the static
        /// constructor sets it to 1.
        /// </summary>
        public static int MAX_UPLOAD_COUNT;
        private static ObservableCollection<VECResourcesUpload> _UploadingList;

        public static event Globals.OnDeleteing Deleteing;

        public static event Globals.OnEvented Deleted;

        public static event EventHandler ItemStatusChanged;

        /// <summary>
        /// Builds an empty queue first so the class works when no cache exists or it cannot be
        /// read. Any read or deserialize error is logged and leaves that empty list in place.
        /// </summary>
        static UploadPool()
        {
            MAX_UPLOAD_COUNT = 1;
            _CachePath = Globals.appCachePath + @"\UploadCahce.dat";
            _UploadingList = new ObservableCollection<VECResourcesUpload>();
            _UploadingList.CollectionChanged += new NotifyCollectionChangedEventHandler(_UploadingList_CollectionChanged);
            if (File.Exists(_CachePath))
            {
                try
                {
                    ObservableCollection<VECResourcesUpload> newInfoList = Serializer.Binary.BinaryDeserialize(File.ReadAllBytes(_CachePath)) as ObservableCollection<VECResourcesUpload>;
                    if (newInfoList != null)
                    {
                        // The restored list replaces the empty one, so the collection-changed
                        // handler must be attached again to keep the cache saved.
                        _UploadingList = newInfoList;
                        _UploadingList.CollectionChanged += new NotifyCollectionChangedEventHandler(_UploadingList_CollectionChanged);
                        foreach (VECResourcesUpload model in _UploadingList)
                        {
                            // No upload is running in a new process, so an item saved as Uploading
                            // would hold a slot forever; setting it back to Wait lets StartInfo
                            // pick it again.
                            if (model.CurrentUploadStatus == UploadStatus.Uploading)
                            {
                                model.CurrentUploadStatus = UploadStatus.Wait;
                            }
                            model.Deleted += new Globals.OnEvented(UploadPool.Info_Deleted);
                            model.PropertyChanged += new PropertyChangedEventHandler(UploadPool.Info_PropertyChanged);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Common.SaveLog(exception.Message + "\r\n" + exception.StackTrace);
                }
                // Runs only when a cache file existed; it resumes the first waiting item from the
                // earlier session.
                StartInfo();
            }
        }

        public static void PauseALL()
        {
        }

        public static void Add(VECResourcesUpload Info)
        {
            try
            {
                // Items are told apart by LocalResPath, so adding a second item with the same path
                // does nothing.
                if (UploadingList.FirstOrDefault<VECResourcesUpload>(
                    p => p.LocalResPath == Info.LocalResPath) == null)
                {
                    // Adding to the list raises CollectionChanged, which writes the cache before
                    // the item is set to wait and its handlers are attached.
                    UploadingList.Add(Info);
                    Info.Wait();
                    Info.PropertyChanged += new PropertyChangedEventHandler(UploadPool.Info_PropertyChanged);
                    Info.Deleted += new Globals.OnEvented(UploadPool.Info_Deleted);
                    StartInfo();
                }
            }
            catch (Exception exception)
            {
                Common.SaveLog(exception.Message + "\r\n" + exception.StackTrace);
            }
        }

        private static void Info_Deleted(object sender, string args)
        {
            VECResourcesUpload Info = sender as VECResourcesUpload;
            if (Info == null)
            {
                throw new ArgumentNullException("类型异常");
            }
            try
            {
                // Any Deleteing handler can cancel the delete by returning false; with no handler
                // the delete always goes ahead.
                if ((Deleteing != null) && !Deleteing())
                {
                    return;
                }
                if (_UploadingList.FirstOrDefault<VECResourcesUpload>(model => model.LocalResPath == Info.LocalResPath) != null)
                {
                    Info.Wait();
                    _UploadingList.Remove(Info);
                }
                if (Deleted != null)
                {
                    // Listeners get a null sender and an empty string, not the deleted item.
                    Deleted(null, "");
                }
            }
            catch (Exception exception)
            {
                Common.SaveLog(exception.Message + "\r\n" + exception.StackTrace);
            }
        }

        private static void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VECResourcesUpload Info = sender as VECResourcesUpload;
            if (Info == null)
            {
                return;
            }
            string strPropertyName = e.PropertyName;
            if (strPropertyName == "CurrentUploadStatus")
            {
                UploadStatus CurrentUploadStatus = Info.CurrentUploadStatus;
                // Each of these statuses means an item has given up its upload slot, so the next
                // waiting item may start. Other status changes only update the cache.
                if ((CurrentUploadStatus == UploadStatus.Pause) || (CurrentUploadStatus == UploadStatus.Complete) || (CurrentUploadStatus == UploadStatus.Faulted))
                {
                    StartInfo();
                }
                Cache();
            }
        }

        private static void _UploadingList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Cache();
        }

        /// <summary>
        /// Writes the whole queue again on every call. The old file is removed before the new bytes
        /// are written, and a failed write is only logged.
        /// </summary>
        private static void Cache()
        {
            try
            {
                byte[] bts = Serializer.Binary.BinarySerialize(_UploadingList);
                if (File.Exists(_CachePath))
                {
                    File.Delete(_CachePath);
                }
                File.WriteAllBytes(_CachePath, bts);
            }
            catch (Exception exception)
            {
                Common.SaveLog(exception.Message + "\r\n" + exception.StackTrace);
            }
        }

        private static void StartInfo()
        {
            try
            {
                // Example: with MAX_UPLOAD_COUNT at 1 and one item already Uploading, the count is
                // 1, which is not below 1, so nothing new starts.
                if (_UploadingList.Count<VECResourcesUpload>(model => model.CurrentUploadStatus == UploadStatus.Uploading) < MAX_UPLOAD_COUNT)
                {
                    VECResourcesUpload item = _UploadingList.FirstOrDefault<VECResourcesUpload>(p =>
                            (p.CurrentUploadStatus == UploadStatus.Wait));
                    if (item != null)
                    {
                        // The status is set before the task starts, so a StartInfo call made at
                        // once after this counts the item and does not start a second upload.
                        item.CurrentUploadStatus = UploadStatus.Uploading;
                        Task tt = new Task(delegate
                        {
                            try
                            {
                                // Runs on a thread-pool task; an exception here is logged and does
                                // not reach the caller of StartInfo.
                                item.Start();
                            }
                            catch (Exception e)
                            {
                                Common.SaveLog(e.Message + "\r\n" + e.StackTrace);
                            }
                        });
                        tt.Start();
                    }
                }
                // Raised on every StartInfo call, whether or not an item was started.
                if (ItemStatusChanged != null)
                {
                    ItemStatusChanged(null, new EventArgs());
                }
            }
            catch (Exception exception)
            {
                Common.SaveLog(exception.Message + "\r\n" + exception.StackTrace);
            }
        }

        public static bool Remove(VECResourcesUpload Info)
        {
            return true;
        }

        public static void Pause(VECResourcesUpload Info)
        {
        }

        public static void Continue(VECResourcesUpload Info)
        {
        }

        /// <summary>
        /// Exposes the live collection itself, so a caller that adds to it directly bypasses Add's
        /// duplicate check and handler setup.
        /// </summary>
        public static ObservableCollection<VECResourcesUpload> UploadingList
        {
            get
            {
                return _UploadingList;
            }
        }
    }
}
