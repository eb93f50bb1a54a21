/*
 * Drives AppRun's private static GetVersion and CheckVersion, and its private URL properties,
 * through reflection. Requests that use the default proxy go to a proxy on the loopback address,
 * at the port of the WebApiAddress2 setting. The first fact reads the versions the server holds,
 * then reseeds them and reads them again. It restores the seed in finally, so other tests of the
 * Platform collection find it unchanged. The second fact reads a file the server does not have.
 */
using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using PlatformServer;
using veldaza.CloudCude.Evaluate;
using veldaza.Tests.Communication;
using Xunit;

namespace veldaza.Tests.Evaluate
{
    /// <summary>
    /// The editor's update check at start (AppRun): the newest and the lowest allowed versions are
    /// read from fixed addresses, here served by the platform stand-in as the HTTP proxy.
    /// </summary>
    [Collection("Platform")]
    public class UpdateCheckTests : IDisposable
    {
        /// <summary>
        /// The proxy in force before the test, which Dispose puts back.
        /// </summary>
        readonly IWebProxy saved = WebRequest.DefaultWebProxy;

        public UpdateCheckTests()
        {
            // Only the port of the configured address is used; the host is always the loopback
            // address.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", new Uri(ConfigurationManager.AppSettings["WebApiAddress2"]).Port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = saved;
        }

        static object Call(string name, params object[] args)
        {
            return typeof(AppRun).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        static string Url(string name)
        {
            return (string)typeof(AppRun).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        static void Seed(string latest, string lowest)
        {
            // Server.Data is shared with the server's request handling, so changes to it hold its
            // lock.
            lock (Server.Data)
            {
                Server.Data.Root["updateFiles"]["DallaVelVersion_Evaluate_TOOLS"] = latest;
                Server.Data.Root["updateFiles"]["DallaVelVersion_Evaluate_TOOLS_MinVersion"] = lowest;
            }
        }

        [Fact]
        public void VersionsAreReadAndAnOlderVersionThanTheLowestIsForcedToUpdate()
        {
            // As seeded, a program started as README says is the newest and is not forced to update.
            Version built = typeof(AppRun).Assembly.GetName().Version;
            string local = built.Major + "." + built.Minor + "." + built.Build;
            Assert.Equal(local, Call("GetVersion", Url("VERSION_URL")));
            Assert.Equal(0, Call("CheckVersion", local, Call("GetVersion", Url("MINVERSION_URL"))));
            Seed("1.4.2", "1.2.0");
            string latest, lowest;
            try
            {
                latest = (string)Call("GetVersion", Url("VERSION_URL"));
                lowest = (string)Call("GetVersion", Url("MINVERSION_URL"));
            }
            finally
            {
                // Restores the values that the first asserts rely on, even if a read throws.
                Seed("1.0.0", "1.0.0");
            }

            Assert.Equal("1.4.2", latest);
            Assert.Equal("1.2.0", lowest);
            // 1 = forced: the program stops after starting the updater.
            Assert.Equal(1, Call("CheckVersion", "1.1.9", lowest));
            Assert.Equal(1, Call("CheckVersion", "0.9.9", lowest));
            // A version equal to the lowest is not forced: "1.2.0" against "1.2.0" gives 0.
            Assert.Equal(0, Call("CheckVersion", "1.2.0", lowest));
            // "1.10.0" against "1.2.0" gives 0, so the parts compare as numbers (10 above 2),
            // although "1.10.0" sorts before "1.2.0" as text.
            Assert.Equal(0, Call("CheckVersion", "1.10.0", lowest));
        }

        [Fact]
        public void AnUnreachableVersionFileReadsAsNoVersion()
        {
            // A request for an unknown file gives the empty string rather than an exception.
            Assert.Equal("", Call("GetVersion", "http://updates.example/VECloud/UpdateFile/NoSuchFile"));
        }
    }
}
