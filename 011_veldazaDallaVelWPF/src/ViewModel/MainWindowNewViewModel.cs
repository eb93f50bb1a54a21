/*
 * Drives the main window's transfer badge, storage display and transfer-page toggle. The badge
 * count is the sum of the download and upload pool lists, recomputed whenever either collection
 * changes, and it switches the badge's visibility. Construction also starts a background task that
 * fetches system notifications and, if any exist, shows them in a modal window on the UI thread.
 * RefreshUserCurrentStorageSize likewise fetches the used storage size off the UI thread.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.Notify;
using veldaza.DallaVel.WPF.View.More;
using veldaza.DallaVel.WPF.View.TransMission;
using veldaza.Communication;
using veldaza.Transmission;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel
{
    public class MainWindowNewViewModel : WindowViewModelBase
    {
        #region underling
        /// <summary>
        /// One transmission page is created per view model, so the same page instance is shown each
        /// time the toggle is switched on.
        /// </summary>
        private PageTransMission pageTransMission = new PageTransMission();

        bool _isCheckTransMission;
        private int _downCount=0;
        private Visibility _isDownCountVisibility = Visibility.Collapsed;
        #endregion

        #region Property
        /// <summary>
        /// 是否选中传输管理
        /// </summary>
        public bool IsCheckTransMission
        {
            get
            {
                return _isCheckTransMission;
            }
            set
            {
                // Navigation happens before the field changes: true shows the transmission page,
                // and false returns to Globals.mainWindowNew.CurrentPage, which must already be
                // set. Setting the same value navigates again.
                if (value)
                {
                    Globals.mainWindowNew.NavGoPage(pageTransMission);
                }
                else
                {
                    Globals.mainWindowNew.NavGoPage(Globals.mainWindowNew.CurrentPage);
                }
                _isCheckTransMission = value;
                RaisePropertyChanged("IsCheckTransMission");
            }
        }

        /// <summary>
        /// 下载任务数量
        /// </summary>
        public int DownCount
        {
            get
            {
                return _downCount;
            }
            set
            {
                // Visibility is derived here: 2 downloads plus 1 upload gives 3 and shows the
                // badge, while 0 collapses it. The visibility change is raised before DownCount's
                // own notification.
                _downCount = value;
                if (value > 0) {
                    IsDownCountVisibility = Visibility.Visible;
                }
                else
                {
                    IsDownCountVisibility = Visibility.Collapsed;
                }
                NotifyPropertyChanged("DownCount");
            }

        }
        /// <summary>
        /// 任务数是否可见
        /// </summary>
        public Visibility IsDownCountVisibility
        {
            get
            {
                return _isDownCountVisibility;
            }
            set
            {
                _isDownCountVisibility = value;
                NotifyPropertyChanged("IsDownCountVisibility");
            }
        }

        /// <summary>
        /// 存储容量info
        /// </summary>
        private UserStorageModel _storageModel;
        public UserStorageModel StorageModel
        {
            get { return _storageModel; }
            set
            {
                _storageModel = value;
                NotifyPropertyChanged("StorageModel");
            }
        }

        #endregion

        #region 单件

        private static MainWindowNewViewModel _instance = null;
        /// <summary>
        /// Lazily created on first read and replaceable via the setter. The public constructor can
        /// still create other instances, each subscribing its own handlers to the pools.
        /// </summary>
        public static MainWindowNewViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MainWindowNewViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region create command
        private RelayCommand _transMissionListCommand = null;

        public MainWindowNewViewModel()
        {
            // With no logged-in user, StorageModel stays null.
            if (Globals.LoginUserInfo != null)
            {
                StorageModel = new UserStorageModel(Globals.LoginUserInfo.CurrentStorageSize, Globals.LoginUserInfo.MaxStorageSize);
            }
            
            // The count is seeded before subscribing, so transfers already queued at construction
            // are counted.
            DownCount = DownloadPool.DownloadList.Count + UploadPool.UploadList.Count;
            DownloadPool.DownloadList.CollectionChanged += DownloadList_CollectionChanged;
            UploadPool.UploadList.CollectionChanged += UploadList_CollectionChanged;

            //检测系统通知
            TaskFactory _tf = new TaskFactory();
            _tf.StartNew(() => {

                List<NotifyModel> notifyList = TerminalPool.Read<List<NotifyModel>>(TerminalPool.CommandList["GetSystemNotifications"].SetValue(null, null));

                if (notifyList != null && notifyList.Count > 0) {
                    // The window must be created on the UI thread, so the work is marshalled
                    // through the dispatcher. Invoke waits, keeping the background task alive
                    // until the dialog closes.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SystemNotifyWindow win = new SystemNotifyWindow(notifyList);
                        win.ShowDialog();
                    }));
                }
            });
        }

        /// <summary>
        /// 更新当前用户存储空间大小
        /// </summary>
        public void RefreshUserCurrentStorageSize() {
            TaskFactory _tf = new TaskFactory();
            _tf.StartNew(() =>
            {
                var size = TerminalPool.Read<decimal>(TerminalPool.CommandList["GetUserCurrentStorageSize"].SetValue(null, null));
                // Only a positive size updates the model, and zero or negative leaves the shown
                // size unchanged. The update call runs on the background thread.
                if (size > 0) { 
                    StorageModel.UpdateUserStorageSize(size);
                }
            });
        }

        public ICommand TransMissionListCommand
        {
            get
            {
                if (_transMissionListCommand == null)
                {
                    _transMissionListCommand = new RelayCommand(new Action<object>((param) =>
                    {
                    }));
                }
                return _transMissionListCommand;
            }
        }

        #endregion

        #region method

        /// <summary>
        /// Both handlers recompute the full sum instead of reading the event arguments, so adds,
        /// removes and resets all keep the count correct.
        /// </summary>
        private void DownloadList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            DownCount = DownloadPool.DownloadList.Count + UploadPool.UploadList.Count;

        }

        private void UploadList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DownCount = DownloadPool.DownloadList.Count + UploadPool.UploadList.Count;
        }
        #endregion
    }
}
