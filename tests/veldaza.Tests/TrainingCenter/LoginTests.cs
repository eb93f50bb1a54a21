using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using veldaza.Tests.Evaluate;
using Xunit;
using ZXing;

namespace veldaza.Tests.TrainingCenter
{
    /// <summary>
    /// The training centre's login. MainViewModel holds WPF types, so EvaluateFixture's test-only
    /// declarations let it load, and it is only named in methods that run after the fixture is in
    /// place. Its QR login turns the code into a picture through System.Drawing with a backslash
    /// path, which Mono can't map; that test takes MainViewModel's steps (GetQrcodeUrl,
    /// BuildTwoCode, QrCodeLogin) with the same classes and settings.
    /// </summary>
    [Collection("Platform")]
    public class LoginTests
    {
        /// <summary>
        /// Runs tasks on the calling thread. MainViewModel starts its work with Task.Factory and
        /// hands results to the UI thread through DispatcherHelper, whose cross-thread path Mono
        /// does not implement; run inline, the work stays on the thread that made the view model,
        /// the UI thread as the dispatcher sees it.
        /// </summary>
        internal sealed class InlineScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) => TryExecuteTask(task);
            protected override bool TryExecuteTaskInline(Task task, bool queued) => TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() => new Task[0];
        }

        internal static void OnUiThread(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Wait();
        }

        public LoginTests()
        {
            new EvaluateFixture();
        }

        [Fact]
        public void PasswordLoginShowsTheServersRefusalThenGivesATeacherRoleOne()
        {
            LogInWithPassword();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void LogInWithPassword()
        {
            var vm = new MainViewModel();
            vm.UserName = "teacher01";
            vm.UserPasswd = "wrong";
            OnUiThread(() => vm.LoginCommand.Execute(null));
            Assert.StartsWith("登录异常：", vm.LoginMessage);
            Assert.Contains("密码错误", vm.LoginMessage);
            Assert.True(vm.IsLoginButtonEnabled);

            vm.UserPasswd = "Teach#2024";
            OnUiThread(() => vm.LoginCommand.Execute(null));
            Assert.Equal(1, Globals.RoleType);
            Assert.Equal("李老师", vm.MainUserName);
            Assert.Equal("", vm.UserPasswd);
        }

        [Fact]
        public void QRCodeShowsTheLoginTextAndItsConnectionSignsInOnceScanned()
        {
            var core = new LoginCore();
            string text = core.QRCodeToken();

            var encoder = new QRCodeEncoder
            {
                QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE,
                QRCodeScale = 4,
                QRCodeVersion = 0,
                QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M
            };
            using (Bitmap image = encoder.Encode(text))
                Assert.Equal(text, new BarcodeReader().Decode(image).Text);

            QrcodeToken token = JsonConvert.DeserializeObject<QrcodeToken>(text.Substring(text.IndexOf('{')));
            Assert.Null(core.QRCodeLogin(token.connectionid).Name);

            // The phone app, signed in as the student, confirms the scanned code.
            using (var phone = new WebClient())
            {
                phone.Headers[HttpRequestHeader.Authorization] = "bearer " + core.NormalLogin("student01", "Learn#2024").Token;
                phone.UploadString(Globals.NewUrl + "VirAccount/ScanQRCode?ConnectionId=" + token.connectionid, "");
            }
            Assert.Equal("张同学", core.QRCodeLogin(token.connectionid).Name);
        }
    }
}
