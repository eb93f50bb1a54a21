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
}
