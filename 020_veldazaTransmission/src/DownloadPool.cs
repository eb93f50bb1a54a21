using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand<object>;

namespace veldaza.Transmission
{
    /// <summary>
    /// The download queue: one download at a time, in the order added. A finished download moves to
    /// DownloadCompleteList, which is stored as "downloadcompletelist" (see Cache) and read back by
    /// Initialize, at login.
    /// </summary>
    public static class DownloadPool
    {
        private const string CompleteFile = "downloadcompletelist";
        private static readonly object gate = new object();
        private static SynchronizationContext ui;

        public static ObservableCollection<DownloadModel<object>> DownloadList { get; } = new ObservableCollection<DownloadModel<object>>();

        public static ObservableCollection<DownloadModel<object>> DownloadCompleteList { get; } = new ObservableCollection<DownloadModel<object>>();

        /// <summary>Raised with the download as sender once it is in DownloadCompleteList.</summary>
        public static event EventHandler DownloadCompleted;

        /// <summary>Raised with the download as sender when Remove takes it out of the queue.</summary>
        public static event EventHandler ReMoveComPleted;

        /// <summary>Raised with the text of the start-all/pause-all button as sender: "全部暂停" while a download runs, else "全部开始".</summary>
        public static event EventHandler DoanLoadState;

        /// <summary>Pauses the download given as parameter, or puts a paused or failed one back into the queue.</summary>
        public static ICommand PlayPauseCommand { get; } = new RelayCommand(parameter =>
        {
            var model = parameter as DownloadModel<object>;
            if (model == null)
                return;
            bool queued = model.Status == DownloadStatus.Waiting || model.Status == DownloadStatus.Start || model.Status == DownloadStatus.Downloading;
            model.Status = queued ? DownloadStatus.Stop : DownloadStatus.Start;
            GetStart();
        });

        /// <summary>Called on the UI thread at login: list changes run there from now on; the finished downloads are read back.</summary>
        public static void Initialize()
        {
            ui = SynchronizationContext.Current;
            PoolHelper.Load(CompleteFile, DownloadCompleteList);
        }

        public static void Add(DownloadModel<object> model)
        {
            if (DownloadList.Contains(model))
                return;
            model.PropertyChanged += Model_PropertyChanged;
            DownloadList.Add(model);
            GetStart();
        }

        /// <summary>Stops the download and takes it out of the queue.</summary>
        public static void Remove(DownloadModel<object> model)
        {
            model.PropertyChanged -= Model_PropertyChanged;
            model.Status = DownloadStatus.Stop;
            DownloadList.Remove(model);
            ReMoveComPleted?.Invoke(model, EventArgs.Empty);
            GetStart();
        }

        /// <summary>Stores DownloadCompleteList (ssk binary form of the ObservableCollection).</summary>
        public static void Cache()
        {
            PoolHelper.Save(CompleteFile, DownloadCompleteList);
        }

        /// <summary>
        /// A finished download of the same resource (by its id, or by the file's hash when one is
        /// given), public or not alike, whose file is still there; null when there is none.
        /// </summary>
        public static DownloadModel<object> Exists(int? id, string hashCode, string name, bool isPublic)
        {
            return DownloadCompleteList.FirstOrDefault(m => (m.ResourceId == id || !string.IsNullOrEmpty(hashCode) && m.HashCode == hashCode)
                && m.IsPublic == isPublic && File.Exists(m.LocalPath));
        }

        /// <summary>Starts the first waiting download unless one is running.</summary>
        public static void GetStart()
        {
            lock (gate)
            {
                if (!DownloadList.Any(m => m.Status == DownloadStatus.Downloading))
                    DownloadList.FirstOrDefault(m => m.Status == DownloadStatus.Waiting || m.Status == DownloadStatus.Start)?.Download();
                DoanLoadState?.Invoke(DownloadList.Any(m => m.Status == DownloadStatus.Downloading) ? "全部暂停" : "全部开始", EventArgs.Empty);
            }
        }

        private static void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = (DownloadModel<object>)sender;
            if (e.PropertyName != "Status")
                return;
            if (model.Status == DownloadStatus.Complete)
                PoolHelper.Run(ui, () =>
                {
                    model.PropertyChanged -= Model_PropertyChanged;
                    DownloadList.Remove(model);
                    DownloadCompleteList.Insert(0, model);
                    Cache();
                    DownloadCompleted?.Invoke(model, EventArgs.Empty);
                    GetStart();
                });
            else if (model.Status == DownloadStatus.Stopping)
                PoolHelper.Run(ui, GetStart);
        }
    }
}
