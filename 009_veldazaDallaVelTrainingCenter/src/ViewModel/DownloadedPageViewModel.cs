using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core.Download;
using NLog;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// The view model of the downloaded page.
    /// </summary>
    public class DownloadedPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The locker
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// The downloaded vm
        /// </summary>
        private static DownloadedPageViewModel downloadedVM;

        /// <summary>
        /// The _clear all record command
        /// </summary>
        private RelayCommand _clearAllRecordCommand;
        /// <summary>
        /// The _downloaded task list
        /// </summary>
        private ObservableCollection<DownloadedTaskItemViewModel> _downloadedTaskList = new ObservableCollection<DownloadedTaskItemViewModel>();
        /// <summary>
        /// The logger
        /// </summary>
        private ILogger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadedPageViewModel"/> class.
        /// </summary>
        public DownloadedPageViewModel()
        {
            // Receives the file id under the "DownloadedStatusChanged" token.
            // DownloadedTaskItemViewModel sends it after its task record has been removed.
            Messenger.Default.Register<long>(this, "DownloadedStatusChanged", new Action<long>(DownloadedStatusChanged));
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static DownloadedPageViewModel Instance
        {
            get
            {
                // The lock ensures that concurrent first reads create only one instance. Each
                // instance registers for the message in its constructor, so a second instance
                // would handle every clear a second time.
                lock (locker)
                {
                    if (downloadedVM == null)
                    {
                        downloadedVM = new DownloadedPageViewModel();
                    }
                }

                return downloadedVM;
            }
        }

        /// <summary>
        /// Gets the clear all record command.
        /// </summary>
        /// <value>The clear all record command.</value>
        public RelayCommand ClearAllRecordCommand
        {
            get
            {
                if (_clearAllRecordCommand == null)
                {
                    // The command is enabled only while the list has at least one entry.
                    _clearAllRecordCommand = new RelayCommand(() => ClearAllRecordCommandExecute(), () => DownloadedTaskList.Any());
                }

                return _clearAllRecordCommand;
            }
        }

        /// <summary>
        /// Gets or sets the downloaded task list.
        /// </summary>
        /// <value>The downloaded task list.</value>
        public ObservableCollection<DownloadedTaskItemViewModel> DownloadedTaskList
        {
            get { return _downloadedTaskList; }
            set
            {
                _downloadedTaskList = value;
                RaisePropertyChanged(() => DownloadedTaskList);
            }
        }

        /// <summary>
        /// Initializes the downloaded.
        /// </summary>
        public void InitDownloaded()
        {
            // The list is rebuilt from scratch on each call. Ids that have already been added are
            // skipped, so a file listed twice by TaskManager appears only once.
            DownloadedTaskList.Clear();
            var completedList = TaskManager.Instance.GetCompletedList();
            foreach (var item in completedList)
            {
                if (!DownloadedTaskList.Any(element => element.FileId == item.FileId))
                {
                    DownloadedTaskList.Add(new DownloadedTaskItemViewModel(item));
                }
            }
        }

        /// <summary>
        /// Clears the record command execute.
        /// </summary>
        private void ClearAllRecordCommandExecute()
        {
            // Each row clears itself through its own command. That command is gated on FileId !=
            // 0, and it reports back here through the message.
            for (var i = DownloadedTaskList.Count - 1; i >= 0; i--)
            {
                if (DownloadedTaskList[i].ClearRecordCommand.CanExecute(null))
                {
                    DownloadedTaskList[i].ClearRecordCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Downloadeds the status changed.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        private void DownloadedStatusChanged(long fileId)
        {
            // Ids that are not in this list are ignored, and nothing on disk is touched for them.
            var file = DownloadedTaskList.FirstOrDefault(x => x.FileId == fileId);
            if (file == null)
            {
                return;
            }

            // FullPath can be either the raw download file or the folder unpacked from it. Both
            // cases are checked, and a folder is deleted recursively.
            var path = file.FilePath.FullPath;
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }

            DownloadedTaskList.Remove(file);

            // Other views are kept in step. The item is dropped from VirtualRealia, and its shop
            // item goes back to CanDown so it can be downloaded again.
            VirtualRealiaViewModel.Instance.RemoveItem(fileId);

            ShoppingItemModel itemModel = ShoppingPageViewModel.Instance.ShoppingItemModels.FirstOrDefault(x => x.UserVbDesItem.vbId == fileId);
            if (itemModel != null)
            {
                itemModel.ItemType = ItemType.CanDown;
            }
        }
    }
}
