/*
 * Represents one entry in a resource listing that is either a file resource or a folder, decided
 * by comparing Type with FileEnum.Resouce. Download state, icons, local path, selection and check
 * state raise change notifications through the inherited NotifyPropertyChanged; descriptive fields
 * such as Name, Url and Size are plain properties. DoubleClickCommand turns mouse releases into a
 * click count and calls the externally assigned OpenCommand on a double click. The download,
 * folder and copy commands are likewise assigned from outside.
 */
using veldaza.Transmission;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// 文件夹或资源Model
    /// </summary>
    [System.SerializableAttribute()]
    public class ResourceOrFolderModel : ssk.Model.abstractBaseInfo
    {
        /// <summary>
        /// 是否已下载
        /// </summary>
        private bool _isDownloaded = false;

        /// <summary>
        /// 是否已开始下载
        /// </summary>
        private bool _isDownloadStarted = false;

        /// <summary>
        /// 文件类型
        /// </summary>
        private FileTypeEnum _fileTypeEnum = FileTypeEnum.Other;

        /// <summary>
        /// 是否已选中
        /// </summary>
        private bool _isSelected = false;

        /// <summary>
        /// 是否已勾选
        /// </summary>
        private bool _isChecked = false;

        /// <summary>
        /// 是否显示勾选
        /// </summary>
        private Visibility _isCheckedVisibility = Visibility.Collapsed;

        /// <summary>
        /// 点击次数
        /// </summary>
        private int _pressCount = 0;

        /// <summary>
        /// 视图下载进度模型
        /// </summary>
        private DownloadModel<object> _downloadModel;

        private string _listIcon;

        private string _tileIcon;

        private string _localPath;

        /// <summary>
        /// 下载进度模型
        /// </summary>
        public DownloadModel<object> DownloadModel
        {
            set
            {
                _downloadModel = value;
                this.NotifyPropertyChanged("DownloadModel");
            }
            get { return _downloadModel; }
        }

        /// <summary>
        /// 课件Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        /// 目录Id
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// 资源类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// 资料地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 资料所属
        /// </summary>
        public string ResOwner { get; set; }

        /// <summary>
        /// 资深类型（MEDIA 媒体，AUDIO 音频，DOCUMENT 文档）
        /// </summary>
        public string ResType { get; set; }

        /// <summary>
        /// md5校验
        /// </summary>
        public string Hash { get; set; }

        public FileEnum FileEnum
        {
            get
            {
                // Only an exact match with the Resouce value counts as a resource; every other
                // Type value is treated as a directory.
                if (this.Type == (int)FileEnum.Resouce)
                {
                    return FileEnum.Resouce;
                }
                else
                {
                    return FileEnum.Directory;
                }
            }
        }

        /// <summary>
        /// 是否已下载(本地资源已存在)
        /// </summary>
        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set
            {
                // Marking the item downloaded first clears IsDownloadStarted, so the started state
                // does not linger alongside the downloaded state; setting false leaves
                // IsDownloadStarted untouched.
                if (value)
                    IsDownloadStarted = false;

                _isDownloaded = value;
                this.NotifyPropertyChanged("IsDownloaded");
            }
        }

        /// <summary>
        /// 是否已开始下载（列表显示暂停图标）
        /// </summary>
        public bool IsDownloadStarted
        {
            // Reset to false whenever IsDownloaded is set to true; otherwise it is changed only
            // from outside.
            get { return _isDownloadStarted; }
            set
            {
                _isDownloadStarted = value;
                this.NotifyPropertyChanged("IsDownloadStarted");
            }
        }

        /// <summary>
        /// 列表中图标地址
        /// </summary>
        public string ListIcon
        {
            get { return _listIcon; }
            set
            {
                _listIcon = value;
                this.NotifyPropertyChanged("ListIcon");
            }
        }

        /// <summary>
        /// 平铺图标地址
        /// </summary>
        public string TileIcon
        {
            get { return _tileIcon; }
            set
            {
                _tileIcon = value;
                this.NotifyPropertyChanged("TileIcon");
            }
        }

        /// <summary>
        /// 本地路径地址
        /// </summary>
        public string LocalPath
        {
            get { return _localPath; }
            set
            {
                _localPath = value;
                this.NotifyPropertyChanged("LocalPath");
            }
        }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string Extend
        {
            get
            {
                // Takes everything from the last dot to the end, lower-cased and including the
                // dot, so a Url ending "Lesson1.PPTX" gives ".pptx". A null, empty or dotless Url
                // gives an empty string.
                if (!string.IsNullOrEmpty(this.Url) && this.Url.LastIndexOf(".") >= 0)
                {
                    return this.Url.Substring(this.Url.LastIndexOf(".")).ToLower();
                }
                return "";
            }
        }

        /// <summary>
        /// 文件或文件夹全名
        /// </summary>
        public string ToolTip
        {
            // Name plus the derived extension: Name "Lesson1" with a Url ending ".pptx" gives
            // "Lesson1.pptx". Items whose Url has no dot show only Name.
            get { return this.Name + this.Extend; }
        }

        /// <summary>
        /// 是否需要授权下载
        /// </summary>
        public bool IsDownLoadEncrypt
        {
            get
            {
                // True only when ResOwner equals one fixed owner string, compared
                // case-sensitively; a null or empty owner always gives false.
                if (!string.IsNullOrEmpty(this.ResOwner) && this.ResOwner == "CALNOREX")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 文件或目录资料类型
        /// </summary>
        public FileTypeEnum FileTypeEnum
        {
            get { return _fileTypeEnum; }
            set
            {
                _fileTypeEnum = value;
                this.NotifyPropertyChanged("FileTypeEnum");
            }
        }

        /// <summary>
        /// 是否试用 1正常 2试用过期 
        /// </summary>
        public int TrialStatus {get; set;}
        /// <summary>
        /// 过期时间
        /// </summary> 
        public DateTime TrialEndTime { get; set; }

        /// <summary>
        /// 是否已选中
        /// </summary>
        public bool IsSelected
        {
            // Independent of IsChecked: selection is set from outside, while the check flag is
            // also toggled by DoubleClickCommand.
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                this.NotifyPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// 是否已勾选
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                this.NotifyPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 是否显示勾选框
        /// </summary>
        public Visibility IsCheckedVisibility
        {
            get
            {
                return _isCheckedVisibility;
            }
            // A value of Visible here also makes each DoubleClickCommand invocation toggle
            // IsChecked.
            set
            {
                _isCheckedVisibility = value;
                this.NotifyPropertyChanged("IsCheckedVisibility");
            }
        }


        /// <summary>
        /// 点击项
        /// </summary>
        private RelayCommand _doubleClickCommand = null;
        /// <summary>
        /// 点击项
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                if (_doubleClickCommand == null)
                {
                    // The command parameter must be an ExCommandParameter: any other type fails
                    // the cast, and null fails when EventArgs is read. The check toggle runs on
                    // every invocation before the event kind is examined, so each invocation,
                    // whatever the mouse state, flips IsChecked while the checkbox is visible.
                    _doubleClickCommand = new RelayCommand((param) =>
                    {
                        //单击修改是否已勾选
                        //点击效果
                        if (IsCheckedVisibility == Visibility.Visible)
                        {
                            IsChecked = !IsChecked;
                        }
                        //双击事件处理
                        ExCommandParameter ex = (ExCommandParameter)param;
                        //获取系统事件参数
                        MouseButtonEventArgs args = ex.EventArgs as MouseButtonEventArgs;
                        // Only mouse button events are counted; other event kinds, and presses
                        // rather than releases, stop here after the toggle.
                        if (args != null)
                        {
                            //如果不是鼠标按键释放触发事件，跳出该事件
                            if (args.ButtonState != MouseButtonState.Released)
                                return;
                            //增加点击次数
                            _pressCount++;
                            //异步处理若下一次在时间内没有点击则将次数归0
                            Task t = new Task(() =>
                            {
                                //等待300毫秒
                                Thread.Sleep(300);
                                //重置点击次数
                                _pressCount = 0;
                            });
                            // Each counted release starts its own reset task, which sleeps 300 ms
                            // on a pool thread and then zeroes _pressCount. Trace: a release at 0
                            // ms makes the count 1, a release at 200 ms makes it 2 and opens the
                            // item, and the first task's reset at 300 ms returns it to 0. A
                            // release arriving after that reset starts again at 1.
                            t.Start();
                            //若是双击触发OpenCommand命令
                            if (_pressCount == 2)
                            {
                                // Reached only when the count is exactly 2, so a third quick
                                // release (count 3) does not reopen. OpenCommand must be assigned
                                // beforehand or this line throws.
                                this.OpenCommand.Execute(this);
                            }
                        }
                    });
                }
                return _doubleClickCommand;
            }
        }
        /// <summary>
        /// 打开命令
        /// </summary>
        public ICommand OpenCommand { get; set; }
        /// <summary>
        /// 下载命令
        /// </summary>
        public ICommand DownloadCommand { get; set; }

        /// <summary>
        /// 打开文件夹命令
        /// </summary>
        public ICommand OpenFolderCommand { get; set; }

        //课件复制命令
        public ICommand CopyCommand { get; set; }
    }
}
