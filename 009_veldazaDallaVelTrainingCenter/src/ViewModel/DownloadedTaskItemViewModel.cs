using System;
using System.IO;
using System.Diagnostics;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Events;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// The view model of a downloaded task item.
    /// </summary>
    public class DownloadedTaskItemViewModel : ViewModelBase
    {
        /// <summary>
        /// The _clear record command
        /// </summary>
        private RelayCommand _clearRecordCommand;
        /// <summary>
        /// The _disk file
        /// </summary>
        private LocalDiskFile _diskFile;
        /// <summary>
        /// The _open file command
        /// </summary>
        private RelayCommand _openFileCommand;
        /// <summary>
        /// The _open folder command
        /// </summary>
        private RelayCommand _openFolderCommand;
        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadedTaskItemViewModel"/> class.
        /// </summary>
        /// <param name="diskFile">The disk file.</param>
        public DownloadedTaskItemViewModel(LocalDiskFile diskFile)
        {
            _diskFile = diskFile;
            // The time is formatted once, at construction, as 24-hour time to the minute.
            CompletedTime = diskFile.CompletedTime.ToString("yyyy-MM-dd HH:mm");
        }
        /// <summary>
        /// Gets the clear record command.
        /// </summary>
        /// <value>The clear record command.</value>
        public RelayCommand ClearRecordCommand
        {
            get
            {
                if (_clearRecordCommand == null)
                {
                    // The message is sent only after RemoveTask completes, and
                    // DownloadedPageViewModel then deletes the files and the row. If RemoveTask
                    // throws, the exception is swallowed, and the row and files stay as they are.
                    _clearRecordCommand = new RelayCommand(async () =>
                    {
                        try
                        {
                            await TaskManager.Instance.RemoveTask(FileId);
                            Messenger.Default.Send<long>(FileId, "DownloadedStatusChanged");
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }, () => FileId != 0);
                }

                return _clearRecordCommand;
            }
        }

        /// <summary>
        /// Gets the completed time.
        /// </summary>
        /// <value>The completed time.</value>
        public string CompletedTime { get; }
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
        /// Gets the open file command.
        /// </summary>
        /// <value>The open file command.</value>
        public RelayCommand OpenFileCommand
        {
            get
            {
                if (_openFileCommand == null)
                {
                    _openFileCommand = new RelayCommand(() =>
                    {
                        // The shell launch runs on a thread-pool thread so the UI is not blocked.
                        // Any launch failure is ignored.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            try
                            {
                                Process.Start(new ProcessStartInfo { FileName = FilePath.FullPath });
                            }
                            catch
                            {
                                // ignored
                            }
                        });
                    }, () => File.Exists(FilePath.FullPath));
                }

                return _openFileCommand;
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
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            try
                            {
                                // The command opens Explorer at the containing folder. It is
                                // enabled only while that folder exists, and launch failures are
                                // ignored.
                                Process.Start("explorer.exe", FilePath.FolderPath);
                            }
                            catch
                            {
                                // ignored
                            }
                        });
                    }, () => Directory.Exists(FilePath.FolderPath));
                }

                return _openFolderCommand;
            }
        }
    }
}
