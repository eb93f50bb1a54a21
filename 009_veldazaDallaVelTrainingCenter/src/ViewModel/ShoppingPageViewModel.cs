/*
 * Keeps one shared shop list, reached through Instance. InitShoppingData fetches the list on a
 * worker thread and marks each tool Local if it is among the completed downloads. Then, on the UI
 * thread, it replaces the list and hands the same server list to the downloading and update pages.
 * After that, it caches each thumbnail and sets the images one at a time. The download and
 * show-item commands act on single items and reach other views through the Messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Helper;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 教具商城: the training tools the resource server lists for this machine (ResourceCore,
    /// by its MAC address), each marked downloaded or not. Loading the list also restores the
    /// unfinished downloads and finds the tools that have a newer version.
    /// </summary>
    public class ShoppingPageViewModel : ViewModelBase
    {
        private static readonly object locker = new object();
        private static ShoppingPageViewModel instance;
        private ObservableCollection<ShoppingItemModel> shoppingItemModels = new ObservableCollection<ShoppingItemModel>();
        private ShoppingItemModel selectedItem;
        private Visibility loadingVisibility = Visibility.Collapsed;
        private Visibility nullVisibility = Visibility.Collapsed;
        private RelayCommand<ShoppingItemModel> _downloadCommand;
        private RelayCommand<ShoppingItemModel> _showItemCommand;

        /// <summary>
        /// DispatcherHelper captures the current thread's dispatcher here, and InitShoppingData's
        /// worker posts back to it, so Instance should first be read on the UI thread.
        /// </summary>
        public ShoppingPageViewModel()
        {
            DispatcherHelper.Initialize();
        }

        public static ShoppingPageViewModel Instance
        {
            get
            {
                // The lock makes concurrent first reads create a single instance.
                lock (locker)
                {
                    if (instance == null)
                        instance = new ShoppingPageViewModel();
                }
                return instance;
            }
        }

        public ObservableCollection<ShoppingItemModel> ShoppingItemModels { get { return shoppingItemModels; } set { shoppingItemModels = value; RaisePropertyChanged(() => ShoppingItemModels); } }

        /// <summary>The item the item page shows.</summary>
        public ShoppingItemModel SelectedItem { get { return selectedItem; } set { selectedItem = value; RaisePropertyChanged(() => SelectedItem); } }

        public Visibility LoadingVisibility { get { return loadingVisibility; } set { loadingVisibility = value; RaisePropertyChanged(() => LoadingVisibility); } }

        public Visibility NullVisibility { get { return nullVisibility; } set { nullVisibility = value; RaisePropertyChanged(() => NullVisibility); } }

        /// <summary>Downloads a tool (or updates a downloaded one that has a newer version), then shows the downloads.</summary>
        public RelayCommand<ShoppingItemModel> DownloadCommand
        {
            get
            {
                return _downloadCommand ?? (_downloadCommand = new RelayCommand<ShoppingItemModel>(p =>
                {
                    // Only downloadable or local items act; items still downloading, unzipping or
                    // needing purchase are ignored.
                    if (p.ItemType != ItemType.CanDown && p.ItemType != ItemType.Local)
                        return;
                    // Local items are queued as well, which is the update path; ItemType is not
                    // changed here.
                    DownloadingPageViewModel.Instance.Add(p.UserVbDesItem);
                    // Only a fresh download sends 32 under "MagicControl" and 1 under
                    // "TabDownloadControl" to switch views; an update stays on the page.
                    if (p.ItemType == ItemType.CanDown)
                    {
                        Messenger.Default.Send(32, "MagicControl");
                        Messenger.Default.Send(1, "TabDownloadControl");
                    }
                }));
            }
        }

        /// <summary>Opens the item page (TabShoppingView's "ShowView" 2).</summary>
        public RelayCommand<ShoppingItemModel> ShowItemCommand
        {
            get
            {
                return _showItemCommand ?? (_showItemCommand = new RelayCommand<ShoppingItemModel>(p =>
                {
                    // Set before the message so the item page already has the item when it shows.
                    SelectedItem = p;
                    Messenger.Default.Send(2, "ShowView");
                }));
            }
        }

        public void InitShoppingData()
        {
            // The indicator stays up until the UI-thread step below finishes.
            LoadingVisibility = Visibility.Visible;
            NullVisibility = Visibility.Collapsed;
            Task.Factory.StartNew(() =>
            {
                ObservableCollection<UserVbDes> items = new ResourceCore().GetNetSources();
                var completed = TaskManager.Instance.GetCompletedUserVbDes();
                var models = items.Select(vb => new ShoppingItemModel
                {
                    UserVbDesItem = vb,
                    ItemType = completed.Any(x => x.vbId == vb.vbId) ? ItemType.Local : ItemType.CanDown
                }).ToList();
                // Every change to bound collections and to the other pages happens here, on the UI
                // thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ShoppingItemModels.Clear();
                    models.ForEach(ShoppingItemModels.Add);
                    // Both pages get the same server list: one restores unfinished downloads, the
                    // other finds version changes.
                    DownloadingPageViewModel.Instance.InitDownload(items);
                    DownUpdatePageViewModel.Instance.InitDownUpdate(items);
                    LoadingVisibility = Visibility.Collapsed;
                    NullVisibility = ShoppingItemModels.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                });
                // The thumbnails are cached under Data\Cache\img by the name after the last '/'.
                foreach (ShoppingItemModel item in models)
                {
                    // A null thumbnail becomes empty. For example, "a/b/c.png" gives the name
                    // "c.png"; an empty value or one ending in '/' gives "", which skips caching.
                    string thumbnail = item.UserVbDesItem.vbThumbnail ?? "";
                    string name = thumbnail.Substring(thumbnail.LastIndexOf('/') + 1);
                    if (name.Length > 0)
                        ImageHelper.CacheLocal(thumbnail, name);
                    // Each image is posted only after its file has been cached. The images
                    // therefore arrive one by one after the list is already visible, and an empty
                    // name is still passed on for lookup.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => item.Image = ImageHelper.GetUnityBitmapImage(name));
                }
            });
        }
    }
}
