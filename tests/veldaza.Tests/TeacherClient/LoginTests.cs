/*
 * Drives the teacher client's password login, remembered login, QR-code login, device licence
 * check and first-start guide mask against the platform server used in these tests. Each test
 * method only calls a static helper marked NoInlining. The helper is therefore compiled on its own
 * when first called, after the constructor's TeacherClientFixture.Load. The helpers share
 * DallaVelLoginViewModel.Instance and the static Globals, so each one first resets the state it
 * checks. Login commands run through OnUiThread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using veldaza.Communication;
using veldaza.DallaVel.WPF;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.View.GuideMask;
using veldaza.DallaVel.WPF.ViewModel.Login;
using Xunit;
using static veldaza.Tests.TrainingCenter.LoginTests;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The teacher client's (011) login, through DallaVelLoginViewModel and CommanddOtherFuntion as
    /// its login window drives them. Past a successful login the view model opens MainWindowNew,
    /// which needs WPF: that last step fails here (the password login logs it), after all that
    /// the tests look at. The methods that name 011's types run after TeacherClientFixture.Load.
    /// </summary>
    [Collection("Platform")]
    public class LoginTests
    {
        public LoginTests()
        {
            // Runs before every test, ahead of any helper that names the client's types.
            TeacherClientFixture.Load();
        }

        [Fact]
        public void PasswordLoginIsRefusedWithTheCodesMessages()
        {
            Refusals();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Refusals()
        {
            // Cleared so that, after the refusals, the user info can be seen to stay null.
            Globals.LoginUserInfo = null;
            var vm = DallaVelLoginViewModel.Instance;
            vm.UserName = "teacher01";
            vm.PassWord = "Teach#2024";
            // With the client right withheld, even a teacher's correct password is refused with
            // the first message.
            TeacherClientFixture.GrantClient(false);
            OnUiThread(() => vm.LoginCommand.Execute(null));
            Assert.Equal("未开通云立方客户端权限", vm.LoginMessageError);

            // With the right granted, a student account is refused for its role.
            TeacherClientFixture.GrantClient(true);
            vm.UserName = "student01";
            vm.PassWord = "Learn#2024";
            OnUiThread(() => vm.LoginCommand.Execute(null));
            Assert.Equal("非老师角色不能登录", vm.LoginMessageError);

            vm.UserName = "teacher01";
            vm.PassWord = "wrong";
            OnUiThread(() => vm.LoginCommand.Execute(null));
            // A wrong password for the teacher gets its own message.
            Assert.Equal("账号密码错误", vm.LoginMessageError);
            Assert.Null(Globals.LoginUserInfo);
        }

        [Fact]
        public void TeacherLogsInAndTheSavedLoginSignsInAtTheNextStart()
        {
            RememberedLogin();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RememberedLogin()
        {
            TeacherClientFixture.GrantClient(true);
            Globals.LoginUserInfo = null;
            // Removing the saved login file means only this login can have written what is read
            // back.
            File.Delete(Globals.LoginConfigPath);
            var vm = DallaVelLoginViewModel.Instance;
            vm.UserName = "teacher01";
            vm.PassWord = "Teach#2024";
            vm.IsRememberPwd = true;
            vm.IsAutoLogin = true;
            OnUiThread(() => vm.LoginCommand.Execute(null));
            Assert.Equal("李老师", Globals.LoginUserInfo.Name);
            Assert.Same(Globals.LoginUserInfo, TerminalPool.LoginUserInfo);
            // The typed password does not appear in the file as written, yet InitializeLogin gives
            // it back further down.
            Assert.DoesNotContain("Teach#2024", File.ReadAllText(Globals.LoginConfigPath));

            // The next start: the login window's view model, empty, reads the saved login.
            Globals.LoginUserInfo = null;
            // The view model is emptied so that everything it holds afterwards must come from the
            // saved file.
            vm.UserName = vm.PassWord = null;
            vm.IsRememberPwd = vm.IsAutoLogin = false;
            // InitializeLogin fills in the name, password and remember flag, and with auto-login
            // saved it signs in again.
            OnUiThread(vm.InitializeLogin);
            Assert.Equal("teacher01", vm.UserName);
            Assert.Equal("Teach#2024", vm.PassWord);
            Assert.True(vm.IsRememberPwd);
            Assert.Equal("李老师", Globals.LoginUserInfo.Name);
        }

        [Fact]
        public void QRCodeLoginPollsUntilTheCodeIsScanned()
        {
            QRCodeLogin();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void QRCodeLogin()
        {
            TeacherClientFixture.GrantClient(true);
            Globals.LoginUserInfo = null;
            var vm = DallaVelLoginViewModel.Instance;
            // Switches to QR login, which registers a code with the server and starts polling.
            vm.QrCodeLoginCommand.Execute(null);
            Assert.Equal("Visible", vm.IsQrCodeLoginVisibility.ToString());
            string connectionId;
            // The server's data is locked because the server handles requests on other threads.
            lock (PlatformServer.Server.Data)
                connectionId = (string)PlatformServer.Server.Data.List("qrCodes").Last()["connectionid"];
            // After 1.5 seconds of polling, nobody is signed in yet, since the code has not been
            // scanned.
            Thread.Sleep(1500);
            Assert.Null(Globals.LoginUserInfo);

            // The phone app, signed in as the teacher, confirms the scanned code.
            string token;
            lock (PlatformServer.Server.Data)
                token = PlatformServer.Server.Data.IssueToken(TeacherClientFixture.User("teacher01"));
            using (var phone = new WebClient())
            {
                phone.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                // The scan is sent with the connection id of the code and the teacher's bearer
                // token.
                phone.DownloadString(TerminalPool.WebApiAddress2 + "QRCode/ScanQRCode?ConnectionId=" + connectionId);
            }
            var clock = Stopwatch.StartNew();
            // Waits up to 10 seconds for the client's polling to notice the scan and sign in.
            while (Globals.LoginUserInfo == null && clock.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(100);
            Assert.Equal("teacher01", Globals.LoginUserInfo?.UserName);
            // Once signed in, the QR panel is collapsed again.
            Assert.Equal("Collapsed", vm.IsQrCodeLoginVisibility.ToString());
        }

        [Fact]
        public void DeviceLicenceIsRefusedAtTheMainWindowsStart()
        {
            DeviceLicence();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DeviceLicence()
        {
            TeacherClientFixture.GrantClient(true);
            CommanddOtherFuntion.Login("teacher01", "Teach#2024");
            // Set to true first, so the check can be seen to turn it off.
            Globals.AuthValid = true;
            // The window's constructor is skipped. The private GetAuthMessage is called through
            // reflection, and exactly one error is logged.
            var window = (MainWindowNew)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainWindowNew));
            var errors = veldaza.Tests.Communication.PlatformFixture.Errors(() =>
                typeof(MainWindowNew).GetMethod("GetAuthMessage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(window, null));
            Assert.False(Globals.AuthValid);
            Assert.Contains("授权服务不可用", errors.Single().Message);
        }

        [Fact]
        public void TheMainWindowOpensOnTheFirstGuideMaskUntilItIsSeen()
        {
            GuideMask();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void GuideMask()
        {
            TeacherClientFixture.GrantClient(true);
            CommanddOtherFuntion.Login("teacher01", "Teach#2024");
            // A first start: no flags saved.
            File.Delete(Globals.appCachePath + "\\GuideMask");
            GlobalVariable.GuideMask = null;
            var window = TeacherClientFixture.OnUi(() => new MainWindowNew());
            var mask = Assert.IsType<ECourseMask>(TeacherClientFixture.Element<ContentControl>(window, "maskContent").Content);

            // Its button (the window loaded, as Window_Loaded keeps it) hides it and marks it seen; the next start shows no mask.
            Globals.mainWindowNew = window;
            // The finally clears Globals.mainWindowNew even if the click fails, so no later test
            // sees this window.
            try
            {
                TeacherClientFixture.OnUi(() => typeof(ECourseMask).GetMethod("CustomerButton_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mask, new object[] { null, null }));
            }
            finally
            {
                Globals.mainWindowNew = null;
            }
            Assert.Equal("Collapsed", TeacherClientFixture.Element<Grid>(window, "gridGuideMask").Visibility.ToString());
            // Cleared again so the next window rereads the flags the click saved.
            GlobalVariable.GuideMask = null;
            var next = TeacherClientFixture.OnUi(() => new MainWindowNew());
            Assert.Null(TeacherClientFixture.Element<ContentControl>(next, "maskContent").Content);
        }

        [Fact]
        public void TheInstallerPageThatTheClientStartsIsInItsFolder()
        {
            // MainWindowNew and HomeWindow start it as BaseDirectory + "veldaza.ECourseSetup.exe".
            Assert.True(File.Exists(Path.Combine(TeacherClientFixture.Output, "veldaza.ECourseSetup.exe")));
        }
    }
}
