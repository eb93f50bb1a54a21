/*
 * Represents one course-package resource entry, a file or a directory, for binding in lists and
 * tiles, and tracks selection, visibility, download progress and icons. Most mutable properties
 * raise change notifications through the base class, while identity fields such as Id, Type and
 * Url are plain. Extend derives a lowercase extension from Url, and ToolTip joins Name with it.
 * OpenCommand turns a null parameter, or two quick mouse presses, into the EventOpenCommand event.
 * The remaining commands are assigned from outside.
 */
using System;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.Transmission;
using Microsoft.Practices.Prism.Commands;
using ssk.Model;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 工程资源
    /// </summary>
    [Serializable]
    public class ProjectResourceModel : abstractBaseInfo
    {
        #region 属性
        /// <summary>
        /// 打开命令
        /// </summary>
        public event EventHandler EventOpenCommand = null;

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        private DownloadModel<object> _downloadModel;
        public DownloadModel<object> DownloadModel
        {
            get { return _downloadModel; }
            set
            {
                _downloadModel = value;
                // Raises a change so bound views switch to a newly assigned download model.
                NotifyPropertyChanged("DownloadModel");
            }
        }

        public int Id { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateDate { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private int _parentId;
        public int ParentId
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
                NotifyPropertyChanged("ParentId");
            }
        }

        /// <summary>
        /// 资源类型
        /// 包括 .jgw,.jgt,.jge
        /// .pcb,.lay
        /// .jpg,.jpeg,.png,.bmp
        /// .avi, .flv, .wmv, .mp4, .mov
        /// .mp3,.wav
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 如果 是 jgw,jge,jgt 那么 是 "JGW","JGT","JGE";
        /// 如果 是 pcb,lay 那么 是 "PCB"
        /// 如果 是 jpg,jpeg,png,bmp 那么 是 "PICTURE";
        /// 如果 是 avi, flv, wmv, mp4, mov 那么 是 "VIDEO";
        /// 如果 是 mp3,wav 那么 是 "AUDIO";
        /// </summary>
        public string ResType { get; set; }

        public string PicturePath { get; set; }

        /// <summary>
        /// Nullable, but starts at 0 rather than null.
        /// </summary>
        public long? Size { get; set; } = 0;

        private string _localPath;
        public string LocalPath
        {
            get { return _localPath; }
            set 
            {
                _localPath = value;
                NotifyPropertyChanged("LocalPath");
            }
        }

        public string Url { get; set; }

        /// <summary>
        /// 文件 或 文件夹 类型, 0 默认,  1 为 目录, 2 为 文件
        /// </summary>
        public int resOrDirType { get; set; }

        public string ResOwner { get; set; }

        public string HashCode { get; set; }

        private bool _isView = false;
        public bool IsView
        {
            get { return _isView; }
            set
            {
                _isView = value;
                NotifyPropertyChanged("IsView");
            }
        }

        private ShowStateEnum _showState;
        public ShowStateEnum ShowState
        {
            get { return _showState; }
            set
            {
                _showState = value;
                NotifyPropertyChanged("ShowState");
            }
        }

        private bool _isDownloadStarted = false;
        public bool IsDownloadStarted
        {
            get { return _isDownloadStarted; }
            set
            {
                _isDownloadStarted = value;
                NotifyPropertyChanged("IsDownloadStarted");
            }
        }

        private bool _isDownloaded = false;
        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set
            {
                // Marking a download finished first clears IsDownloadStarted, so this setter never
                // leaves both flags true. Setting false leaves IsDownloadStarted untouched.
                if (value) IsDownloadStarted = false;
                _isDownloaded = value;
                NotifyPropertyChanged("IsDownloaded");
            }
        }

        public string Extend
        {
            get
            {
                // When HashCode equals this fixed value, the extension comes from Type instead of
                // Url. Otherwise the text from the last '.' in Url is lowercased, so Url
                // "res/Lesson.MP4" gives ".mp4". An empty Url, or one with no dot, gives an empty
                // string.
                if (HashCode == "d41d8cd98f00b204e9800998ecf8427e")
                {
                    return this.Type;
                }
                else if (!string.IsNullOrEmpty(Url) && Url.LastIndexOf(".") >= 0)
                    return Url.Substring(Url.LastIndexOf(".")).ToLower();
                else
                    return "";
            }
        }

        //对应扩展名的枚举
        private FileEnum _fileEnum = default(FileEnum);
        /// <summary>
        /// Only stores what is assigned from outside; it is not derived from Extend here.
        /// </summary>
        public FileEnum FileEnum
        {
            get
            {
                return _fileEnum;
            }
            set
            {
                _fileEnum = value;
                NotifyPropertyChanged("FileEnum");
            }
        }

        //对应的文件类型
        private FileTypeEnum _fileTypeEnum = default(FileTypeEnum);
        /// <summary>
        /// Like FileEnum, it is stored as assigned and not computed from the extension or ResType.
        /// </summary>
        public FileTypeEnum FileTypeEnum
        {
            get
            {
                return _fileTypeEnum;
            }
            set
            {
                _fileTypeEnum = value;
                NotifyPropertyChanged("FileTypeEnum");
            }
        }

        public string ToolTip
        {
            // Computed on every read and never announced. For example, Name "lesson" with Extend
            // ".mp4" shows "lesson.mp4".
            get { return this.Name + this.Extend; }
        }

        private string _listIcon;
        public string ListIcon
        {
            get { return _listIcon; }
            set 
            {
                _listIcon = value;
                NotifyPropertyChanged("ListIcon");
            }
        }

        /// <summary>
        /// Unlike ListIcon, it raises no change notification, so a later change is not shown to
        /// bound views.
        /// </summary>
        public string TileIcon { get; set; }

        /// <summary>
        /// Each read builds a new DelegateCommand, but all of them share _pressCount on this
        /// instance. CanExecute always returns true.
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>((ExCommandParameter p) =>
                {
                    // A null parameter is an explicit open request and raises EventOpenCommand at
                    // once, if anything has subscribed.
                    if (p == null)
                    {
                        if (this.EventOpenCommand != null)
                            this.EventOpenCommand.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        // Only mouse button events count toward a double press; other event args
                        // do nothing.
                        MouseButtonEventArgs e1 = p.EventArgs as MouseButtonEventArgs;
                        if (e1 != null)
                        {
                            // Each press bumps the counter and starts its own 300 ms task that
                            // resets it to 0. The count can therefore reach 2 only if the second
                            // press arrives before the first press's reset runs.
                            _pressCount++;

                            Task t = new Task(() =>
                              {
                                  Thread.Sleep(300);

                                  _pressCount = 0;
                              });
                            t.Start();

                            // Only exactly 2 opens. Presses at 0 ms and 200 ms give 2 and raise
                            // the event, and a third press at 250 ms gives 3 and does nothing. A
                            // second press at 400 ms finds the counter already reset at 300 ms and
                            // gives 1.
                            switch (_pressCount)
                            {
                                case 2:

                                    if (this.EventOpenCommand != null)
                                        this.EventOpenCommand.Invoke(this, new EventArgs());
                                    break;
                            }
                        }
                    }
                }, (ExCommandParameter prop) =>
                {
                    return true;
                });
            }
        }

        public ICommand CopyCommand { get; set; }

        public ICommand PasteCommand { get; set; }

        public ICommand DownloadCommand { get; set; }

        public ICommand DeleteCommand { get; set; }

        public ICommand RenameCommand { get; set; }

        public ICommand OpenFolderCommand { get; set; }

        public ICommand NavigateCommand { get; set; }

        public ICommand DisplayCommand { get; set; }

        public ICommand StuViewDetailCommand { get; set; }
        #endregion

        #region 方法/事件
        /// <summary>
        /// Count of recent mouse presses used by OpenCommand. It is written by the command handler
        /// and also by the reset tasks running on other threads.
        /// </summary>
        private int _pressCount = 0;
        #endregion
    }
}
