using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 可更新: the downloaded tools whose version on the resource server differs from the one on
    /// this machine. Updating one ("DownUpdateStatusChanged") clears the old files
    /// and downloads it again; the count goes to the download tab's badge ("TabDownloadNumber").
    /// </summary>
    public class DownUpdatePageViewModel : ViewModelBase
    {
        private static readonly object locker = new object();
        private static DownUpdatePageViewModel instance;
        private List<UserVbDes> netItems = new List<UserVbDes>();
        private ObservableCollection<DownloadedTaskItemViewModel> downUpdateTaskList = new ObservableCollection<DownloadedTaskItemViewModel>();

        public DownUpdatePageViewModel()
        {
            Messenger.Default.Register<long>(this, "DownUpdateStatusChanged", Update);
        }

        public static DownUpdatePageViewModel Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                        instance = new DownUpdatePageViewModel();
                }
                return instance;
            }
        }

        public ObservableCollection<DownloadedTaskItemViewModel> DownUpdateTaskList { get { return downUpdateTaskList; } set { downUpdateTaskList = value; RaisePropertyChanged(() => DownUpdateTaskList); } }

        /// <summary>Lists the downloaded tools of which items has another version.</summary>
        public void InitDownUpdate(IEnumerable<UserVbDes> items)
        {
            netItems = items.ToList();
            DownUpdateTaskList.Clear();
            foreach (LocalDiskFile file in TaskManager.Instance.GetCompletedList())
            {
                if (netItems.Any(x => x.vbId == file.FileId && x.vbVer != file.Version))
                    DownUpdateTaskList.Add(new DownloadedTaskItemViewModel(file));
            }
            Messenger.Default.Send(DownUpdateTaskList.Count, "TabDownloadNumber");
        }

        private async void Update(long fileId)
        {
            var row = DownUpdateTaskList.FirstOrDefault(x => x.FileId == fileId);
            UserVbDes vb = netItems.FirstOrDefault(x => x.vbId == fileId);
            if (row == null || vb == null)
                return;
            DownUpdateTaskList.Remove(row);
            Messenger.Default.Send(DownUpdateTaskList.Count, "TabDownloadNumber");
            await TaskManager.Instance.RemoveTask(fileId);
            // The downloaded page deletes the old files and marks the shop item downloadable.
            Messenger.Default.Send<long>(fileId, "DownloadedStatusChanged");
            DownloadingPageViewModel.Instance.Add(vb);
        }
    }
}
