using System;
using System.IO;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Events;
using veldaza.DallaVel.Model;
using FileTypeEnum = veldaza.DallaVel.Core.FileTypeEnum;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// The view model of a downloading task item.
    /// </summary>
    public class DownloadingTaskItemViewModel : ViewModelBase
    {
        /// <summary>
        /// The _disk file
        /// </summary>
        public LocalDiskFile _diskFile;
        /// <summary>
        /// The _download progerss
        /// </summary>
        private DataSize _downloadProgerss;

        /// <summary>
        /// The _download speed
        /// </summary>
        private DataSize _downloadSpeed;
        /// <summary>
        /// The _cancel task command
        /// </summary>
        private RelayCommand _cancelTaskCommand;

        /// <summary>
        /// The _download state
        /// </summary>
        private DownloadStateEnum _downloadState = DownloadStateEnum.Waiting;


        /// <summary>
        /// The _is release zip
        /// </summary>
        public bool _isReleaseZip;
        /// <summary>
        /// The _open folder command
        /// </summary>
        private RelayCommand _openFolderCommand;

        /// <summary>
        /// The _pause task command
        /// </summary>
        private RelayCommand _pauseTaskCommand;

        /// <summary>
        /// The _start task command
        /// </summary>
        private RelayCommand _startTaskCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadingTaskItemViewModel"/> class.
        /// </summary>
        public DownloadingTaskItemViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadingTaskItemViewModel"/> class.
        /// </summary>
        /// <param name="userVbDes">The user els.</param>
        public DownloadingTaskItemViewModel(UserVbDes userVbDes)
        {
            // The path is built as UserDataPath + "\Data\Download\" + vbCode; for example, code
            // "ABC" gives "<UserDataPath>\Data\Download\ABC". long.Parse throws if vbSize is null
            // or not a whole number, and then no task is created.
            _diskFile = new LocalDiskFile(userVbDes.vbId, Path.Combine(Globals.UserDataPath + @"\Data\Download\", userVbDes.vbCode), userVbDes.vbName, userVbDes.vbThumbnail, FileTypeEnum.NECourseC4D, long.Parse(userVbDes.vbSize), DateTime.Now, userVbDes.vbVer);
            // Constructing this view model also creates the download, so only construct it for a
            // download that should run.
            TaskManager.Instance.CreateTask(userVbDes);
            // Both registrations use no token, so every item receives every message and filters by
            // FileId. They remain in place until UnRegister is called.
            Messenger.Default.Register<DownloadProgressChangedEventArgs>(this, m => OnDownloadProgressChanged(m));
            Messenger.Default.Register<DownloadStateChangedEventArgs>(this, m => OnDownloadStateChanged(m));
        }

        /// <summary>
        /// Delegate DownloadStateChanged
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DownloadStateChangedEventArgs"/> instance containing the event data.</param>
        public delegate void DownloadStateChanged(object sender, DownloadStateChangedEventArgs args);

        /// <summary>
        /// Gets the download progress.
        /// </summary>
        /// <value>The download progress.</value>
        public DataSize DownloadProgress
        {
            get => _downloadProgerss;
            private set
            {
                _downloadProgerss = value;
                RaisePropertyChanged(() => DownloadProgress);
            }
        }

        /// <summary>
        /// Gets the download speed.
        /// </summary>
        /// <value>The download speed.</value>
        public DataSize DownloadSpeed
        {
            get => _downloadSpeed;
            private set
            {
                _downloadSpeed = value;
                RaisePropertyChanged(() => DownloadSpeed);
            }
        }

        /// <summary>
        /// Gets or sets the state of the download.
        /// </summary>
        /// <value>The state of the download.</value>
        public DownloadStateEnum DownloadState
        {
            get => _downloadState;
            set
            {
                _downloadState = value;
                RaisePropertyChanged(() => DownloadState);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is release zip.
        /// </summary>
        /// <value><c>true</c> if this instance is release zip; otherwise, <c>false</c>.</value>
        public bool IsReleaseZip
        {
            get => _isReleaseZip;
            set
            {
                _isReleaseZip = value;
                RaisePropertyChanged(() => IsReleaseZip);
            }
        }

        /// <summary>
        /// Gets the file identifier.
        /// </summary>
        /// <value>The file identifier.</value>
        public long FileId => _diskFile.FileId;

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName => _diskFile.FileName;

        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public FileLocation FilePath => _diskFile.FilePath;

        /// <summary>
        /// Gets the size of the file.
        /// </summary>
        /// <value>The size of the file.</value>
        public DataSize? FileSize => new DataSize(_diskFile.FileSize);

        /// <summary>
        /// Gets the type of the file.
        /// </summary>
        /// <value>The type of the file.</value>
        public FileTypeEnum FileType => _diskFile.FileType;

        /// <summary>
        /// Gets the image source.
        /// </summary>
        /// <value>The image source.</value>
        public System.Windows.Media.Imaging.BitmapImage ImageSource => _diskFile.FileThum;

        /// <summary>
        /// Gets the remaining time.
        /// </summary>
        /// <value>The remaining time.</value>
        public TimeSpan? RemainingTime
        {
            get
            {
                // This returns null while the speed is 0, which includes right after any state
                // change resets the speed.
                if (DownloadSpeed.BaseBValue == 0)
                {
                    return null;
                }

                // The result is whole seconds. For example, a size of 10,000,000 B with progress
                // of 4,000,000 B at 500,000 B/s gives (10,000,000 − 4,000,000) / 500,000 = 12 s.
                return new TimeSpan(0, 0, (int)Math.Round((1d * (FileSize?.BaseBValue ?? 0) - DownloadProgress.BaseBValue) / DownloadSpeed.BaseBValue));
            }
        }

        /// <summary>
        /// Gets the cancel task command.
        /// </summary>
        /// <value>The cancel task command.</value>
        public RelayCommand CancelTaskCommand
        {
            get
            {
                if (_cancelTaskCommand == null)
                {
                    // There is no CanExecute, so Cancel all runs this for every item, in any
                    // state.
                    _cancelTaskCommand = new RelayCommand(async () =>
                    {
                        await TaskManager.Instance.RemoveTask(FileId);
                    });
                }

                return _cancelTaskCommand;
            }
        }

        /// <summary>
        /// Gets the open folder command.
        /// </summary>
        /// <value>The open folder command.</value>
        public RelayCommand OpenFolderCommand
        {
            get
            {
                if (_openFolderCommand == null)
                {
                    _openFolderCommand = new RelayCommand(() =>
                    {
                        // The folder is checked at click time instead of in CanExecute, so the
                        // command always looks enabled.
                        if (Directory.Exists(FilePath.FolderPath))
                        {
                            System.Threading.Tasks.Task.Run(() =>
                            {
                                try
                                {
                                    System.Diagnostics.Process.Start("explorer.exe", FilePath.FolderPath);
                                }
                                catch
                                {
                                    // ignored
                                }
                            });
                        }
                    });
                }

                return _openFolderCommand;
            }
        }

        /// <summary>
        /// Gets the pause task command.
        /// </summary>
        /// <value>The pause task command.</value>
        public RelayCommand PauseTaskCommand
        {
            get
            {
                if (_pauseTaskCommand == null)
                {
                    // Pausing is allowed in every state except Download_Succeeded, including when
                    // the item is already paused.
                    _pauseTaskCommand = new RelayCommand(async () =>
                    {
                        await TaskManager.Instance.PauseTask(FileId);
                    }, () => DownloadState != DownloadStateEnum.Download_Succeeded);
                }

                return _pauseTaskCommand;
            }
        }

        /// <summary>
        /// Gets the start task command.
        /// </summary>
        /// <value>The start task command.</value>
        public RelayCommand StartTaskCommand
        {
            get
            {
                if (_startTaskCommand == null)
                {
                    // Starting is allowed only when the item is paused. A new item starts as
                    // Waiting, so it cannot be started here until it reports Download_Paused.
                    _startTaskCommand = new RelayCommand(async () =>
                    {
                        await TaskManager.Instance.ContinueTask(FileId);
                    }, () => DownloadState == DownloadStateEnum.Download_Paused);
                }

                return _startTaskCommand;
            }
        }

        /// <summary>
        /// Called when [download progress changed].
        /// </summary>
        /// <param name="e">The <see cref="DownloadProgressChangedEventArgs"/> instance containing the event data.</param>
        private void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            // The check on FileId is needed because every item receives every progress message.
            if (FileId == e.FileId)
            {
                if (DownloadState != DownloadStateEnum.Downloading)
                {
                    // The first progress switches the state to Downloading locally only. Nothing
                    // is forwarded from here, so the shop item is not updated by progress.
                    DownloadState = DownloadStateEnum.Downloading;
                }

                DownloadProgress = e.CurrentProgress;
                DownloadSpeed = e.CurrentSpeed;
                // RemainingTime is computed, so its change must be raised by hand after the
                // progress and speed are set.
                RaisePropertyChanged(() => RemainingTime);
            }
        }
        /// <summary>
        /// Called when [download state changed].
        /// </summary>
        /// <param name="e">The <see cref="DownloadStateChangedEventArgs"/> instance containing the event data.</param>
        private void OnDownloadStateChanged(DownloadStateChangedEventArgs e)
        {
            if (FileId == e.FileId)
            {
                // Any state change zeroes the speed so RemainingTime reads null. The last progress
                // value is kept.
                DownloadSpeed = default(DataSize);
                DownloadState = e.NewState;
                // Only these four states are passed on to DownloadingPageViewModel, and other
                // states stay local to this row.
                if (e.NewState == DownloadStateEnum.Download_Succeeded||
                    e.NewState == DownloadStateEnum.Download_Failed||
                     e.NewState == DownloadStateEnum.Downloading || 
                     e.NewState == DownloadStateEnum.Download_Paused)
                {
                    Messenger.Default.Send<DownloadStateChangedEventArgs>(e, "DownloadStatusChanged");
                }
            }
        }

        /// <summary>
        /// Uns the register.
        /// </summary>
        public void UnRegister()
        {
            // This removes both untokened registrations made in the constructor.
            Messenger.Default.Unregister(this);
        }
    }
}
