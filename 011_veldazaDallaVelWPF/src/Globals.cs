/*
 * Application-wide static state for the WPF client: authorization and machine details, folder
 * paths derived from the user's profile, a file-backed cache-folder setting, the logged-in user, a
 * table of known file types, and helpers for tooltips, click debouncing and activating another
 * process's window. The first use of the class runs field initializers in declaration order,
 * including loading config. The static constructor then creates the cache directory, builds the
 * file-type table and subscribes to the communication layer's error event. That handler turns
 * network and timeout errors into an offline dialog and/or a tooltip. Assigning LoginUserInfo
 * pushes the user into the communication and transmission layers and initializes the transfer
 * pools on the UI dispatcher, so it needs a running WPF application.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.Communication.Model;
using AppLoginModel = veldaza.ResLibrary.Control.UserCommand.AppLoginModel;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.View.Login;
using veldaza.Transmission;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace veldaza.DallaVel.WPF
{
    public class Globals
    {
        public const string DEFAULT_OWNER = "CALNOREX";

        /// <summary>
        /// Win32 imports used only by HandleRunningInstance to show and bring forward another
        /// process's main window.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static string AuthCode { get; set; } = "";

        public static bool AuthValid = false;

        public static string AuthNumber { get; set; } = "";

        public static string MotherBoardId { get; set; } = "";

        public static string ComputerUser { get; set; } = "";

        /// <summary>
        /// 当前版本号
        /// </summary>
        public static string SoftVersion { get; set; } 


        public static string OperationSystem { get; set; }

        public static string MacAddress { get; set; }

        public static bool Is32BitSystem { get; set; } = true;


        /// <summary>
        /// 相对路径
        /// </summary>
        public static readonly string CachePath = "\\MainwindowConfig.dat";

        /// <summary>
        /// Windows system folder as reported by the OS.
        /// </summary>
        public static readonly string windowPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

        /// <summary>
        /// Directory of the running executable: everything before the last path separator, so
        /// "C:\App\x.exe" gives "C:\App".
        /// </summary>
        public static readonly string appStartupPath = Process.GetCurrentProcess().MainModule.FileName.Substring(0, Process.GetCurrentProcess().MainModule.FileName.LastIndexOf(Path.DirectorySeparatorChar));

        /// <summary>
        /// Per-user roaming application-data folder plus a fixed two-level subfolder; every cache
        /// path below builds on it, so cached data is kept separately for each Windows user.
        /// </summary>
        public static readonly string appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Calnorex\\DallaVel";

        public static string ENCRYPTION_OWNER = "CALNOREX,";

        /// <summary>
        /// System temp folder; Path.GetTempPath returns it with a trailing separator.
        /// </summary>
        public static readonly string appDataPathTemp = Path.GetTempPath();

        public static readonly string macAuthCodePath = appDataPath + "\\Cache\\MacAuthCode";

        public static readonly string appCachePath = appDataPath + "\\Cache\\Teacher";

        /// <summary>
        /// A file inside appCachePath, so it shares the directory the static constructor ensures.
        /// </summary>
        public static readonly string LoginConfigPath = appDataPath + "\\Cache\\Teacher\\LoginConfig.dat";

        /// <summary>
        /// 缓存路径
        /// </summary>
        private static string _LocalFilePath = "";
        /// <summary>
        /// Folder path persisted as plain text in a file named LocalFilePath inside appCachePath;
        /// the backing field caches it once a non-empty value is known.
        /// </summary>
        public static string LocalFilePath
        {
            get
            {
                var search = appCachePath + "\\" + nameof(LocalFilePath);
                // An empty cache means nothing valid has been loaded yet, so every get re-reads
                // the file until it yields a folder that exists; after that the cached value is
                // returned without checking the disk again.
                if (_LocalFilePath == "")
                {
                    try
                    {
                        if (File.Exists(search))
                        {
                            _LocalFilePath = File.ReadAllText(search);
                            // A stored folder that no longer exists is treated as unset, but the
                            // file is left as it is, so the next get reads and rejects it again.
                            if (!Directory.Exists(_LocalFilePath)) _LocalFilePath = "";
                            return _LocalFilePath;
                        }
                        else return "";
                    }
                    catch (Exception ex)
                    {
                        // Read failures are logged and reported as an empty path instead of being
                        // thrown to the caller.
                        ILog logerr = LogManager.GetLogger("Error");
                        logerr.Error(ex.Message, ex);
                    }
                    return "";
                }
                else return _LocalFilePath;
            }
            set
            {
                try
                {                    
                    var search = appCachePath + "\\" + nameof(LocalFilePath);
                    // Only a changed value touches disk, and the field is assigned after the
                    // write, so a failed write leaves the cached value as it was; setting "" while
                    // nothing is cached writes nothing.
                    if (value != _LocalFilePath)
                    {
                        File.WriteAllText(search, value);
                        _LocalFilePath = value;
                    }
                }
                catch (Exception ex)
                {
                    ILog logerr = LogManager.GetLogger("Error");
                    logerr.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Owner name is the logged-in user's enterprise, so it is only usable after LoginUserInfo
        /// has been assigned.
        /// </summary>
        public static string ResOwner {
            get {
                return LoginUserInfo.EnterpriseName;
            }
        }

        /// <summary>
        /// Evaluated once during type initialization, after the path fields above and before the
        /// static constructor body, so this first read of LocalFilePath happens before the cache
        /// directory is created.
        /// </summary>
        public static MainwindowConfig config { get; set; } = GetConfig();
        /// <summary>
        /// Loads the saved configuration for the cache folder. A null result becomes a new config
        /// whose CacheResource is LocalFilePath. An exception is logged and yields an empty config
        /// with CacheResource null, so callers never receive null.
        /// </summary>
        public static MainwindowConfig GetConfig() 
        {
            try
            {
                MainwindowConfig mainwindowConfig = CommanddOtherFuntion.GetMainwindowConfig(LocalFilePath);
                if (mainwindowConfig == null)
                {
                    mainwindowConfig = new MainwindowConfig()
                    {
                        CacheResource = LocalFilePath
                    };
                }
                return mainwindowConfig;
            }
            catch (Exception ex)
            {
                ILog logerr = LogManager.GetLogger("Error");
                logerr.Error(ex.Message, ex);
            }
            return new MainwindowConfig() { };
        }

        /// <summary>
        /// 界面跳转，展示页面
        /// </summary>
        public static List<object> showPageList = new List<object>();

        /// <summary>
        /// ShowToolTip does nothing until this is assigned.
        /// </summary>
        public static ControlToolTip ControlToolTip = null;

        /// <summary>
        /// 是否显示资源菜单
        /// </summary>
        public static Visibility IsCloudResourseContextMenuVisible { get; set; } = Visibility.Visible;

        /// <summary>
        /// Fixed values: the teacher part is always visible and the student part always collapsed.
        /// </summary>
        public static Visibility IsTeachVisible
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public static Visibility IsStudentVisible
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        static int _tooltipCount = 0;

        /// <summary>
        /// Each read increments before returning, so the first tooltip is numbered 1, the next 2,
        /// and so on.
        /// </summary>
        private static int ToolTipCount
        {
            get
            {
                return ++_tooltipCount;
            }
        }

        public static void ShowToolTip(string Text)
        {
            // The counter prefix makes repeated identical messages differ, e.g. "4,Timeout" then
            // "5,Timeout". Messages containing the fixed not-found phrase are dropped.
            if (ControlToolTip != null && !Text.Contains("资源不存在"))
                ControlToolTip.Text = ToolTipCount + "," + Text;
        }

        /// <summary>
        /// 这里是用来过度的，登录成功后产生一个MainWindow对象，将该变量赋值为该对象。
        /// </summary>
        public static MainWindowNew mainWindowNew = null;

        private static Authenticate2Result _loginUserInfo;

        /// <summary>
        /// App登录用户信息
        /// </summary>
        public static AppLoginModel _AppLoginModel { get; set; } = new AppLoginModel();

        /// <summary>
        /// 用户登录信息
        /// </summary>
        public static Authenticate2Result LoginUserInfo
        {
            get
            {
                return _loginUserInfo;
            }
            set
            {
                // The field is stored even when the value is null, but only a non-null user is
                // propagated; assigning null does not clear the other layers.
                _loginUserInfo = value;
                if (value != null)
                {
                    veldaza.Communication.TerminalPool.LoginUserInfo = value;

                    // Invoke runs synchronously on the UI dispatcher, so the setter returns only
                    // after the transmission layer's user is set and then both transfer pools are
                    // initialized, in that order.
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        veldaza.Transmission.Globals.LoginUserInfo = value;
                        DownloadPool.Initialize();
                        UploadPool.Initialize();
                    }));
                }
            }
        }

        /// <summary>
        /// Filled by the static constructor; one entry per known extension, plus a catch-all entry
        /// and a folder entry.
        /// </summary>
        public static List<FileTypeInfo> FileTypeList = new List<FileTypeInfo>();

        /// <summary>
        /// Time of the last RepeatClick call; starting at MinValue makes the first call return
        /// false.
        /// </summary>
        public static DateTime EndClickTime = DateTime.MinValue;

        public static string LoginMessageError = "";

        /// <summary>
        /// Runs once, before the first use of the class and after all static field initializers.
        /// </summary>
        static Globals()
        {
            if (!Directory.Exists(appCachePath))
            {
                Directory.CreateDirectory(appCachePath);
            }

            // Each entry maps an extension to its kind, a description, a resource type and pack
            // URIs for list and tile icons in this assembly; doc and docx share one type and one
            // icon set.
            FileTypeList.Add(new FileTypeInfo { Extend = ".doc", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.word, Description = "Word文档", ResType = "word", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/word_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/word.png" });
            FileTypeList.Add(new FileTypeInfo { Extend = ".docx", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.word, Description = "Word文档", ResType = "word", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/word_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/word.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".xls", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.excel, Description = "Excel文档", ResType = "excel", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/excel_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/excel.png" });
            FileTypeList.Add(new FileTypeInfo { Extend = ".xlsx", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.excel, Description = "Excel文档", ResType = "excel", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/excel_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/excel.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".ppt", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.ppt, Description = "PPT文档", ResType = "ppt", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ppt_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ppt.png" });
            FileTypeList.Add(new FileTypeInfo { Extend = ".pptx", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.ppt, Description = "PPT文档", ResType = "ppt", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ppt_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ppt.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".pdf", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.pdf, Description = "PDF文档", ResType = "pdf", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/pdf_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/pdf.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".avi", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.video, Description = "视频", ResType = "video", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/avi_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/avi.png" });
            FileTypeList.Add(new FileTypeInfo { Extend = ".mp4", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.video, Description = "视频", ResType = "video", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/mp4_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/mp4.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".unity3d", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.unity3d, Description = "3D展示", ResType = "unity3d", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/unity3d_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/unity3d.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".swf", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.flash, Description = "动画", ResType = "flash", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/flash_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/flash.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".png", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.img, Description = "图片", ResType = "img", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/img_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/img.png" });
            FileTypeList.Add(new FileTypeInfo { Extend = ".bmp", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.img, Description = "图片", ResType = "img", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/img_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/img.png" });
            FileTypeList.Add(new FileTypeInfo { Extend = ".jpg", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.img, Description = "图片", ResType = "img", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/img_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/img.png" });

            // This entry leaves Extend unset and stands for any other resource; .zip and .jgr
            // below share its type but carry their own icons.
            FileTypeList.Add(new FileTypeInfo {  fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.other, Description = "其它", ResType = "other", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/other_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/other.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".zip", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.other, Description = "其它", ResType = "other", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/zip_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/zip.png" });
            FileTypeList.Add(new FileTypeInfo { Extend = ".jgr", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.other, Description = "其它", ResType = "other", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/jgr_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/jgr.png" });

            // These practice and assessment formats each get their own enum value and icons but
            // all use ResType "other".
            FileTypeList.Add(new FileTypeInfo { Extend = ".jgw", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.workPage, Description = "练习", ResType = "other", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/workpage_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/workpage.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".jge", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.Exercises, Description = "课堂互动", ResType = "other", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/exercises_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/exercises.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".jgt", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.Training, Description = "小组测评", ResType = "other", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/training_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/training.png" });

            FileTypeList.Add(new FileTypeInfo { Extend = ".jgs", fileEnum = FileEnum.fileResource, fileTypeEnum = FileTypeEnum.Testing, Description = "测试", ResType = "other", ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/testing_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/testing.png" });

            // Folder entry: null extension and ResType, told apart from file entries by
            // FileEnum.fileDirectory.
            FileTypeList.Add(new FileTypeInfo { Extend = null, fileEnum = FileEnum.fileDirectory, fileTypeEnum = FileTypeEnum.directory, Description = "文件夹", ResType = null, ListIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/folder_list.png", TileIcon = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/folder.png" });

            // Subscribed once for the life of the process, since a static constructor runs only
            // once.
            veldaza.Communication.TerminalPool.ErrorChanged += TerminalPool_ErrorChanged;
        }

        /// <summary>
        /// 请求处理错误信息
        /// </summary>
        private static void TerminalPool_ErrorChanged(List<Exception> list)
        {
            // The try wraps the whole loop, so a single failure (for example a message that
            // contains the marker but is not valid JSON) is logged and the remaining exceptions in
            // the list are skipped.
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Only network and timeout errors are surfaced; all other exception types in
                    // the list are ignored.
                    if (list[i] is WebException || list[i] is TimeoutException)
                    {
                        if (!string.IsNullOrEmpty(list[i].Message))
                        {
                            // A message containing "type":1 is parsed as an entire JSON body, e.g.
                            // {"type":1,"message":"..."} opens a modal offline dialog showing that
                            // message text.
                            if (list[i].Message.Contains("\"type\":1"))
                            {
                                OutException exception = JsonConvert.DeserializeObject<OutException>(list[i].Message);
                                if (exception != null)
                                {

                                    // ShowDialog blocks inside a synchronous Invoke, so this
                                    // handler and whoever raised the event wait until the user
                                    // closes the dialog.
                                    App.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        OfflineNotifyWindow offline = new OfflineNotifyWindow(exception.message);
                                        offline.ShowDialog();
                                    }));
                                }
                            }

                            // Runs whether or not a dialog was shown, so an offline message also
                            // appears as a tooltip unless it contains the authorization-denied
                            // phrase or the user-not-found phrase.
                            if (list[i].Message.IndexOf("Authorization has been denied for this request") == -1 && list[i].Message.IndexOf("用户不存在") == -1)
                                Globals.ShowToolTip(list[i].Message);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ILog logerr = LogManager.GetLogger("Error");
                logerr.Error(ex.Message, ex);
            }        
        }

        /// <summary>
        /// Shape of the JSON error body; Json.NET matches these lowercase property names to the
        /// type and message keys.
        /// </summary>
        public class OutException
        {
            public Int32 type { get; set; }

            public String message { get; set; }
        }

        /// <summary>
        /// True while the control is hosted by a XAML designer rather than the running application.
        /// </summary>
        public static bool IsInDesignMode(System.Windows.Controls.Control control)
        {
            return System.ComponentModel.DesignerProperties.GetIsInDesignMode(control);
        }

        /// <summary>
        /// Debounce check: returns true when called within millisecond of the previous call and
        /// always records the current time. With the default 250, clicks 200 ms apart keep
        /// returning true. A pause of 250 ms or more makes the next call return false.
        /// </summary>
        public static bool RepeatClick(double millisecond = 250)
        {
            if (DateTime.Now.Subtract(EndClickTime) < TimeSpan.FromMilliseconds(millisecond))
            {
                EndClickTime = DateTime.Now;
                return true;
            }

            EndClickTime = DateTime.Now;
            return false;
        }

        /// <summary>
        /// Gets the running instance.
        /// </summary>
        public static Process RunningInstance(string ProcessName)
        {
            // Returns the first process whose name equals ProcessName exactly (case-sensitive,
            // without ".exe"), or null. The list includes the current process, so a search for
            // this application's own name can return itself.
            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (process.ProcessName == ProcessName)
                {
                    return process;
                }
            }
            return null;
        }

        /// <summary>
        /// 激活当前实例
        /// </summary>
        /// <param name="instance"></param>
        public static void HandleRunningInstance(Process instance)
        {
            //Make sure the window is not minimized or maximized
            ShowWindowAsync(instance.MainWindowHandle, 1);

            //Set the real intance to foreground window
            SetForegroundWindow(instance.MainWindowHandle);
        }
    }
}
