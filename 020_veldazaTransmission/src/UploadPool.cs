using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand<object>;

namespace veldaza.Transmission
{
    /// <summary>
    /// The upload queue: one upload at a time, in the order added. A finished upload moves to
    /// UploadCompleteList, which is stored as "uploadcompletelist" (see Cache) and read back by
    /// Initialize, at login.
    /// </summary>
    public static class UploadPool
    {
        private const string CompleteFile = "uploadcompletelist";
        private static readonly object gate = new object();
        private static SynchronizationContext ui;

        /// <summary>The queue (also as UploadList).</summary>
        public static ObservableCollection<UploadModel<object>> _UploadList = new ObservableCollection<UploadModel<object>>();

        public static ObservableCollection<UploadModel<object>> UploadList
        {
            get { return _UploadList; }
        }

        public static ObservableCollection<UploadModel<object>> UploadCompleteList { get; } = new ObservableCollection<UploadModel<object>>();

        /// <summary>
        /// Raised when an upload is done, once per post command with that command's model as sender
        /// (the record the platform now holds), or with the upload itself when it has none.
        /// </summary>
        public static event EventHandler UploadCompleted;

        /// <summary>Raised with the text of the start-all/pause-all button as sender: "全部暂停" while an upload runs, else "全部开始".</summary>
        public static event EventHandler UploadState;

        /// <summary>Puts the upload given as parameter back into the queue, first in line.</summary>
        public static ICommand PlayCommand { get; } = new RelayCommand(parameter =>
        {
            var model = parameter as UploadModel<object>;
            if (model == null)
                return;
            model.UploadStatus = UploadStatus.等待上传;
            GetStart(model);
        });

        /// <summary>Pauses the upload given as parameter.</summary>
        public static ICommand PauseCommand { get; } = new RelayCommand(parameter =>
        {
            (parameter as UploadModel<object>)?.Stop();
            GetStart(null);
        });

        /// <summary>Called on the UI thread at login: list changes run there from now on; the finished uploads are read back.</summary>
        public static void Initialize()
        {
            ui = SynchronizationContext.Current;
            PoolHelper.Load(CompleteFile, UploadCompleteList);
        }

        public static void Add(UploadModel<object> model)
        {
            if (_UploadList.Contains(model))
                return;
            model.PropertyChanged += Model_PropertyChanged;
            _UploadList.Add(model);
            GetStart(null);
        }

        /// <summary>Stops the upload and takes it out of the queue.</summary>
        public static void Remove(UploadModel<object> model)
        {
            model.PropertyChanged -= Model_PropertyChanged;
            model.Stop();
            _UploadList.Remove(model);
            GetStart(null);
        }

        /// <summary>Stores UploadCompleteList (ssk binary form of the ObservableCollection).</summary>
        public static void Cache()
        {
            PoolHelper.Save(CompleteFile, UploadCompleteList);
        }

        /// <summary>Unless an upload is running, starts the waiting one given, or else the first waiting one, on a worker thread.</summary>
        public static void GetStart(object model)
        {
            lock (gate)
            {
                if (!_UploadList.Any(m => m.UploadStatus == UploadStatus.正在上传))
                {
                    UploadModel<object> next = _UploadList.FirstOrDefault(m => m == model && m.UploadStatus == UploadStatus.等待上传)
                        ?? _UploadList.FirstOrDefault(m => m.UploadStatus == UploadStatus.等待上传);
                    if (next != null)
                    {
                        next.UploadStatus = UploadStatus.正在上传;
                        int round = next.Round;
                        Task.Factory.StartNew(() => next.Start(round));
                    }
                }
                UploadState?.Invoke(_UploadList.Any(m => m.UploadStatus == UploadStatus.正在上传) ? "全部暂停" : "全部开始", EventArgs.Empty);
            }
        }

        private static void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = (UploadModel<object>)sender;
            if (e.PropertyName != "UploadStatus")
                return;
            if (model.UploadStatus == UploadStatus.已完成)
                PoolHelper.Run(ui, () =>
                {
                    model.PropertyChanged -= Model_PropertyChanged;
                    _UploadList.Remove(model);
                    UploadCompleteList.Insert(0, model);
                    Cache();
                    foreach (object record in model.PostCommands?.Length > 0 ? model.PostCommands.Select(c => c.Model) : new object[] { model })
                        UploadCompleted?.Invoke(record, EventArgs.Empty);
                    GetStart(null);
                });
            else if (model.UploadStatus == UploadStatus.已失败)
                PoolHelper.Run(ui, () => GetStart(null));
        }
    }
}
