using veldaza.DallaVel.Core.Helper;
using veldaza.DallaVel.TrainingCenter.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// Receives command-line arguments passed on to the running instance.
    /// </summary>
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    /// <summary>
    /// One running instance per unique name (per user). The first instance owns a mutex and an
    /// IPC channel; a later one hands its command line to the first over that channel and quits.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string ServiceName = "SingleInstanceApplicationService";
        private static System.Threading.Mutex singleInstanceMutex;
        private static IpcServerChannel channel;

        /// <summary>True for the first instance; false after handing the arguments to the running one.</summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + System.Environment.UserName;
            string channelName = applicationIdentifier + ":SingleInstanceIPCChannel";
            singleInstanceMutex = new System.Threading.Mutex(true, applicationIdentifier, out bool firstInstance);
            IList<string> args = System.Environment.GetCommandLineArgs();
            if (firstInstance)
            {
                channel = new IpcServerChannel(channelName);
                ChannelServices.RegisterChannel(channel, true);
                RemotingServices.Marshal(new IPCRemoteService(), ServiceName);
            }
            else
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), true);
                var service = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), "ipc://" + channelName + "/" + ServiceName);
                service?.InvokeFirstInstance(args);
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            singleInstanceMutex?.Close();
            singleInstanceMutex = null;
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }

        /// <summary>Restores the main window of process and brings it to the front.</summary>
        public static void ActivateWindow(System.Diagnostics.Process process)
        {
            Win32Helper.ShowWindow(process.MainWindowHandle, APICode.SW_RESTORE);
            Win32Helper.SetForegroundWindow(process.MainWindowHandle);
        }

        /// <summary>The first instance's end of the channel.</summary>
        public class IPCRemoteService : System.MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                Application.Current?.Dispatcher.BeginInvoke(new System.Action(() => ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
            }

            /// <summary>Lives as long as the channel.</summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
