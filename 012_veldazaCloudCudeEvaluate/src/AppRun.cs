/*
 * Starts the WPF desktop application and keeps it up to date. Main hands off to InitData, which
 * first starts a background update check. It then picks the start page from a single command-line
 * argument and runs the main window. The argument can be a file whose extension selects an
 * evaluation mode or the training page, or a bare mode keyword. The update check fetches a latest
 * and a minimum version as text over HTTP and compares them with the assembly's version. It starts
 * an external updater when they differ, and exits when the local version is below the minimum.
 */
using System;
using System.IO;
using System.Windows;
using System.Threading.Tasks;
using System.Runtime.Remoting;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Collections.Generic;
using ssk;
using MessageObject;
using System.Net;
using System.IO.Compression;
using System.Threading;
using System.Windows.Documents;
using System.Text;

namespace veldaza.CloudCude.Evaluate
{
    public class AppRun
    {
        /// <summary>
        /// Win32 imports used by HandleRunningInstance to show and activate another process's main
        /// window by its handle.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        //调用用户32.dll库的WINAPI的 ShowWindowAsync 方法        
        static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        ////调用用户32.dll库的WINAPI的 SetForegroundWindow方法        
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// WPF needs a single-threaded apartment UI thread, so the entry point carries STAThread;
        /// all startup work happens in InitData.
        /// </summary>
        [STAThread()]
        private static void Main(string[] args)
        {
            InitData(args);            
        }

        public static void InitData(string[] args)
        {
            // The update check runs on a worker task at the same time as the rest of startup, so a
            // forced update may end the process after the window is already shown.
            InitRun();
            RegistAction.Regist();
            App app = new App();
            app.InitializeComponent();

            // Only exactly one argument is examined; zero or several arguments clear MainArgs and
            // keep the default start page.
            if (args.Length == 1)
            {
                if (File.Exists(args[0]))
                {
                    try
                    {
                        // Opening and at once closing the file throws if it cannot be opened for
                        // reading and writing, for instance while another process holds it. The
                        // catch then shows the message and returns before any window is created.
                        using (var fs = new FileStream(args[0], FileMode.Open))
                        {
                        }
                        string j = Path.GetExtension(args[0]);
                        // The comparison is case-sensitive, so '.JGS' matches no case and sets no
                        // start page, though LocalPath is still recorded. The mode number goes to
                        // EvaluateMain.type: .jgw gives 1, .jge gives 3, .jgs gives 4; .jgt
                        // instead loads the file into the training view model.
                        switch (j)
                        {
                            case ".jgs":
                                EvaluateMain.type = 4; EvaluateMain.Path = args[0]; WindowMainViewModel.Instance.FirstNavigateUri = "pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"; WindowMainViewModel.Instance.AddLocalFile(args[0]);
                                break;
                            case ".jgw":
                                EvaluateMain.type = 1; EvaluateMain.Path = args[0]; WindowMainViewModel.Instance.FirstNavigateUri = "pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"; WindowMainViewModel.Instance.AddLocalFile(args[0]);
                                break;
                            case ".jge":
                                EvaluateMain.type = 3; EvaluateMain.Path = args[0]; WindowMainViewModel.Instance.FirstNavigateUri = "pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"; WindowMainViewModel.Instance.AddLocalFile(args[0]);
                                break;
                            case ".jgt":
                                PageTrainingViewModel.Instance.Load(args[0]); WindowMainViewModel.Instance.FirstNavigateUri = "pack://application:,,,/veldaza.CloudCude.Evaluate;component/PageTraining.xaml"; WindowMainViewModel.Instance.AddLocalFile(args[0]);
                                break;

                        }

                        // Opening a file clears MainArgs, so file mode and keyword mode never
                        // apply together.
                        Globals.LocalPath = args[0];
                        Globals.MainArgs = "";
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                        return;
                    }                    
                }
                else if(args[0] == "jgs" || args[0] == "jgw" || args[0] == "jge" || args[0] == "jgt")
                {
                    Globals.MainArgs = args[0];
                }
            }
            else
            {
                Globals.MainArgs = "";
            }

            WindowMain wnd = new WindowMain();
            // Run blocks until the application shuts down, and its result becomes the process exit
            // code.
            Environment.ExitCode = app.Run(wnd);
        }

        /// <summary>
        /// 注册IPC服务端，远程对象为SingleCall模式
        /// </summary>
        private static void StartServer()
        {
            // With SingleCall, every remote call gets a new RemoteObject, so anything kept between
            // calls must live in static state such as qMessage.
            ChannelServices.RegisterChannel(new IpcServerChannel("veldaza.CloudCude.Evaluate"), false);
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(RemoteObject),
                "RemoteObject",
                WellKnownObjectMode.SingleCall);
            Console.WriteLine("message server running...");
        }

        /// <summary>
        /// 接收消息，由Server端实现
        /// </summary>
        private static void ReceviceMessage()
        {
            // Polls the shared static queue every 500 ms until Globals.IsExit is set and removes
            // at most one message per pass; exceptions are swallowed so the loop keeps going.
            while (!Globals.IsExit)
            {
                try
                {
                    Queue<string> queue = RemoteObject.qMessage;
                    if (queue != null && queue.Count > 0)
                    {
                        queue.Dequeue();
                    }
                    Thread.Sleep(500);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="objRemoteObject"></param>
        /// <param name="message"></param>
        private static void Send(RemoteObject objRemoteObject, string message)
        {
            try
            {
                // Only RemotingException is caught and written to the console; other exceptions
                // from the proxy reach the caller.
                objRemoteObject.SendMessage(message);

                Console.WriteLine("发送成功");
                Console.WriteLine();
            }
            catch (RemotingException rexc)
            {
                Console.WriteLine(rexc.Message);
                Console.WriteLine();
            }
        }

        /// <summary>
        /// 客户端实现，连接到服务端
        /// </summary>
        /// <returns></returns>
        private static RemoteObject ConnectServer()
        {
            ChannelServices.RegisterChannel(new IpcClientChannel(), false);
            // GetObject builds a proxy without contacting the server, so an absent server only
            // shows up on the first call, such as in Send.
            return (RemoteObject)Activator.GetObject(typeof(RemoteObject), "ipc://veldaza.CloudCude.Evaluate/RemoteObject");
        }

        /// <summary>
        /// Returns the first other process (different Id, same name) that passes the location
        /// check, or null when there is none.
        /// </summary>
        private static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach (Process process in processes)
            {
                if (process.Id != current.Id)
                {
                    //确保进程是从这个EXE运行
                    if (Assembly.GetExecutingAssembly().
                        Location.Replace("/", "\\") == current.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }
            return null;
        }

        private static void HandleRunningInstance(Process instance)
        {
            // A cmdShow of 1 is SW_SHOWNORMAL, which restores a minimized window before it is
            // brought to the front.
            ShowWindowAsync(instance.MainWindowHandle, 1);
            SetForegroundWindow(instance.MainWindowHandle);
        }





        /// <summary>
        /// 程序最新的版本下载地址，结尾不能带/
        /// </summary>	
        static string VERSION_URL
        {
            get
            {
                return "http://updates.example/VECloud/UpdateFile/DallaVelVersion_Evaluate_TOOLS";
            }
        }

        /// <summary>
        /// 客户端更新压缩包下载地址
        /// </summary>
        static string UPDATE_URL
        {
            get
            {
                return "http://updates.example/VECloud/UpdateFile/DallaVelUpdate_Evaluate_TOOLS.zip";
            }
        }
        /// <summary>
        /// GetVersion reads the text at this address, and CheckVersion treats it as the lowest
        /// version allowed to keep running.
        /// </summary>
        static string MINVERSION_URL
        {
            get
            {
                return "http://updates.example/VECloud/UpdateFile/DallaVelVersion_Evaluate_TOOLS_MinVersion";
            }
        }

        #region 检查更新
        static void InitRun()
        {
            Task task1 = new Task(() =>
            {
                try
                {
                    // Both fetches return an empty string on any failure. A missing latest version
                    // skips the update entirely, and through CheckVersion a missing minimum never
                    // forces one.
                    string LastestVersion = GetVersion(VERSION_URL);
                    string minVersion = GetVersion(MINVERSION_URL);
                    if (LastestVersion != "")
                    {
                        Version localtion = Application.ResourceAssembly.GetName().Version;
                        // Only Major.Minor.Build are kept, matching GetVersion's three-part form,
                        // so a revision difference alone never triggers an update.
                        string localVersion = localtion.Major + "." + localtion.Minor + "." + localtion.Build;
                        int isforceupdate = CheckVersion(localVersion, minVersion);
                        // Any difference counts, so a local build ahead of the server also
                        // launches the updater.
                        if (LastestVersion != localVersion)
                        {
                            // Called with two arguments, this binds to the overload with the force
                            // flag, which starts the updater from the application folder.
                            Update(localVersion, isforceupdate == 1 ? true : false);

                            if (isforceupdate == 1)
                            {
                                System.Environment.Exit(0);
                            }
                        }
                    }

                    // Runs whether or not an update started, unless the process has already
                    // exited; the version is read from the executable in the current working
                    // directory.
                    SetupVersion(FileVersionInfo.GetVersionInfo("./veldaza.CloudCude.Evaluate.exe").FileVersion);
                }
                catch (Exception ex)
                {
                    log4net.LogManager.GetLogger("Error").Error(ex.Message, ex);
                }
            });
            task1.Start();
        }

        /// <summary>
        /// 客户端自动更新
        /// </summary>
        /// <param name="version"></param>
        static void Update(string version, bool IsForceUpdate = false)
        {
            string AppPath = Globals.appStartupPath + "\\veldaza.ResUpdate.exe";

            try
            {
                // Passes six quoted arguments: version, application folder, this executable's file
                // name, package URL, version URL, and '1' or '0' for forcing. The name is the text
                // after the last backslash, so 'C:\Apps\Tool.exe' gives 'Tool.exe'.
                string argument = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\" \"{5}\"", version, Globals.appStartupPath, System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Substring(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.LastIndexOf(@"\") + 1), UPDATE_URL, VERSION_URL, IsForceUpdate ? "1" : "0");
                Process.Start(AppPath, argument);
            }

            catch(Exception ex)
            {
                log4net.LogManager.GetLogger("Error").Error(ex.Message, ex);
            }
        }

        static int CheckVersion(string localVersion, string minVersion)
        {
            string[] localVersionList = localVersion.Split(new string[] { "." }, StringSplitOptions.None);
            string[] minVersionList = minVersion.Split(new string[] { "." }, StringSplitOptions.None);
            // Compares parts from the left and stops at the first difference. For example, local
            // '1.2.3' against minimum '1.3.0' ties at index 0, then has 2 < 3 at index 1, so 1
            // (forced) is returned. Equal versions, a non-numeric part, or running out of minimum
            // parts return 0. An empty minimum splits into one empty string, so it never forces.
            for (int i = 0; i < localVersionList.Length; i++)
            {
                int localVersionL, minVersionL;
                if (i < minVersionList.Length && int.TryParse(localVersionList[i], out localVersionL) && int.TryParse(minVersionList[i], out minVersionL))
                {
                    if (localVersionL < minVersionL)
                    {
                        return 1;
                    }
                    if (localVersionL > minVersionL)
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取服务器端的最新版本，3s超时
        /// </summary>
        /// <returns></returns>
        static string GetVersion(string url)
        {
            try
            {
                // The response is copied through a 32-byte buffer into memory until Read returns
                // 0, then decoded as UTF-8 and parsed as a Version.
                byte[] buffer = new byte[32];
                HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(url);
                // Bounds the wait for GetResponse at 3000 ms; timeouts and other errors are logged
                // and give an empty string.
                httpRequest.Timeout = 3000;
                //获取服务器返回 
                int i = 1;
                using (Stream stream = httpRequest.GetResponse().GetResponseStream())
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        while (i > 0)
                        {
                            i = stream.Read(buffer, 0, buffer.Length);
                            ms.Write(buffer, 0, i);
                        }
                        buffer = new byte[ms.Length];
                        ms.Position = 0;
                        ms.Read(buffer, 0, buffer.Length);
                        Version ver;
                        if (Version.TryParse(Encoding.UTF8.GetString(buffer), out ver))
                        {
                            return ver.Major + "." + ver.Minor + "." + ver.Build;
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log4net.LogManager.GetLogger("Error").Error(ex.Message, ex);
            }
            return "";
        }

        /// <summary>
        /// 客户端自动更新
        /// </summary>
        /// <param name="version"></param>
        static void Update(string version)
        {
            // This overload writes the updater and its zip library from embedded resources into
            // the temp folder instead of using the application folder.
            string AppPath = Path.GetTempPath() + "veldaza.ResUpdate.exe";
            string libPath = Path.GetTempPath() + "ICSharpCode.SharpZipLib.dll";
            try
            {
                // Stale copies are deleted first. If that fails, for example because a running
                // updater holds the file, every process with the updater's name is killed and the
                // deletes are retried, with all errors ignored.
                if (File.Exists(AppPath))
                {
                    File.Delete(AppPath);
                }
                if (File.Exists(libPath))
                {
                    File.Delete(libPath);
                }
            }
            catch
            {
                try
                {
                    Process[] procs = Process.GetProcessesByName("veldaza.ResUpdate");
                    if (procs != null)
                    {
                        // Each Kill is wrapped on its own, so a process that cannot be stopped
                        // does not keep the rest from being killed.
                        for (int i = procs.Length - 1; i >= 0; i--)
                        {
                            try
                            {
                                procs[i].Kill();
                            }
                            catch
                            {
                            }
                        }
                    }
                    
                    if (File.Exists(AppPath))
                    {
                        File.Delete(AppPath);
                    }
                    if (File.Exists(libPath))
                    {
                        File.Delete(libPath);
                    }
                }
                catch
                {
                    
                }
            }
            try
            {
                // FileMode.Create overwrites any copy left after the deletes; the argument list
                // matches the other overload but has no force flag.
                using (var fs = new FileStream(AppPath, FileMode.Create))
                {
                    fs.Write(Properties.Resources.jg_ResUpdate, 0, Properties.Resources.jg_ResUpdate.Length);
                }
                using (var fs = new FileStream(libPath, FileMode.Create))
                {
                    fs.Write(Properties.Resources.ICSharpCode_SharpZipLib, 0, Properties.Resources.ICSharpCode_SharpZipLib.Length);
                }
                string argument = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\"", version, Globals.appStartupPath, System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Substring(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.LastIndexOf(@"\") + 1), UPDATE_URL, VERSION_URL);
                Process.Start(AppPath, argument);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the version to the cache folder's 'version' file only when that file is missing
        /// or holds different text. Failures are ignored; if the write fails after the delete, the
        /// file is gone and the next start writes it again.
        /// </summary>
        static void SetupVersion(string Version)
        {
            string VersionPath = Globals.appCachePath + @"\version";
            if (File.Exists(VersionPath))
            {                
                if (File.ReadAllText(VersionPath) != Version)
                {
                    try
                    {
                        File.Delete(VersionPath);
                        File.WriteAllText(VersionPath, Version);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                try
                {
                    File.WriteAllText(VersionPath, Version);                    
                }
                catch
                {
                }
            }            
        }
        #endregion
    }
}
