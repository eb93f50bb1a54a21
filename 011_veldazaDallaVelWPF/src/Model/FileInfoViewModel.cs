/*
 * Wraps a file or folder entry for a file list, adding selection, rename-edit, download-state and
 * icon properties that raise change notifications for binding. User actions arrive as commands.
 * Most commands only raise a matching event (open, navigate, paste, delete, download, open folder)
 * so the owner does the work, while copy and rename are handled here. OpenCommand tells single
 * clicks from double clicks by counting mouse releases and resetting the count on a background
 * task after 300 ms. Each instance gets its own Guid key, and CloneModel copies the display state
 * into a fresh instance for the clipboard.
 */
using veldaza.DallaVel.Model;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Command;
using veldaza.Transmission;


namespace veldaza.DallaVel.WPF.Model
{
    [Serializable]
    public class FileInfoViewModel : veldaza.DallaVel.Model.FileInfo
    {
        /// <summary>
        /// CloneModel fills this from BaseModel.TrialStatus, while TrialEndTime is not copied
        /// there.
        /// </summary>
        public int TrialStatus { get; set; }
        public DateTime TrialEndTime { get; set; }
        /// <summary>
        /// Each event is raised with this instance as sender and an empty EventArgs, and a command
        /// whose event has no subscriber does nothing.
        /// </summary>
        public event EventHandler EventOpenCommand;
        public event EventHandler EventNavigateCommand;
        public event EventHandler EventPasteCommand;
        public event EventHandler EventDelCommand;
        public event EventHandler EventDownloadCommand;
        public event EventHandler EventOpenFolderCommand;
        private bool _isDownloaded = false;
        private bool _isDownloadStarted = false;
        private bool _isEditor = false;
        private bool _isSelected = false;
        private bool _isEnabled = true;
        private DownloadModel<object> _downloadModel;

        /// <summary>
        /// New for every instance, clones from CloneModel included, so a clone never shares its
        /// original's key.
        /// </summary>
        private Guid Key { get; set; }

        public FileInfoViewModel()
        {
            Key = Guid.NewGuid();
        }

        /// <summary>
        /// Download progress handle assigned from outside; CloneModel does not carry it over.
        /// </summary>
        public DownloadModel<object> DownloadModel
        {
            get { return _downloadModel; }
            set
            {
                _downloadModel = value;
                NotifyPropertyChanged("DownloadModel");
            }
        }

        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set
            {
                // Marking the entry downloaded also ends the started state, so these setters never
                // leave both flags true. Setting false leaves IsDownloadStarted unchanged.
                if (value)
                    IsDownloadStarted = false;
                _isDownloaded = value;
                NotifyPropertyChanged("IsDownloaded");
            }
        }

        public bool IsDownloadStarted
        {
            get { return _isDownloadStarted; }
            set
            {
                _isDownloadStarted = value;
                NotifyPropertyChanged("IsDownloadStarted");
            }
        }

        public bool IsEditor
        {
            get { return _isEditor; }
            set
            {
                _isEditor = value;
                NotifyPropertyChanged("IsEditor");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Losing selection ends any rename in progress. FileListFolder is also raised so
                // bindings that listen for that name refresh on every selection change.
                if (!value && IsEditor)
                {
                    IsEditor = false;                   
                    NotifyPropertyChanged("IsEditor");
                }
                NotifyPropertyChanged("IsSelected");
                NotifyPropertyChanged("FileListFolder");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        #region 图标

        //树形tv文件列表
        private string _tileIcon;
        /// <summary>
        /// Only TileIcon raises a change notification; TilePushIcon and ListIcon are plain
        /// properties read at bind time.
        /// </summary>
        public string TileIcon
        {
            get { return _tileIcon; }
            set
            {
                _tileIcon = value;
                NotifyPropertyChanged("TileIcon");
            }
        }

        //树形tv文件列表
        public string TilePushIcon { get; set; }
        //列表模式图标资源
        public string ListIcon { get; set; }
        /// <summary>
        /// Computed from Name and Extend with no notification of its own, so call UpdateToolTip
        /// after changing either so the bound tooltip refreshes.
        /// </summary>
        public string ToolTip
        {
            get { return Name + Extend; }
        }

        public void UpdateToolTip()
        {
            NotifyPropertyChanged("ToolTip");
        }
        #endregion

        #region 资源操作


        #region 鼠标按下
        /// <summary>
        /// Number of mouse releases in the current 300 ms window; two releases before a reset task
        /// clears it count as a double click.
        /// </summary>
        int _pressCount = 0;
        /// <summary>
        /// Never set to true in this class, so every reset task sleeps and then clears the count.
        /// </summary>
        bool CounterIsStart = false;

        //鼠标按下
        public ICommand OpenCommand
        {
            // Builds a new command on every read, and its can-execute check always returns true.
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand<ExCommandParameter>(
                                                p =>
                                                {
                                                    // A null parameter means the command was called from
                                                    // code rather than by a mouse event, and it opens
                                                    // the entry directly for any FileEnum without click
                                                    // counting.
                                                    if (p == null)//双击，手动调用
                                                    {
                                                        if (EventOpenCommand != null)
                                                            EventOpenCommand(this, new EventArgs());
                                                        return;
                                                    }
                                                    MouseButtonEventArgs e = p.EventArgs as MouseButtonEventArgs;
                                                    if (e != null)
                                                    {
                                                        // Only File and WorkPaper entries react to mouse
                                                        // releases; other entry kinds ignore clicks here.
                                                        switch (FileEnum)
                                                        {
                                                            case FileEnum.File:
                                                            case FileEnum.WorkPaper:

                                                                // Counting releases instead of presses means each
                                                                // press-and-release pair counts once.
                                                                if (e.ButtonState != MouseButtonState.Released)
                                                                    return;
                                                                _pressCount++;
                                                                // Each release starts its own reset task, so the
                                                                // count returns to 0 about 300 ms after the first
                                                                // release. For example, releases at 0 ms and 200 ms
                                                                // reach 2 and open the entry, while a second release
                                                                // at 400 ms starts over at 1.
                                                                Task task = new Task(() =>
                                                                {
                                                                    if (CounterIsStart) return;
                                                                    System.Threading.Thread.Sleep(300);
                                                                    _pressCount = 0;
                                                                });
                                                                task.Start();
                                                                switch (_pressCount)
                                                                {
                                                                    case 1:
                                                                        // Runs on a thread-pool task and rereads _pressCount
                                                                        // there, so if a second release has already raised
                                                                        // the count when it runs, rename mode is not
                                                                        // entered.
                                                                        Task subtask = new Task(() =>
                                                                        {
                                                                            string rsource_Name = e.Source.GetType().Name;
                                                                            // Rename starts only on an entry that is already
                                                                            // selected, is not a WorkPaper, and was clicked on a
                                                                            // control whose type name is ControlEditor or
                                                                            // TextBlock.
                                                                            if (_pressCount == 1 && IsSelected && (rsource_Name == "ControlEditor" || rsource_Name == "TextBlock") && FileEnum != FileEnum.WorkPaper)
                                                                            {
                                                                                IsEditor = true;
                                                                            }
                                                                            // Whenever the check box is visible, a single click
                                                                            // also flips IsChecked, whether or not rename mode
                                                                            // was entered.
                                                                            if (IsCheckedVisibility == Visibility.Visible)
                                                                            {
                                                                                IsChecked = !IsChecked;
                                                                            }
                                                                        });
                                                                        // A single click on an unselected entry does nothing
                                                                        // in this handler.
                                                                        if (IsSelected)
                                                                            subtask.Start();
                                                                        break;
                                                                    // A third release inside the same window matches no
                                                                    // case and is ignored.
                                                                    case 2:
                                                                        if (EventOpenCommand != null)
                                                                            EventOpenCommand(this, new EventArgs());
                                                                        break;
                                                                }
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                }, prop => true);
            }
        }
        #endregion


        #region 下载
        /// <summary>
        /// 下载
        /// </summary>
        private Control.RelayCommand _downloadCommand = null;
        public ICommand DownloadCommand
        {
            get
            {
                // Built once and cached, unlike the DelegateCommand properties that create a new
                // instance on every read.
                if (_downloadCommand == null)
                {
                    _downloadCommand = new Control.RelayCommand(param =>
                    {
                        if (EventDownloadCommand != null)
                            EventDownloadCommand(this, new EventArgs());
                    });
                }
                return _downloadCommand;
            }
        }
        #endregion

        #region 打开路径
        /// <summary>
        /// 打开路径
        /// </summary>
        private Control.RelayCommand _openFolderCommand = null;
        public ICommand OpenFolderCommand
        {
            get
            {
                // Cached on first read like DownloadCommand, and it only raises
                // EventOpenFolderCommand.
                if (_openFolderCommand == null)
                {
                    _openFolderCommand = new Control.RelayCommand(param =>
                    {
                        if (EventOpenFolderCommand != null)
                            EventOpenFolderCommand(this, new EventArgs());
                    });
                }
                return _openFolderCommand;
            }
        }
        #endregion

        #region 复制
        /// <summary>
        /// 复制
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand<ExCommandParameter>(p =>
                {
                    FileInfoViewModel fileinfo = GetModel(this);
                    // Puts a clone rather than this instance on the clipboard, so event
                    // subscribers are not carried along. Passing false to SetDataObject means the
                    // data is not kept on the clipboard after the application exits.
                    Clipboard.SetDataObject(fileinfo, false);
                }, p => true);
            }
        }
        #endregion

        /// <summary>
        /// Only forwards to CloneModel.
        /// </summary>
        private FileInfoViewModel GetModel(FileInfoViewModel model)
        {

            FileInfoViewModel clonemodel = CloneModel(model);

            return clonemodel;
        }

        /// <summary>
        /// Builds a new instance with its own Key and shares BaseModel by reference. The events,
        /// DownloadModel, the download flags, ListIcon, TilePushIcon and TrialEndTime stay at their
        /// defaults. TrialStatus is read through BaseModel, so a null BaseModel throws.
        /// </summary>
        public static FileInfoViewModel CloneModel(FileInfoViewModel model)
        {
            return new FileInfoViewModel()
            {
                BaseModel = model.BaseModel,
                TileIcon = model.TileIcon,
                FileEnum = model.FileEnum,
                FileTypeEnum = model.FileTypeEnum,
                IsEditor = model.IsEditor,
                IsEnabled = model.IsEnabled,
                IsSelected = model.IsSelected,
                LocalPath = model.LocalPath,
                Name = model.Name,
                ParentKey = model.ParentKey,
                _pressCount = model._pressCount,
                Tag = model.Tag,
                _isEditor = model._isEditor,
                _isEnabled = model._isEnabled,
                _isSelected = model._isSelected,
                TrialStatus = model.BaseModel.TrialStatus

            };
        }

        #region 重命名
        /// <summary>
        /// 重命名
        /// </summary>
        public ICommand RenameCommand
        {
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand<ExCommandParameter>(p =>
                {
                    // Setting false and then true gives bindings a real change even when the entry
                    // is already editing, so the editor is entered again.
                    IsEditor = false;
                    IsEditor = true;
                }, p => true);
            }
        }
        #endregion

        #region 粘贴
        /// <summary>
        /// 粘贴
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand<ExCommandParameter>(p =>
                {
                    if (EventPasteCommand != null)
                    {
                        EventPasteCommand(this, new EventArgs());
                    }
                }, p => true);
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new Microsoft.Practices.Prism.Commands.DelegateCommand<ExCommandParameter>(p =>
                {
                    if (EventDelCommand != null)
                        EventDelCommand(this, new EventArgs());
                }, p => true);
            }
        }
        //目录导航
        /// <summary>
        /// 目录导航
        /// </summary>
        private Control.RelayCommand _navigateCommand = null;
        public ICommand NavigateCommand
        {
            get
            {
                // Cached on first read, and raises EventNavigateCommand with this entry as sender.
                if (_navigateCommand == null)
                {
                    _navigateCommand = new Control.RelayCommand((param) =>
                    {
                        if (EventNavigateCommand != null)
                            EventNavigateCommand(this, new EventArgs());
                    });
                }
                return _navigateCommand;
            }
        }
        //创建课程
        public ICommand BuildCourseCommand { get; set; }
        #endregion 保存
        #endregion

    }
}
