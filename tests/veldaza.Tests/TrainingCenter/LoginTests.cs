using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using veldaza.Tests.Evaluate;
using Xunit;

namespace veldaza.Tests.TrainingCenter
{
    /// <summary>
    /// The training centre's login. MainViewModel holds WPF types, so EvaluateFixture's test-only
    /// declarations let it load, and it is only named in methods that run after the fixture is in
    /// place.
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

            // The signed-in user is remembered: written at exit (App.SaveData), read at the next start.
            UserCache.Instance.Write();
            try
            {
                UserCacheModel user = Assert.Single(new UserCache().Users, u => u.Id == 1001);
                Assert.Equal("李老师", user.Name);
                Assert.Equal("teacher01", user.UserName);
            }
            finally
            {
                UserCache.Instance.Users.Clear();
                UserCache.Instance.Write();
            }
        }
    }
}
