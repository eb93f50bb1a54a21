/*
 * Tells the user they went offline and offers to log in again, open a password-change page or
 * exit. Logging in again clears the cached view model singletons and the page list, then logs in
 * with the stored credentials. On success it closes every window above the main window and opens
 * My Course. Closing the window by any means ends the process.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.Login
{
    /// <summary>
    /// OfflineNotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OfflineNotifyWindow : UILibrary.Controls.CustomerWindow
    {
        public OfflineNotifyWindow(string message)
        {
            InitializeComponent();
            // The caller supplies the text, so one window serves any offline reason.
            this.txtMessage.Text = message;
        }

        private void logAgain_Click(object sender, RoutedEventArgs e)
        {
            // Where an instance is unsubscribed, that happens before its field is nulled, while
            // the reference is still reachable.
            ViewModel.ClassCourse.PageMyCourseViewModel._instance = null;
            ViewModel.CourseSpace.PageCourseSpaceViewModel._instance?.UnSubscribe();
            ViewModel.CourseSpace.PageCourseSpaceViewModel._instance = null;
            ViewModel.ResourceLibrary.SchoolResourceViewModel._instance?.UnSubscribe();
            ViewModel.ResourceLibrary.SchoolResourceViewModel._addResourcesInstance?.UnSubscribe();
            ViewModel.ResourceLibrary.SchoolResourceViewModel._instance = null;
            ViewModel.ResourceLibrary.SchoolResourceViewModel._addResourcesInstance = null;
            ViewModel.ResourceLibrary.PublicResourceViewModel._instance?.UnSubscribe();
            ViewModel.ResourceLibrary.PublicResourceViewModel._addResourcesInstance?.UnSubscribe();
            ViewModel.ResourceLibrary.PublicResourceViewModel._instance = null;
            ViewModel.ResourceLibrary.PublicResourceViewModel._addResourcesInstance = null;
            ViewModel.CloudCoursePackage.PageCloudCoursePackageViewModel._instance = null;
            ViewModel.CloudCoursePackage.CloudCoursePackageItemViewModel._instance?.UnSubscribe();
            ViewModel.CloudCoursePackage.CloudCoursePackageItemViewModel._instance = null;
            ViewModel.CloudCoursePackage.ImportCloudCoursePackageViewModel._importResourceInstance = null;
            ViewModel.CloudCoursePackage.ImportCloudCoursePackageItemViewModel._instance?.UnSubscribe();
            ViewModel.CloudCoursePackage.ImportCloudCoursePackageItemViewModel._instance = null;

            // Clears the recorded page list along with the view models.
            Globals.showPageList.Clear();

            // Success is judged only by whether Globals.LoginUserInfo is set afterwards.
            CommanddOtherFuntion.Login(Authorization.userName, Authorization.pwd);
            if (Globals.LoginUserInfo != null)
            {
                Close();
                // Closes whichever window is on top, repeatedly, until the main window is topmost
                // again.
                while (veldaza.UILibrary.Common.WindowHelper.GetTopWindow() != Globals.mainWindowNew)
                {
                    Window w = veldaza.UILibrary.Common.WindowHelper.GetTopWindow();
                    if (w != null)
                    {
                        w.Close();
                    }
                }

                PageMyCourseViewModel vm = PageMyCourseViewModel.Instance;

                // Calls the main window's click handler with null arguments to switch it to My
                // Course.
                Globals.mainWindowNew.btMyCourse_Click(null, null);

            }
            else
            {
                // On failure a warning is shown and this window stays open, so the user can retry
                // or exit.
                UILibrary.Controls.CustomerMssageBox.Warning("登录失败", null);
            }
        }

        protected override void CloseWindow()
        {
            base.CloseWindow();
            // The override turns any close of this window, including the title-bar close, into
            // ending the whole process.
            Process.GetCurrentProcess().Kill();
        }

        private void exit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            Process.GetCurrentProcess().Kill();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The URL appends the current user's token and type=updatepassword to WebApiAddress2.
            // Process.Start then hands it to the system's default handler.
            string stradd = veldaza.Communication.TerminalPool.WebApiAddress2 + "account/clientlogin?token=" + Globals.LoginUserInfo.Token + "&type=updatepassword";
            Process.Start(stradd);
        }
    }
}
