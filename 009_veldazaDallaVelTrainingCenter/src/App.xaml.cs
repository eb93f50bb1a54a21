/*
 * Starts the desktop client, shows a splash screen and brings up the embedded browser, licence
 * dongle and socket services, then tears them down on exit. Main runs before WPF exists. It reads
 * the file version, prepares cache folders, unpacks downloaded zips on background tasks and takes
 * "user,password" from the first argument. It refuses to run on NT 5 systems, runs the updater,
 * and lets only the first instance either run the WPF app or hand over to AutoUpdate.exe.
 * OnStartup and OnExit share the static Dic, the splash thread t and UnitySocket.
 */
using CefSharp;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Core.Util;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using Microsoft.Shell;
using AutoUpdate.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        //存储着所有的viewModel引用
        public static Dictionary<string, object> Dic = new Dictionary<string, object>();

        /// <summary>
        /// Primary screen size is read once, when the class is first used, so later resolution
        /// changes are not seen here.
        /// </summary>
        public static double ScreenX = SystemParameters.PrimaryScreenWidth;
        public static double ScreenY = SystemParameters.PrimaryScreenHeight;

        /// <summary>
        /// This is the four-part assembly version, which can differ from the file version returned
        /// by AssemblyFileVersion.
        /// </summary>
        public static string LocalVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();//本地客户端版本　方便启动更新

        public static string AssemblyFileVersion()
        {
            Object[] attributes =
               Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            // Without an AssemblyFileVersion attribute the result is an empty string rather than
            // null.
            if (attributes.Length == 0)
            {
                return "";
            }
            return ((AssemblyFileVersionAttribute)attributes[0]).Version;
        }

        public static string SplashVersion = " V1.2";//启动界面版本

        /// <summary>
        /// Thread that owns the splash window; the failure path in OnStartup aborts it after
        /// closing the window.
        /// </summary>
        public static Thread t;
        /// <summary>
        /// Replaced in Main by the executable's file name without ".exe", and used both as the
        /// single-instance key and as the name passed to the update check.
        /// </summary>
        private static string Unique = "veldaza.DallaVel.TrainingCenter";
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public static SocketHelper UnitySocket;

        public static void ActivateWindow(Process process = null)
        {
            if (process == null)
            {
                process = Process.GetCurrentProcess();
            }
            SingleInstance<App>.ActivateWindow(process);
        }

        /// <summary>
        /// Every process with this name on the machine is killed and waited for, not only children
        /// of this app; a failure on one is written to the console and the Windows event log and
        /// the loop moves on.
        /// </summary>
        public static void KillCefSharpProcess()
        {
            foreach (var item in Process.GetProcessesByName("CefSharp.BrowserSubprocess"))
            {
                try
                {
                    item.Kill();
                    item.WaitForExit();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    EventLog.WriteEntry("AlchemySearch:KillProcess", ex.Message, EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// WPF needs the main thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            string AssemblyVersion = AssemblyFileVersion();//当前客户端的版本
            SplashVersion = "V" + AssemblyVersion;
            SplashVersion = "V2.0";
            // Folder creation and zip unpacking happen before the single-instance check, so a
            // second launch also runs them.
            InitCachePath();
            FindZip();

            //接受启动参数
            if (args != null && args.Length > 0)
            {
                // The first argument is split on commas, e.g. "u1,p1" sets user "u1" and password
                // "p1"; extra fields are ignored, and a single field leaves both globals
                // untouched.
                var parameter = args[0].Split(',');
                if (parameter.Length >= 2)
                {
                    //从参数中获取用户名密码
                    Globals.AutoUserName = parameter[0];
                    Globals.AutoPassWord = parameter[1];
                }
            }

            OperatingSystem os = Environment.OSVersion;
            // NT major version 5 is the Windows XP / Server 2003 family; the app shows a message
            // and exits without starting.
            if (os.Platform == PlatformID.Win32NT && os.Version.Major == 5)
            {
                MessageBox.Show("对不起，您当前的操作系统无法支持软件的运行，请更新您的系统至win7以上的版本");
                return;
            }
            try
            {
                // For "C:\App\Trainer.exe", rootPath is "C:\App" with no trailing backslash,
                // appUnique is "Trainer.exe" and Unique becomes "Trainer".
                var rootPath = Process.GetCurrentProcess().MainModule.FileName.Substring(0, Process.GetCurrentProcess().MainModule.FileName.LastIndexOf("\\"));
                var appUnique = Process.GetCurrentProcess().MainModule.FileName.Substring(Process.GetCurrentProcess().MainModule.FileName.LastIndexOf("\\", StringComparison.Ordinal) + 1);
                Unique = appUnique.Replace(".exe", "");
                AutoUpdateHelper.Instance.UpdateSelf();
                // A non-null result means an update is pending, which decides below whether the UI
                // runs at all.
                UpdateModel updateEntity = AutoUpdateHelper.Instance.Check(Unique); //执行升级任务
                // Only the first instance continues; a later launch skips this block and its
                // arguments are forwarded to SignalExternalCommandLineArgs in the running
                // instance.
                if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
                {
                    if (updateEntity == null)
                    {
                        var app = new App();
                        app.InitializeComponent();
                        app.Run();
                        // Allow single instance code to perform cleanup operations
                        SingleInstance<App>.Cleanup();
                    }
                    else
                    {
                        // The updater gets this executable's file name, and this process then
                        // returns from Main without showing any UI.
                        Process.Start(rootPath + "\\AutoUpdate.exe", appUnique);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any startup exception is shown to the user and the process kills itself,
                // skipping normal shutdown.
                MessageBox.Show("启动异常" + ex.Message);
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// 对Download文件夹下的zip压缩包全部执行解压任务
        /// </summary>
        private static void FindZip()
        {
            // The path is built from the application base directory, not from
            // Globals.UserDataPath.
            string dirPath = AppDomain.CurrentDomain.BaseDirectory + "calnorex\\Data\\Download\\";
            string[] fileNameList = Directory.GetFiles(dirPath, "*.zip");
            if (fileNameList.Length > 0)
            {
                for (int i = 0; i < fileNameList.Length; i++)
                {
                    Console.WriteLine(dirPath + Path.GetFileNameWithoutExtension(fileNameList[i]), Path.GetExtension(fileNameList[i]));
                    // The name without its extension and the extension are passed separately, so
                    // "pack.zip" unpacks into a sibling folder named "pack".
                    Unpack(dirPath + Path.GetFileNameWithoutExtension(fileNameList[i]), Path.GetExtension(fileNameList[i]));
                }
            }
        }

        private static void Unpack(string zipFileName, string type)
        {
            // Each zip is unpacked on its own task, so Main does not wait and extraction can still
            // run while the UI starts.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string zipFullName = zipFileName + type;
                    string folderFullName = zipFileName;
                    FileInfo zipInfo = new FileInfo(zipFullName);
                    logger.Info("资源解压开始：");
                    logger.Info(zipFullName);
                    ZipHelper.UnZip(zipFullName, folderFullName);
                    logger.Info("资源解压完成.");
                    // The zip is deleted only after UnZip returns; on an exception it stays and is
                    // tried again on the next start.
                    zipInfo.Delete();
                }
                catch (Exception e)
                {
                    logger.Error("资源解压异常：" + e.Message);
                }
            });
        }

        /// <summary>
        /// 初始化各个缓存文件夹
        /// </summary>
        private static void InitCachePath()
        {
            //Data文件夹
            if (!Directory.Exists(Globals.UserDataPath))
            {
                //创建文件夹
                DirectoryInfo dir = new DirectoryInfo(Globals.UserDataPath);
                // The hidden attribute is set only when the data folder is newly created, not on
                // folders that already exist.
                dir.Create();
                //隐藏
                FileAttributes attr1 = File.GetAttributes(Globals.UserDataPath);
                File.SetAttributes(Globals.UserDataPath, attr1 | FileAttributes.Hidden);
            }
            //压缩包
            string zipPath = Globals.UserDataPath + "\\Data\\Download\\";
            //缩略图
            string thumbnailPath = Globals.UserDataPath + "\\Data\\Cache\\img\\";
            if (!Directory.Exists(zipPath))
            {
                //创建文件夹
                DirectoryInfo zipDIR = new DirectoryInfo(zipPath);
                // DirectoryInfo.Create also creates any missing parent folders such as Data.
                zipDIR.Create();
            }
            if (!Directory.Exists(thumbnailPath))
            {
                //创建文件夹
                DirectoryInfo zipDIR = new DirectoryInfo(thumbnailPath);
                zipDIR.Create();
            }
        }

        /// <summary>
        /// Runs in the first instance when another launch is attempted; the arguments are ignored
        /// and the existing window is brought forward.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            ActivateWindow();
            return true;
        }

        /// <summary>
        /// Caches are saved before the services are torn down, and the process is then killed
        /// outright, so it ends even if other threads are still running.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            this.SaveData();
            this.ClearData();
            base.OnExit(e);
            Process.GetCurrentProcess().Kill();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // The on-screen touch keyboard opens for focused TextBox and PasswordBox controls,
                // even when a hardware keyboard is attached.
                WPFTabTip.TabTipAutomation.IgnoreHardwareKeyboard = WPFTabTip.HardwareKeyboardIgnoreOptions.IgnoreAll;
                WPFTabTip.TabTipAutomation.BindTo<TextBox>();
                WPFTabTip.TabTipAutomation.BindTo<PasswordBox>();

                // The splash appears first so it stays visible during the slower browser, dongle
                // and socket setup.
                ShowSplashScreen();
                InitCefSharp();
                // Reading Instance forces the heartbeat singleton to be created; the value itself
                // is not used.
                var temp = NetWorkHeartbeat.Instance;
                this.SoftDog();
                Globals.LocalMacAddress = Common.GetMacAdress();
                try
                {
                    UnitySocket = new SocketHelper(Globals.SocketIP, Globals.SocketPort);
                    UnitySocket.StartServer();
                    // Reading Instance forces the local configuration to load; base.OnStartup,
                    // which raises the Startup event, runs only if the socket server started.
                    var res = LocalConfigInfo.Instance;
                    base.OnStartup(e);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    // The splash may not be registered yet if its thread has not run. When it is,
                    // it must be closed through its own dispatcher, because it belongs to the
                    // splash thread.
                    if (App.Dic.ContainsKey("SplashWindow"))
                    {
                        SplashView sw = App.Dic["SplashWindow"] as SplashView;
                        sw.Dispatcher.Invoke(new Action(() =>
                        {
                            sw.Close();
                        }));
                        t.Abort();
                    }
                    MessageBox.Show(ex.Message);
                    Shutdown();
                }
            }
            catch (Exception ex)
            {
                // The outer catch only shows the message; the app is not shut down here.
                MessageBox.Show(ex.Message);
            }
        }

        private void ClearData()
        {
            // CefSharp is shut down first; the socket is stopped only if it was ever created.
            Cef.Shutdown();
            if (UnitySocket != null)
            {
                UnitySocket.QuitServer();
            }
            NetWorkHeartbeat.ThreadClose();
            ViewModelLocator.Cleanup();
        }

        private void InitCefSharp()
        {
            try
            {
                // A second call returns early, because CefSharp may be initialized only once per
                // process.
                if (Cef.IsInitialized)
                {
                    return;
                }
                // The browser cache under LocalApplicationData is deleted on every start, so each
                // run begins with an empty cache.
                string dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"CefSharp\Cache");
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
                CefSettings settings = new CefSettings()
                {
                    CachePath = dir,
                    Locale = "zh-CN",
                    LogFile = "logs/cefsharp.log",
                    AcceptLanguageList = "zh-CN",
                };
                Cef.Initialize(settings);
            }
            catch (Exception ee)
            {
                // Errors are logged but not rethrown, so startup continues even if the browser
                // could not be initialized.
                logger.Error(ee);
            }
        }

        /// <summary>
        /// 向本地保存缓存信息
        /// </summary>
        private void SaveData()
        {
            // UserCache and RealiaFolderCore are each written to local storage.
            UserCache.Instance.Write();
            RealiaFolderCore.Instance.Write();
        }

        private void ShowSplashScreen()
        {
            // The splash gets its own STA thread and modal loop, so it keeps drawing while the
            // main thread is busy; as a background thread it does not keep the process alive.
            t = new Thread(() =>
            {
                SplashView sw = new SplashView();
                Dic["SplashWindow"] = sw;
                sw.ShowDialog();
            });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        private static void AddSecurityControll2Folder(string dirPath)
        {
            DirectoryInfo di = new DirectoryInfo(dirPath);
            DirectorySecurity dirs = di.GetAccessControl(AccessControlSections.All);//这个用来存储文件夹所有的权限设置
            InheritanceFlags inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            FileSystemAccessRule everyone = new FileSystemAccessRule("Everyone", FileSystemRights.FullControl, inherit, PropagationFlags.None, AccessControlType.Allow);
            FileSystemAccessRule users = new FileSystemAccessRule("Users", FileSystemRights.FullControl, inherit, PropagationFlags.None, AccessControlType.Allow);

            bool isModified = false;
            dirs.ModifyAccessRule(AccessControlModification.Add, everyone, out isModified);
            dirs.ModifyAccessRule(AccessControlModification.Add, users, out isModified);
            di.SetAccessControl(dirs);//添加进去
        }

        /// <summary>
        /// Reads the licence dongle into Globals.SoftDogProductCodeList. The current firm code is
        /// tried first and the older one only if no session opens. With no session at all, the list
        /// is left unchanged.
        /// </summary>
        public void SoftDog()
        {
            try
            {
                //加密软件
                CodeMeter.CmAccess2 cmAccess2 = new CodeMeter.CmAccess2();
                //设置用户数据
                cmAccess2.Ctrl = CodeMeter.CmAccess.Option.NoUserLimit;
                cmAccess2.FirmCode = 101297;
                //兼容老系统加密狗使用
                uint olderFirmCode = 5000630;
                CodeMeter.Api cmApi = new CodeMeter.Api();
                CodeMeter.HCMSysEntry hSession = cmApi.CmAccess2(CodeMeter.CmAccessOption.LanLocal, cmAccess2);
                if (hSession == null)
                {
                    cmAccess2.FirmCode = olderFirmCode;
                    hSession = cmApi.CmAccess2(CodeMeter.CmAccessOption.LanLocal, cmAccess2);
                }
                if (hSession == null)
                {
                    return;
                }
                CodeMeter.CmBoxEntry[] BoxEntries = cmApi.CmGetBoxContents(hSession, CodeMeter.CmGetBoxContentsOption.AllEntries, 0, new CodeMeter.CmBoxInfo());

                // An empty box also leaves the previous list unchanged; the list is cleared only
                // when entries are present.
                if (BoxEntries.Count() > 0)
                {
                    //清空数据重新读取
                    Globals.SoftDogProductCodeList.Clear();
                    for (int i = 0; i < BoxEntries.Count(); i++)
                    {
                        // After the fallback, cmAccess2.FirmCode equals olderFirmCode, so in every
                        // case entries of either firm code are kept.
                        if (BoxEntries[i].FirmCode == cmAccess2.FirmCode || BoxEntries[i].FirmCode == olderFirmCode)
                        {
                            Globals.SoftDogProductCodeList.Add(BoxEntries[i].ProductCode.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("读取加密狗信息错误:" + ex.Message);
            }
        }
    }
}
