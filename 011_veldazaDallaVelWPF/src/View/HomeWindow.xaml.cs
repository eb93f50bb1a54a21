/*
 * Main window shown after login. The constructor turns the authorization code and a permission
 * check into global flags before building the UI, then binds the shared HomeWindowViewModel. On
 * Windows NT 5.1 it also merges an extra style dictionary, at most once. The click handlers launch
 * the website, PowerPoint and two helper programs, or open modal About and Setting dialogs owned
 * by this window. Switching account hides the window, drops the static view-model singletons and
 * makes a new login window the main window; logout ends the process.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.View.Login;
using veldaza.DallaVel.WPF.View.More;
using veldaza.DallaVel.WPF.ViewModel;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using System;
using System.Diagnostics;
using System.IO;
using veldaza.UILibrary.Controls;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using veldaza.Communication;
using veldaza.ResLibrary.Control;

namespace veldaza.DallaVel.WPF.View
{
    /// <summary>
    /// HomeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWindow : Window
    {
        public HomeWindow()
        {
            // Runs before InitializeComponent, so Globals.AuthNumber, Globals.AuthValid and the
            // security bytes are set before the XAML and DataContext are created; an exception
            // thrown there escapes the constructor.
            GetAuthMessage();
            // Asks TerminalPool for an integer permission state, passing the command text that
            // SetValue builds from "0004" and the current user name.
            int state = TerminalPool.Read<int>(TerminalPool.CommandList["CheckSystemPermission"].SetValue("0004", Command.Authorization.userName));
            // Only a state of exactly 2 clears the flag; for example 0, 1 or 3 all leave
            // IsECourseAuthorization true.
            GlobalVariable.IsECourseAuthorization = state == 2 ? false : true;
            InitializeComponent();
            // Binds the shared singleton, which switchAccount_Click later sets to null when the
            // user changes account.
            DataContext = HomeWindowViewModel.Instance;
            try
            {
                //判断系统是否为XP
                if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1)
                {
                    // Major 5 with Minor 1 under Win32NT is Windows XP; this flag is what
                    // btEteach_Click checks later to refuse to start.
                    GlobalVariable.IsXpSystem = true;
                    bool isAdd = false;
                    // Scans the merged dictionaries by their Source text, so the XP style is added
                    // only once even if this window is constructed again in the same application.
                    foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
                    {
                        if (item.Source.ToString().Contains("Style/XpDefaultStyle.xaml"))
                        {
                            isAdd = true;
                        }
                    }
                    if (!isAdd)
                    {
                        ResourceDictionary _rd = new ResourceDictionary() { Source = new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Style/XpDefaultStyle.xaml", UriKind.Absolute) };
                        Application.Current.Resources.MergedDictionaries.Add(_rd);
                    }
                }
                // The icon is set inside the try, so an exception from the style check above also
                // skips the icon, while the window still opens.
                this.Icon = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/e-jiao.ico"));

            }
            catch (Exception ex)
            {
                // Errors here are only written to the "Error" logger and are not rethrown, so
                // construction continues.
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }


        /// <summary>
        /// Looks up the authorization number for Globals.AuthCode and marks it valid only when that
        /// number is non-empty; for example null or "" gives AuthValid false. It then stores the
        /// code's bytes for SouceLoad.
        /// </summary>
        private void GetAuthMessage()
        {
            try
            {
                Globals.AuthNumber = AuthorizationHelper.CheckUserAuthorizeExist(Globals.AuthCode);
                Globals.AuthValid = string.IsNullOrEmpty(Globals.AuthNumber) ? false : true;

                // ASCIIEncoding.Default is the inherited Encoding.Default, so the bytes come from
                // the system's default code page, not strict ASCII; a null AuthCode makes GetBytes
                // throw, and the catch rethrows it.
                SouceLoad.NEW_SECURITY = ASCIIEncoding.Default.GetBytes(Globals.AuthCode);

            }
            catch (Exception)
            {
                throw;
            }
        }



        /// <summary>
        /// 标题栏拖动效果
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only presses within the top 50 device-independent units start a drag: a click at Y =
            // 30 moves the window, while one at Y = 80 does not. DragMove needs the left button
            // held, which the Pressed check ensures.
            if (e.ButtonState == MouseButtonState.Pressed && e.GetPosition(this).Y <= 50)
            {
                DragMove();
            }
            // The base handler runs in both cases, so normal left-click handling is kept.
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// 打开官网
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void webSite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A launch failure, such as no browser being registered for the link, is logged
                // rather than shown to the user.
                Process.Start("http://www.vendor-site.example/");
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            
        }

        /// <summary>
        /// 关于
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void about_Click(object sender, RoutedEventArgs e)
        {
            veldaza.DallaVel.WPF.View.More.About window = new View.More.About();
            // Owner together with CenterOwner centers the dialog over this window, and ShowDialog
            // blocks until the dialog closes.
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void setting_Click(object sender, RoutedEventArgs e)
        {
            veldaza.DallaVel.WPF.View.More.Setting window = new Setting();
            window.Owner = this;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// 切换账户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void switchAccount_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden, not closed; the new login window created below takes over as
            // Application.Current.MainWindow.
            this.Hide();
            Globals.LoginUserInfo = null;

            HomeWindowViewModel.Instance = null;
            MainWindowNewViewModel.Instance = null;
            PageMyCourseViewModel._instance = null;

            // UnSubscribe has to run before the field is nulled; the null-conditional call skips
            // views that were never created.
            PageCourseSpaceViewModel._instance?.UnSubscribe();

            PageCourseSpaceViewModel._instance = null;

            SchoolResourceViewModel._instance?.UnSubscribe();
            SchoolResourceViewModel._addResourcesInstance?.UnSubscribe();
            SchoolResourceViewModel._instance = null;
            SchoolResourceViewModel._addResourcesInstance = null;

            PublicResourceViewModel._instance?.UnSubscribe();
            PublicResourceViewModel._addResourcesInstance?.UnSubscribe();
            PublicResourceViewModel._instance = null;
            PublicResourceViewModel._addResourcesInstance = null;



            // Empties the shared page list so that pages from the previous account are not carried
            // over.
            Globals.showPageList.Clear();

           
            // Fetches the login QR code URL on the login view model before the new login window is
            // shown.
            veldaza.DallaVel.WPF.ViewModel.Login.DallaVelLoginViewModel.Instance.GetQrcodeUrl();

            Application.Current.MainWindow = new DallaVelLogin();
            Application.Current.MainWindow.Show();
        }

        /// <summary>
        /// 注销
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void logout_Click(object sender, RoutedEventArgs e)
        {
            // Environment.Exit(0) then ends the process at once with exit code 0, without
            // returning to the dispatcher.
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        /// 打开PPT插件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPptPlug_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Depends on the shell being able to resolve POWERPNT.exe by name; if it cannot,
                // the exception is logged.
                Process.Start("POWERPNT.exe");
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 打开评价系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEditor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks for a running instance by name. Null means none is running, so a new copy
                // is started from the application folder; otherwise the existing process goes to
                // HandleRunningInstance instead of starting a second copy.
                var process = Globals.RunningInstance("veldaza.CloudCude.Evaluate");

                if (process == null)
                {

                    string path = AppDomain.CurrentDomain.BaseDirectory + "veldaza.CloudCude.Evaluate.exe";
                    Process.Start(path);
                }
                else
                {
                    Globals.HandleRunningInstance(process);
                }
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }


        /// <summary>
        /// Starts the course program with the logged-in user's name and password as two quoted
        /// arguments. It prefers an installed copy found through the registry and falls back to the
        /// setup program or to the bundled copy.
        /// </summary>
        private void btEteach_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                // Refuses to start on XP, using the flag that the constructor sets.
                if (GlobalVariable.IsXpSystem)
                {
                    MessageBox.Show("对不起，您当前的操作系统无法支持软件的运行，请更新您的系统至win7以上的版本");
                    return;
                }

                // Reads InstallLocation from the 32-bit uninstall key under WOW6432Node and strips
                // any double quotes; an empty or whitespace result sends control to the bundled
                // copy under ECourse.
                string path = RegistryEx.GetRegVal("LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\职教云立方", "InstallLocation", "").Replace("\"", "");
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // For example an InstallLocation of C:\Apps gives
                    // C:\Apps\职教云立方\e-course\veldaza.DallaVel.Use.Course.exe.
                    path = path + @"\职教云立方\e-course\veldaza.DallaVel.Use.Course.exe";

                    // When the registry entry exists but the executable is not at the built path,
                    // the setup program in the application folder is run instead, with no
                    // arguments.
                    if (File.Exists(path))
                    {
                        Process.Start(path, QuoteArgument(Command.Authorization.userName) + " " + QuoteArgument(Command.Authorization.pwd));
                    }
                    else
                    {
                        Process.Start(AppDomain.CurrentDomain.BaseDirectory + "veldaza.ECourseSetup.exe");
                    }




                }
                else
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "ECourse\\veldaza.DallaVel.Use.Course.exe", QuoteArgument(Command.Authorization.userName) + " " + QuoteArgument(Command.Authorization.pwd));
                }
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Wraps a value in double quotes and escapes embedded quotes with a backslash, so it
        /// arrives as a single argument. For example ab"c becomes "ab\"c", and null becomes "", an
        /// empty argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
        }
    }
}
