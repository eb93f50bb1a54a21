/*
 * Backs the transfer page's tab headers and selected tab. Each header shows a count taken from one
 * of four static pool collections: uploads and downloads, each in progress and completed. The
 * constructor picks a starting tab and sets the texts from the current counts. It then subscribes
 * to each collection's CollectionChanged, so each handler recomputes its own header text. Only
 * additions to the in-progress lists move the selected tab.
 */
using veldaza.Transmission;

namespace veldaza.DallaVel.WPF.ViewModel.TransMission
{
    /// <summary>
    /// 下载
    /// </summary>
    public class PageTransMissionViewModel : ViewModelBase
    {
        /// <summary>
        /// 单例模式
        /// </summary>
        private static PageTransMissionViewModel _instance = null;

        /// <summary>
        /// 单例模式
        /// </summary>
        public static PageTransMissionViewModel Instance
        {
            // Lazy singleton: created on first read, and the setter can replace it.
            get
            {
                if (_instance == null)
                {
                    _instance = new PageTransMissionViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        /// <summary>
        /// Header text shown when the download list is empty; the constructor and handlers append a
        /// count when it is not.
        /// </summary>
        private string _downStr = "正在下载";
        public string DownStr
        {
            get { return _downStr; }
            set
            {
                _downStr = value;
                this.NotifyPropertyChanged("DownStr");
            }
        }

        private string _uploadStr = "正在上传";
        public string UploadStr
        {
            get { return _uploadStr; }
            set
            {
                _uploadStr = value;
                this.NotifyPropertyChanged("UploadStr");
            }
        }

        private string _uploadCompleteStr = "上传完成";
        public string UploadCompleteStr
        {
            get { return _uploadCompleteStr; }
            set
            {
                _uploadCompleteStr = value;
                this.NotifyPropertyChanged("UploadCompleteStr");
            }
        }

        private string _downCompleteStr = "下载完成";
        public string DownCompleteStr
        {
            get { return _downCompleteStr; }
            set
            {
                _downCompleteStr = value;
                this.NotifyPropertyChanged("DownCompleteStr");
            }
        }

        /// <summary>
        /// Selected tab index. The code uses 0 for uploads in progress, 1 for downloads in
        /// progress, 2 for completed uploads and 3 for completed downloads.
        /// </summary>
        private int _itemIndex;
        public int ItemIndex
        {
            get { return _itemIndex; }
            set
            {
                _itemIndex = value;
                this.NotifyPropertyChanged("ItemIndex");
            }
        }


        public PageTransMissionViewModel()
        {
            // Example: with 3 entries in UploadList, UploadStr becomes "正在上传（3）"; with none it
            // stays "正在上传".
            SeteItemIndex();
            UploadStr = UploadPool.UploadList.Count > 0 ? string.Format("正在上传（{0}）", UploadPool.UploadList.Count) : "正在上传";
            DownStr = DownloadPool.DownloadList.Count > 0 ? string.Format("正在下载（{0}）", DownloadPool.DownloadList.Count) : "正在下载";
            UploadCompleteStr = UploadPool.UploadCompleteList.Count > 0 ? string.Format("上传完成（{0}）", UploadPool.UploadCompleteList.Count) : "上传完成";
            DownCompleteStr = DownloadPool.DownloadCompleteList.Count > 0 ? string.Format("下载完成（{0}）", DownloadPool.DownloadCompleteList.Count) : "下载完成";
            // These are subscriptions to static collections, so each instance constructed adds
            // another set of handlers.
            DownloadPool.DownloadList.CollectionChanged += DownloadList_CollectionChanged;
            DownloadPool.DownloadCompleteList.CollectionChanged += DownloadCompleteList_CollectionChanged;
            UploadPool.UploadList.CollectionChanged += UploadList_CollectionChanged;
            UploadPool.UploadCompleteList.CollectionChanged += UploadCompleteList_CollectionChanged;
        }

        private void SeteItemIndex()
        {
            // Priority order: uploads in progress, downloads in progress, completed downloads,
            // completed uploads. When all four are empty, ItemIndex keeps its current value, which
            // is 0 for a new instance.
            if (UploadPool.UploadList.Count > 0)
            {
                ItemIndex = 0;
            }
            else if (DownloadPool.DownloadList.Count > 0)
            {
                ItemIndex = 1;
            }
            else if (DownloadPool.DownloadCompleteList.Count > 0)
            {
                ItemIndex = 3;
            }
            else if (UploadPool.UploadCompleteList.Count > 0)
            {
                ItemIndex = 2;
            }
        }

        private void UploadList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UploadStr = UploadPool.UploadList.Count > 0 ? string.Format("正在上传（{0}）", UploadPool.UploadList.Count) : "正在上传";
            // Only Add changes the selected tab; every other action just refreshes the header text
            // above.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (UploadPool.UploadList.Count > 0)
                    {
                        ItemIndex = 0;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }
        }

        private void DownloadList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            DownStr = DownloadPool.DownloadList.Count > 0 ? string.Format("正在下载（{0}）", DownloadPool.DownloadList.Count) : "正在下载";

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (DownloadPool.DownloadList.Count > 0)
                    {
                        // A newly added download jumps the page to tab 1, even if another tab is
                        // selected.
                        ItemIndex = 1;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }
        }

        private void UploadCompleteList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The completed lists only refresh their header text and never change the selected
            // tab.
            UploadCompleteStr = UploadPool.UploadCompleteList.Count > 0 ? string.Format("上传完成（{0}）", UploadPool.UploadCompleteList.Count) : "上传完成"; 
        }

        private void DownloadCompleteList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            DownCompleteStr = DownloadPool.DownloadCompleteList.Count > 0 ? string.Format("下载完成（{0}）", DownloadPool.DownloadCompleteList.Count) : "下载完成";
        }
    }
}
