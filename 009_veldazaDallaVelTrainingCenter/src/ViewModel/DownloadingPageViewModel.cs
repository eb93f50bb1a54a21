/*
 * Tracks the in-progress downloads shown on the downloading page through one lazily created shared
 * instance. Items enter through Add or InitDownload, and building each item view model also
 * creates its download task. The bulk commands pass work on to each item's own commands. Item view
 * models re-send state changes under the "DownloadStatusChanged" token, and this class receives
 * them to update the matching shopping item. On success it unpacks the download on a worker
 * thread, then on the UI thread moves the item to the downloaded page; on failure it removes the
 * item at once.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Events;
using veldaza.DallaVel.Core.Util;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.View;
using NLog;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.CommandWpf;
using FileInfo = System.IO.FileInfo;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// The view model of the downloading page.
    /// </summary>
    public class DownloadingPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The locker
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// The downloadingvm
        /// </summary>
        private static DownloadingPageViewModel downloadingVM;

        /// <summary>
        /// The _cancel all command
        /// </summary>
        private RelayCommand _cancelAllCommand;
        /// <summary>
        /// The _pause all command
        /// </summary>
        private RelayCommand _pauseAllCommand;
        /// <summary>
        /// The _start all command
        /// </summary>
        private RelayCommand _startAllCommand;
        /// <summary>
        /// The _download task list
        /// </summary>
        private ObservableCollection<DownloadingTaskItemViewModel> _downloadTaskList = new ObservableCollection<DownloadingTaskItemViewModel>();
        /// <summary>
        /// The logger
        /// </summary>
        private ILogger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadingPageViewModel"/> class.
        /// </summary>
        public DownloadingPageViewModel()
        {
            // DispatcherHelper captures the dispatcher of the thread running this constructor, and
            // CheckBeginInvokeOnUI later depends on it, so the first access to Instance should
            // happen on the UI thread.
            DispatcherHelper.Initialize();
            // Only messages sent with this token arrive here; item view models forward just the
            // Succeeded, Failed, Downloading and Paused states under it.
            Messenger.Default.Register<DownloadStateChangedEventArgs>(this, "DownloadStatusChanged", new Action<DownloadStateChangedEventArgs>(DownloadStatusChanged));
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static DownloadingPageViewModel Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so concurrent first
                // calls build only one instance and register with the messenger only once.
                lock (locker)
                {
                    if (downloadingVM == null)
                    {
                        downloadingVM = new DownloadingPageViewModel();
                    }
                }

                return downloadingVM;
            }
        }

        /// <summary>
        /// Gets or sets the download task list.
        /// </summary>
        /// <value>The download task list.</value>
        public ObservableCollection<DownloadingTaskItemViewModel> DownloadTaskList
        {
            get { return _downloadTaskList; }
            set
            {
                // Replacing the collection raises a change notification; the bulk commands'
                // CanExecute checks read whichever collection is current.
                _downloadTaskList = value;
                RaisePropertyChanged(() => DownloadTaskList);
            }
        }

        /// <summary>
        /// Adds the specified user els.
        /// </summary>
        /// <param name="userVbDes">The user els.</param>
        public void Add(UserVbDes userVbDes)
        {
            // An id that is already listed is ignored, so calling Add twice for the same item
            // never creates a second task.
            if (DownloadTaskList.Any(x => x.FileId == userVbDes.vbId))
            {
                return;
            }

            // An item that is already downloaded gets no new task; if the update page also lists
            // it, its id is sent with the "DownUpdateStatusChanged" token so that page can handle
            // it.
            if (DownloadedPageViewModel.Instance.DownloadedTaskList.Any(x => x.FileId == userVbDes.vbId))
            {
                if (DownUpdatePageViewModel.Instance.DownUpdateTaskList.Any(x => x.FileId == userVbDes.vbId))
                {
                    Messenger.Default.Send<long>(userVbDes.vbId, "DownUpdateStatusChanged");
                }

                return;
            }

            // The item's constructor creates the task in TaskManager and subscribes to progress
            // and state messages, so it must only run after both guards above have passed.
            var downloadTaskItemViewModel = new DownloadingTaskItemViewModel(userVbDes);
            DownloadTaskList.Add(downloadTaskItemViewModel);
        }

        /// <summary>
        /// Initializes the download.
        /// </summary>
        /// <param name="items">The items.</param>
        public void InitDownload(ObservableCollection<UserVbDes> items)
        {
            // Restores unfinished tasks without clearing the list first; a task is added only if
            // it is not already listed and some entry in items has a matching vbId, and all other
            // tasks are skipped.
            var suspendedList = TaskManager.Instance.GetUncompletedList();
            foreach (var item in suspendedList)
            {
                if (!DownloadTaskList.Any(element => element.FileId == item.FileId))
                {
                    var userVbDes = items.FirstOrDefault(x => x.vbId == item.FileId);
                    if (userVbDes != null)
                    {
                        var root = new DownloadingTaskItemViewModel(userVbDes);
                        DownloadTaskList.Add(root);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the cancel all command.
        /// </summary>
        /// <value>The cancel all command.</value>
        public RelayCommand CancelAllCommand
        {
            get
            {
                if (_cancelAllCommand == null)
                {
                    // The command is enabled only while the list has entries; an empty list
                    // disables it.
                    _cancelAllCommand = new RelayCommand(() => CancelAllCommandExecute(), () => DownloadTaskList.Any());
                }

                return _cancelAllCommand;
            }
        }

        /// <summary>
        /// Gets the pause all command.
        /// </summary>
        /// <value>The pause all command.</value>
        public RelayCommand PauseAllCommand
        {
            get
            {
                if (_pauseAllCommand == null)
                {
                    _pauseAllCommand = new RelayCommand(() => PauseAllCommandExecute(), () => DownloadTaskList.Any());
                }

                return _pauseAllCommand;
            }
        }

        /// <summary>
        /// Gets the start all command.
        /// </summary>
        /// <value>The start all command.</value>
        public RelayCommand StartAllCommand
        {
            get
            {
                if (_startAllCommand == null)
                {
                    _startAllCommand = new RelayCommand(() => StartAllCommandExecute(), () => DownloadTaskList.Any());
                }

                return _startAllCommand;
            }
        }

        /// <summary>
        /// Cancels all command execute.
        /// </summary>
        private void CancelAllCommandExecute()
        {
            // Each item is tried in turn, and one item's CanExecute result does not affect the
            // others.
            foreach (var downloadTask in DownloadTaskList)
            {
                if (downloadTask.CancelTaskCommand.CanExecute(null))
                {
                    downloadTask.CancelTaskCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Pauses all command execute.
        /// </summary>
        private void PauseAllCommandExecute()
        {
            foreach (var downloadTask in DownloadTaskList)
            {
                // The item's pause command refuses items already in Download_Succeeded, so those
                // are skipped.
                if (downloadTask.PauseTaskCommand.CanExecute(null))
                {
                    downloadTask.PauseTaskCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Starts all command execute.
        /// </summary>
        private void StartAllCommandExecute()
        {
            foreach (var downloadTask in DownloadTaskList)
            {
                // Only items in Download_Paused pass the item's CanExecute check, so running tasks
                // are not started again.
                if (downloadTask.StartTaskCommand.CanExecute(null))
                {
                    downloadTask.StartTaskCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Downloads the status changed.
        /// </summary>
        /// <param name="e">The <see cref="DownloadStateChangedEventArgs"/> instance containing the event data.</param>
        private void DownloadStatusChanged(DownloadStateChangedEventArgs e)
        {
            try
            {
                // Messages for ids not in this list are dropped, for example a late state change
                // for an item that has already been removed.
                var file = DownloadTaskList.FirstOrDefault(item => item.FileId == e.FileId);
                if (file == null)
                {
                    return;
                }

                ShoppingItemModel itemModel = ShoppingPageViewModel.Instance.ShoppingItemModels.FirstOrDefault(x => x.UserVbDesItem.vbId == e.FileId);
                if (itemModel != null)
                {
                    // Maps the new state onto the shop item: Downloading becomes InDown,
                    // Download_Succeeded becomes UnZip and Download_Failed becomes CanDown. Any
                    // other state, such as Download_Paused, becomes CanBuy.
                    switch (e.NewState)
                    {
                        case DownloadStateEnum.Downloading:
                            itemModel.ItemType = ItemType.InDown;
                            break;
                        case DownloadStateEnum.Download_Succeeded:
                            itemModel.ItemType = ItemType.UnZip;
                            break;
                        case DownloadStateEnum.Download_Failed:
                            itemModel.ItemType = ItemType.CanDown;
                            break;
                        default:
                            itemModel.ItemType = ItemType.CanBuy;
                            break;
                    }
                }

                switch (e.NewState)
                {
                    case DownloadStateEnum.Download_Succeeded:
                        try
                        {
                            Task.Factory.StartNew(() =>
                            {
                                // A download saved at ".../Download/ab12" gets the sibling name
                                // ".../Download/ab12.zip". Any leftover file with that name is
                                // deleted first, because MoveTo throws when the destination
                                // exists.
                                var zip = Path.ChangeExtension(file.FilePath.FullPath, "zip");
                                var fileInfo = new FileInfo(file.FilePath.FullPath);
                                File.Delete(zip);
                                fileInfo.MoveTo(zip);
                                logger.Info("资源解压开始：");
                                logger.Info(zip);
                                logger.Info(file.FilePath.FullPath);
                                // The flag stays set while unpacking; if anything throws, the
                                // continuation below clears it again.
                                file.IsReleaseZip = true;
                                // The archive is unpacked into the original path, which the move
                                // above has freed; after MoveTo, fileInfo refers to the .zip, so
                                // the next Delete removes the archive.
                                ZipHelper.UnZip(zip, file.FilePath.FullPath);
                                file.IsReleaseZip = false;
                                logger.Info("资源解压完成.");
                                fileInfo.Delete();

                                // If the item left the list while unpacking, for example through
                                // cancellation, it is not moved to the downloaded page.
                                if (!DownloadTaskList.Any(x => x.FileId == file.FileId))
                                {
                                    return;
                                }

                                // The bound collections must change on the dispatcher thread;
                                // InitDownloaded rebuilds the downloaded list from TaskManager's
                                // completed list, so the new item shows up there.
                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    DownloadTaskList.Remove(file);
                                    DownloadedPageViewModel.Instance.InitDownloaded();
                                    VirtualRealiaViewModel.Instance.AddItem(e.FileId);
                                    if (itemModel != null)
                                    {
                                        itemModel.ItemType = ItemType.Local;
                                    }
                                });
                            }).ContinueWith(t =>
                            {
                                // Runs only when the unpack task faulted; it clears the unpack
                                // flag, logs the base exception's message and shows the error box
                                // on the UI thread.
                                file.IsReleaseZip = false;
                                logger.Error("资源解压异常：" + t.Exception.GetBaseException().Message);
                                DispatcherHelper.CheckBeginInvokeOnUI(() => JMessageBox.Show(true, "下载文件异常，请稍后重试。"));
                            }, TaskContinuationOptions.OnlyOnFaulted);
                        }
                        catch (Exception er)
                        {
                            // Catches only errors raised while scheduling the task; errors thrown
                            // inside it reach the continuation above instead.
                            logger.Error("资源解压异常：" + er.Message);
                            JMessageBox.Show(true, "下载文件异常，请稍后重试。");
                        }

                        break;
                    case DownloadStateEnum.Download_Failed:
                        // Failure is handled right away on the messaging thread: the item is
                        // removed, the downloaded list is rebuilt and the item is taken out of the
                        // virtual realia view.
                        if (!DownloadTaskList.Any(x => x.FileId == file.FileId))
                        {
                            return;
                        }

                        DownloadTaskList.Remove(file);
                        DownloadedPageViewModel.Instance.InitDownloaded();
                        VirtualRealiaViewModel.Instance.RemoveItem(e.FileId);
                        break;
                }
            }
            catch (Exception er)
            {
                throw er;
            }
        }
    }
}
