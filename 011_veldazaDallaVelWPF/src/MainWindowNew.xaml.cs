/*
 * Runs the main shell window: at construction it connects to the school server, loads
 * authorization data, checks a system permission and sets up the first-run guide mask. When
 * loaded, it shows its first page in a frame. Each navigation button clears every toggle through
 * SetDefault, checks its own, and reuses or creates one cached page instance from
 * Globals.showPageList before navigating the frame to it. Other buttons start outside programs or
 * web pages, or open dialogs. Switching account resets the shared view-model singletons and the
 * page cache before replacing this window with the login window.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using veldaza.DallaVel.WPF.View;
using System.Diagnostics;
using veldaza.DallaVel.WPF.ViewModel;
using veldaza.DallaVel.WPF.Model;
using veldaza.Communication;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using log4net;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using System.Reflection;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel.CloudTrainingPackage;

namespace veldaza.DallaVel.WPF
{
    /// <summary>
    /// MainWindowNew.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowNew
    {
        #region 属性
        /// <summary>
        /// Set by the second constructor and by every navigation handler; Window_Loaded reads it to
        /// choose the first page.
        /// </summary>
        public SelectNavigationButtonEnum selectNavigation;

        /// <summary>
        /// Last page shown in the frame, kept by Frame_Navigated, which skips pages whose type name
        /// is PageTransMission.
        /// </summary>
        public object CurrentPage { get; set; }
        /// <summary>
        /// Fully opaque white.
        /// </summary>
        SolidColorBrush btFocusColor = new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
        /// <summary>
        /// White with alpha 0x99, which is 153 of 255 or about 60% opacity.
        /// </summary>
        SolidColorBrush btDefaultColor = new SolidColorBrush(Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF));
        bool IsShutdown = true;
        #endregion

        /// <summary>
        /// Connecting, authorization and the permission check all run before InitializeComponent.
        /// IsECourseAuthorization is therefore already set when the IsETeacher branch hides
        /// controls.
        /// </summary>
        public MainWindowNew()
        {
            Common.GlobalVariable.ConnectSchoolServer();
            GetAuthMessage();
            // The command template is filled with a fixed code and the logged-in user name, and
            // its result is read as an int.
            int ss = TerminalPool.Read<int>(TerminalPool.CommandList["CheckSystemPermission"].SetValue("0004", Command.Authorization.userName));
            // Only a result of 2 turns e-course authorization off. Every other value, including 0,
            // leaves it on.
            Common.GlobalVariable.IsECourseAuthorization = ss == 2 ? false : true;
            InitializeComponent();

            // On an XP system the window's border thickness goes to zero and its Effect is
            // removed.
            if (GlobalVariable.IsXpSystem)
            {
                BorderThickness = new Thickness(0);
                Effect = null;
            }

           
            this.StateChanged += MainWindowNew_StateChanged;
            this.Closing += MainWindowNew_Closing;

            if (GlobalVariable.IsETeacher)
            {
                if (!GlobalVariable.IsECourseAuthorization)
                {
                    btETeach.Visibility = Visibility.Collapsed;
                    this.newECourse.Visibility = Visibility.Collapsed;
                }

                // The guide flags are read only when the cache file exists. On a first start
                // GuideMask stays as it was, and the null check further down handles that.
                if (System.IO.File.Exists(Globals.appCachePath + "\\GuideMask"))
                {
                    //读取数据
                    byte[] byRead = System.IO.File.ReadAllBytes(Globals.appCachePath + "\\GuideMask");
                    // `as` gives null when the deserialized object is not a GuideMaskModel, and
                    // the next check then replaces it with a default model.
                    GlobalVariable.GuideMask = ssk.Serializer.Binary.BinaryDeserialize(byRead) as GuideMaskModel;

                    if (GlobalVariable.GuideMask == null)
                    {
                        GlobalVariable.GuideMask = new GuideMaskModel();
                    }

                    //成功读取数据之后判断
                    if (GlobalVariable.GuideMask.IsNewECourse)
                    {
                        // Hides the new-e-course marker once the saved flags show it has been
                        // seen. btETeach_Click does the same after the first click.
                        this.newECourse.Visibility = Visibility.Collapsed;
                    }
                }

                // The first-run guide opens on its first mask until that one is seen (a first start has no flags saved).
                if (GlobalVariable.GuideMask == null || !GlobalVariable.GuideMask.IsECourseMask)
                {
                    // The guide is shown by putting the ECourseMask view into maskContent and
                    // making the overlay grid visible.
                    this.maskContent.Content = new View.GuideMask.ECourseMask();
                    this.gridGuideMask.Visibility = Visibility.Visible;
                }
            }
        }

        private void MainWindowNew_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }


        /// <summary>
        /// Keeps only one caption button visible. Maximized shows Restore, and any other state
        /// shows Maximize.
        /// </summary>
        private void MainWindowNew_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.btnRestore.Visibility = Visibility.Visible;
                this.btnMaxMized.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btnMaxMized.Visibility = Visibility.Visible;
                this.btnRestore.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so every setup step runs before the
        /// requested start page is stored.
        /// </summary>
        public MainWindowNew(SelectNavigationButtonEnum selectNavigation)
            : this()
        {
            this.selectNavigation = selectNavigation;
        }

        /// <summary>
        /// 获取授权信息
        /// </summary>
        private void GetAuthMessage()
        {
            // The catch only rethrows. A failure here therefore leaves the constructor with the
            // exception.
            try
            {
                //获取授权码
                Globals.AuthNumber = Command.AuthorizationHelper.CheckUserAuthorizeExist(Globals.AuthCode);
                //判断是否存在授权码
                Globals.AuthValid = string.IsNullOrEmpty(Globals.AuthNumber) ? false : true;
                //获取授权码安全凭据
                veldaza.ResLibrary.Control.SouceLoad.NEW_SECURITY = System.Text.Encoding.Default.GetBytes(Globals.AuthCode);
            }
            catch (Exception)
            {
                // Encoding.Default is the system ANSI code page, so the bytes stored in
                // NEW_SECURITY depend on the machine's locale.
                throw;
            }

        }

        /// <summary>
        /// Publishes this window through Globals.mainWindowNew so other code can reach it, for
        /// example to call NavGoPage.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Globals.mainWindowNew = this;

            // 设置导航框的内容
            frame.Navigated += Frame_Navigated;
            // Together with Frame_Navigated, this handler tracks the current page and blocks back
            // navigation in the frame.
            frame.Navigating += Frame_Navigating;
            //导航到指定位置

            Globals.ControlToolTip = ControlToolTip;

            // The view model is a shared singleton. switchAccount_Click sets Instance to null, so
            // a new login gets a fresh one.
            this.DataContext = MainWindowNewViewModel.Instance;

            try
            {
                // The icon is loaded from a pack URI inside the assembly. If loading fails, the
                // error is logged and the default icon is kept.
                this.Icon = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/e-jiao.ico"));
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }

            // Calls the click handlers directly with null arguments, which they never read.
            // SchoolCourseLibrary and CloudTrainingPackage have no case here, so those values,
            // like any other unmatched value, load no start page.
            switch (selectNavigation)
            {
                case SelectNavigationButtonEnum.MyCourse:
                    btMyCourse_Click(null, null);
                    break;
                case SelectNavigationButtonEnum.SelfSpace:
                    btSelfSpace_Click(null, null);
                    break;
                case SelectNavigationButtonEnum.CourseSpace:
                    btCourseSpace_Click(null, null);
                    break;
                case SelectNavigationButtonEnum.CloudCoursePackage:
                    btSchoolCourse_Click(null, null);
                    break;
                case SelectNavigationButtonEnum.CloudLibrary:
                    btCloudLibrary_Click(null, null);
                    break;
                case SelectNavigationButtonEnum.SchoolLibrary:
                    btSchoolLibrary_Click(null, null);
                    break;
            }

            //检测是否需要安装VC_redist.x86.exe
            try
            {
                // Both the 32-bit-view (Wow6432Node) and the native uninstall key are read, so an
                // entry under either one counts as installed.
                string result = veldaza.DallaVel.WPF.Command.RegistryEx.eachForGetString("LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5e4b593b-ca3c-429c-bc49-b51cbf46e72a}", "UninstallString").Replace("\"", "");
                string result1 = veldaza.DallaVel.WPF.Command.RegistryEx.eachForGetString("LOCAL_MACHINE", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5e4b593b-ca3c-429c-bc49-b51cbf46e72a}", "UninstallString").Replace("\"", "");

                // The installer is started only when both lookups are blank. Errors in the lookup
                // or the start are logged and startup continues.
                if (string.IsNullOrWhiteSpace(result) && string.IsNullOrWhiteSpace(result1))
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "vcredist_x86.exe");
                }
            }
            catch (Exception ex)
            {
                Common.LogHelper.Error(ex);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 鼠标左键拖动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mdColorZone_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove returns only when the mouse button is released. The double-click check runs
            // afterwards.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
            if (e.ClickCount == 2)
            {
                // The second click of a double-click switches between Maximized and Normal. Any
                // non-maximized state, such as Normal, becomes Maximized.
                this.WindowState = this.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            }
        }

        private void CustomerWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
            }
            else {
                this.WindowState = WindowState.Maximized;
            }
        }

        #region 导航方法
        /// <summary>
        /// 导航已导航时触发事件当前页框架
        /// </summary>
        private void Frame_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                // A null e.Content throws here, and the exception is caught and logged without
                // updating CurrentPage.
                string name = e.Content.GetType().Name;
                if (name != "PageTransMission")
                {
                    CurrentPage = e.Content;
                }
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 当导航正在媒体开始导航
        /// </summary>
        private void Frame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Cancelling every Back navigation means the frame never returns through its journal.
            // Pages change only through forward calls to Navigate.
            if (e.NavigationMode == NavigationMode.Back)
                e.Cancel = true;
        }

        /// <summary>
        /// 页面导航
        /// </summary>
        /// <param name="window"></param>
        public void NavGoPage(object window)
        {
            // Public entry point for other code to show a page in the frame. Navigation errors are
            // logged instead of thrown.
            try
            {
                frame.Navigate(window);
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        #endregion

        #region 导航菜单切换
        /// <summary>
        /// Unchecks all nine navigation toggles. Each handler then checks only its own button, so
        /// the toggles act as one single-selection group.
        /// </summary>
        private void SetDefault()
        {
            btMyCourse.IsChecked = false;
            btSelfSpace.IsChecked = false;
            btCourseSpace.IsChecked = false;
            btSchoolCourse.IsChecked = false;
            btCloudLibrary.IsChecked = false;
            btSchoolLibrary.IsChecked = false;
            TransMission.IsChecked = false;
            btSchoolCourseLibrary.IsChecked = false;
            btCloudTrainingPackage.IsChecked = false;
        }

        /// <summary>
        /// 班级课程
        /// </summary>
        public void btMyCourse_Click(object sender, RoutedEventArgs e)
        {
            // The state is updated and the button checked before the page lookup. If page creation
            // fails, the button stays checked while the frame keeps its old page.
            this.selectNavigation = SelectNavigationButtonEnum.MyCourse;
            SetDefault();
            btMyCourse.IsChecked = true;
            // Finds the first cached object whose type name is a substring of the given string. A
            // PageMyCourse instance matches because "PageMyCourse" contains "PageMyCourse".
            object _tempPage = Globals.showPageList.Find(p => "PageMyCourse".Contains(p.GetType().Name));

            if (_tempPage == null)
            {
                // The page is created by full type name with case-sensitive lookup. `as Page`
                // gives null when the type is missing or is not a Page, and the method then
                // returns without navigating.
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.ClassCourse.PageMyCourse", false) as Page;
                if (_tempPage == null)
                {
                    return;
                }
                // Cached so later clicks reuse the same instance and keep its state until
                // switchAccount_Click clears the list.
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }

        /// <summary>
        /// 个人空间
        /// </summary>
        private void btSelfSpace_Click(object sender, RoutedEventArgs e)
        {
            this.selectNavigation = SelectNavigationButtonEnum.SelfSpace;
            SetDefault();
            btSelfSpace.IsChecked = true;
            // Same cache-or-create steps as btMyCourse_Click, keyed on SpaceContentControl.
            object _tempPage = Globals.showPageList.Find(p => "SpaceContentControl".Contains(p.GetType().Name));

            if (_tempPage == null)
            {
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.CourseSpace.SpaceContentControl", false) as Page;
                if (_tempPage == null)
                {
                    return;
                }
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }

        /// <summary>
        /// 课程空间
        /// </summary>
        private void btCourseSpace_Click(object sender, RoutedEventArgs e)
        {
            this.selectNavigation = SelectNavigationButtonEnum.CourseSpace;
            SetDefault();
            btCourseSpace.IsChecked = true;
            // The Course Space button shows the QuestionBankControl page from the QuestionBank
            // namespace.
            object _tempPage = Globals.showPageList.Find(p => "QuestionBankControl".Contains(p.GetType().Name));

            if (_tempPage == null)
            {
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.QuestionBank.QuestionBankControl", false) as Page;
                if (_tempPage == null)
                {
                    return;
                }
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }

        /// <summary>
        /// 云课程包
        /// </summary>
        private void btSchoolCourse_Click(object sender, RoutedEventArgs e)
        {
            this.selectNavigation = SelectNavigationButtonEnum.CloudCoursePackage;

            SetDefault();
            btSchoolCourse.IsChecked = true;

            object _tempPage = Globals.showPageList.Find(p => "PageCloudCoursePackage".Contains(p.GetType().Name));
            if (_tempPage == null)
            {
                // Uses the overload without the ignoreCase flag, which also looks the type up
                // case-sensitively.
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.CloudCoursePackage.PageCloudCoursePackage") as Page;
                if (_tempPage == null)
                {
                    return;
                }
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }
        /// <summary>
        /// 云资源库
        /// </summary>
        private void btCloudLibrary_Click(object sender, RoutedEventArgs e)
        {
            this.selectNavigation = SelectNavigationButtonEnum.CloudLibrary;
            SetDefault();
            btCloudLibrary.IsChecked = true;
            object _tempPage = Globals.showPageList.Find(p => "PublicResource".Contains(p.GetType().Name));
            if (_tempPage == null)
            {
                // The argument array passes a single constructor argument, true, to
                // PublicResource.
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.ResourceLibrary.PublicResource", false, System.Reflection.BindingFlags.CreateInstance, null, new object[] { true }, null, null) as Page;
                if (_tempPage == null)
                {
                    return;
                }
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }
        /// <summary>
        /// 校本资源库
        /// </summary>
        private void btSchoolLibrary_Click(object sender, RoutedEventArgs e)
        {
            this.selectNavigation = SelectNavigationButtonEnum.SchoolLibrary;
            SetDefault();
            btSchoolLibrary.IsChecked = true;
            object _tempPage = Globals.showPageList.Find(p => "SchoolResource".Contains(p.GetType().Name));
            if (_tempPage == null)
            {
                // Created the same way as PublicResource, also with the single argument true.
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.ResourceLibrary.SchoolResource", false, System.Reflection.BindingFlags.CreateInstance, null, new object[] { true }, null, null) as Page;
                if (_tempPage == null)
                {
                    return;
                }
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }

        /// <summary>
        /// Public, like btMyCourse_Click, so code outside this class can switch to this page.
        /// </summary>
        public void btSchoolCourseLibrary_Click(object sender, RoutedEventArgs e)
        {
            this.selectNavigation = SelectNavigationButtonEnum.SchoolCourseLibrary;
            SetDefault();
            btSchoolCourseLibrary.IsChecked = true;
            object _tempPage = Globals.showPageList.Find(p => "PageSchoolCourseLibrary".Contains(p.GetType().Name));
            if (_tempPage == null)
            {
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.SchoolCourseLibrary.PageSchoolCourseLibrary", false) as Page;
                if (_tempPage == null)
                {
                    return;
                }
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }

        private void btCloudTrainingPackage_Click(object sender, RoutedEventArgs e)
        {
            this.selectNavigation = SelectNavigationButtonEnum.CloudTrainingPackage;
            SetDefault();
            btCloudTrainingPackage.IsChecked = true;
            // Same cache-or-create steps, keyed on PageCloudTrainingPackage.
            object _tempPage = Globals.showPageList.Find(p => "PageCloudTrainingPackage".Contains(p.GetType().Name));
            if (_tempPage == null)
            {
                _tempPage = Assembly.GetExecutingAssembly().CreateInstance("veldaza.DallaVel.WPF.View.CloudTrainingPackage.PageCloudTrainingPackage", false) as Page;
                if (_tempPage == null)
                {
                    return;
                }
                Globals.showPageList.Add(_tempPage);
            }
            frame.Navigate(_tempPage);
        }
        #endregion 

        /// <summary>
        /// PPT插件管理
        /// </summary>
        private void btPPTplug_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the program by executable name through the shell. If it cannot be found,
                // the error is logged.
                Process.Start("POWERPNT.exe");
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 试卷编辑器
        /// </summary>
        private void btEditor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses a running instance when Globals.RunningInstance finds one. Otherwise the
                // executable is started from the application's base directory.
                Process p = Globals.RunningInstance("veldaza.CloudCude.Evaluate");
                if (p == null)
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "veldaza.CloudCude.Evaluate.exe");
                }
                else
                {
                    Globals.HandleRunningInstance(p);
                }
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 电子课本
        /// </summary>
        private void btETeach_Click(object sender, RoutedEventArgs e)
        {
            // The first click clears the new-course marker for good.
            // CommonMethod.SetGuideMaskStatus records the flag, and the badge is hidden at once.
            try
            {
                //这里需要判断新老课程 课程判断是否已经设置过了
                if (!GlobalVariable.GuideMask.IsNewECourse)
                {
                    //设置这个页面提示已经查看过了
                    CommonMethod.SetGuideMaskStatus(GuideMaskEnum.NewECourse);
                    this.newECourse.Visibility = Visibility.Collapsed;
                }

                // The XP check comes after the marker is cleared, so on XP the marker is still
                // dismissed before the message appears.
                if (GlobalVariable.IsXpSystem)
                {
                    MessageBox.Show("对不起，您当前的操作系统无法支持软件的运行，请更新您的系统至win7以上的版本");
                    return;
                }
                else
                {
                    //获取注册表中的安装位置
                    string InstallLocation = veldaza.DallaVel.WPF.Command.RegistryEx.GetRegVal("LOCAL_MACHINE", @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\职教云立方", "InstallLocation", "").Replace("\"", "");

                    // When the uninstall entry gives an install folder, the program is run from
                    // there. Otherwise the copy in the ECourse folder under the application
                    // directory is used.
                    if (!string.IsNullOrWhiteSpace(InstallLocation))
                    {
                        string eCoursePath = InstallLocation + "\\职教云立方\\e-course\\veldaza.DallaVel.Use.Course.exe";

                        if (System.IO.File.Exists(eCoursePath))
                        {
                            //发现文件
                            Process.Start(eCoursePath, Command.Authorization.userName + " " + Command.Authorization.pwd);
                        }
                        else
                        {
                            // The setup program is started only when no process with that name is
                            // running, so repeated clicks do not open a second installer.
                            Process[] currentExist = Process.GetProcessesByName("veldaza.ECourseSetup");
                            if (currentExist.Length == 0)
                            {
                                Process.Start(AppDomain.CurrentDomain.BaseDirectory + "veldaza.ECourseSetup.exe");
                            }
                        }


                    }
                    else
                    {
                        Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"ECourse\veldaza.DallaVel.Use.Course.exe", Command.Authorization.userName + " " + Command.Authorization.pwd);
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 个人资料
        /// </summary>
        private void personalData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only teacher accounts open the profile page. For others the click does nothing.
                if (veldaza.DallaVel.WPF.Common.GlobalVariable.IsETeacher)
                {
                    // The session token goes in the query string, and type=userInfo selects the
                    // profile view. Process.Start opens the address with the default handler.
                    Process.Start(TerminalPool.WebApiAddress2 + "account/ClientLogin?token=" + Globals.LoginUserInfo.Token + "&type=userInfo");
                }
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 官网首页
        /// </summary>
        private void webSite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the site's home page in the default browser, and any failure is logged.
                Process.Start("http://www.vendor-portal.example/");
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }

        }

        /// <summary>
        /// 关于
        /// </summary>
        private void about_Click(object sender, RoutedEventArgs e)
        {
            View.More.About about = new View.More.About();
            // ShowDialog blocks until the About window is closed.
            about.ShowDialog();
        }

        /// <summary>
        /// 设置
        /// </summary>
        private void setting_Click(object sender, RoutedEventArgs e)
        {
            View.More.Setting setting = new View.More.Setting();
            // Modal in the same way as the About dialog.
            setting.ShowDialog();
        }

        /// <summary>
        /// 切换账号
        /// </summary>
        private void switchAccount_Click(object sender, RoutedEventArgs e)
        {
            // Each singleton is set to null so the next login builds fresh view models. Where one
            // exists, UnSubscribe is called on it first, and `?.` skips instances that were never
            // created.
            Globals.LoginUserInfo = null;
            HomeWindowViewModel.Instance = null;
            MainWindowNewViewModel.Instance = null;
            PageMyCourseViewModel._instance = null;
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
            PageCloudCoursePackageViewModel._instance = null;
            CloudCoursePackageItemViewModel._instance?.UnSubscribe();
            CloudCoursePackageItemViewModel._instance = null;
            ImportCloudCoursePackageViewModel._importResourceInstance = null;
            ImportCloudCoursePackageItemViewModel._instance?.UnSubscribe();
            ImportCloudCoursePackageItemViewModel._instance = null;
            SelectStudentViewModel._instance = null;
            CourseProjectViewModel.Instance = null;
            PageSchoolCourseLibraryViewModel._instance = null;
            veldaza.DallaVel.WPF.ViewModel.QuestionBank.PageQuestionBankViewModel._instance = null;
            PageCloudTrainingPackageViewModel._instance = null;
            ChoiceTrainingTaskViewModel._instance = null;
            // Emptying the page cache makes every navigation button create a new page for the next
            // user.
            Globals.showPageList.Clear();
            // Switching to explicit shutdown first means closing the current main window does not
            // end the application.
            Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            //Close
            Application.Current.MainWindow.Close();

            // The login window becomes the new MainWindow. Only after that does OnMainWindowClose
            // come back, so closing the login window exits the app.
            Application.Current.MainWindow = new View.Login.DallaVelLogin();
            Application.Current.MainWindow.Show();
            Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void logout_Click(object sender, RoutedEventArgs e)
        {
            // Kill ends the process at once, so Closing, Closed and other shutdown handlers do not
            // run.
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// 用户反馈
        /// </summary>
        private void userFeedback_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same token-based address as the profile link, but type=feedback opens the
                // feedback view.
                System.Diagnostics.Process.Start(TerminalPool.WebApiAddress2 + "account/clientlogin?token=" + Globals.LoginUserInfo.Token + "&type=feedback");
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 查看网校
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Runs only when the logged-in user has an EnterpriseUrl. `?.` also skips the case
            // where LoginUserInfo is null. The address opened is built from the token, not from
            // EnterpriseUrl.
            if (!string.IsNullOrEmpty(Globals.LoginUserInfo?.EnterpriseUrl))
            {
                try
                {
                    System.Diagnostics.Process.Start(TerminalPool.WebApiAddress2 + "account/ClientLogin?token=" + Globals.LoginUserInfo.Token);

                }
                catch (Exception ex)
                {
                    ILog log = log4net.LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);
                }
            }
        }

        private void UserContent_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same teacher-only profile link as personalData_Click, triggered by a left press
                // on the user area.
                if (veldaza.DallaVel.WPF.Common.GlobalVariable.IsETeacher)
                {
                    Process.Start(TerminalPool.WebApiAddress2 + "account/ClientLogin?token=" + Globals.LoginUserInfo.Token + "&type=userInfo");
                }
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void toggle_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering checks the toggle without needing a click.
            this.toggle.IsChecked = true;
        }
    }
}
