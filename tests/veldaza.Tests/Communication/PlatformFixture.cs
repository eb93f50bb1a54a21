using System;
using System.Collections.Generic;
using System.Configuration;
using veldaza.Communication;
using veldaza.Communication.Model;
using Xunit;

namespace veldaza.Tests.Communication
{
    /// <summary>
    /// The platform web API stand-in (stubs/PlatformServer), started once for all tests on the port
    /// of WebApiAddress2 in App.config (013's TerminalPool and 004's HttpRequestMethod read that
    /// address once). Test classes that call the platform join [Collection("Platform")].
    /// </summary>
    public sealed class PlatformFixture
    {
        static PlatformFixture()
        {
            PlatformServer.Server.Start(new Uri(ConfigurationManager.AppSettings["WebApiAddress2"]).Port);
        }

        public const string Teacher = "teacher01", TeacherPassword = "Teach#2024";

        public static object LoginModel(string user, string password)
        {
            return new { UsernameOrEmailAddress = user, Password = password, TenancyName = "Default" };
        }

        /// <summary>Logs the teacher in through 013, as the teacher client does, and hands the login to the terminals.</summary>
        public static Authenticate2Result LogIn()
        {
            var user = TerminalPool.Read<Authenticate2Result>(TerminalPool.CommandList["Authenticate2"].SetValue(null, LoginModel(Teacher, TeacherPassword)));
            TerminalPool.LoginUserInfo = user;
            return user;
        }

        /// <summary>Runs action and returns the failures TerminalPool.ErrorChanged reported meanwhile.</summary>
        public static List<Exception> Errors(Action action)
        {
            var errors = new List<Exception>();
            TerminalPool.Error handler = list => errors.AddRange(list);
            TerminalPool.ErrorChanged += handler;
            try
            {
                action();
            }
            finally
            {
                TerminalPool.ErrorChanged -= handler;
            }
            return errors;
        }
    }

    [CollectionDefinition("Platform")]
    public class PlatformCollection : ICollectionFixture<PlatformFixture>
    {
    }
}
