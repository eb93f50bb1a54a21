using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using log4net.Config;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.View.Login;

namespace veldaza.DallaVel.WPF
{
    /// <summary>
    /// The teacher client's start: the log (App.config's log4net section, logger "Error"), the
    /// machine's values that the client reports and licenses with, and the login window. Started
    /// as "veldaza.DallaVel.WPF.exe user password" (as the e-course program starts it) it logs in
    /// with them; without arguments it restores the saved login.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            XmlConfigurator.Configure();

            Globals.SoftVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Globals.OperationSystem = CommonMethod.GetOsSystem();
            Globals.Is32BitSystem = !Environment.Is64BitOperatingSystem;
            Globals.MacAddress = ssk.Common.Net.GetPhysicsNetworkMac();
            Globals.ComputerUser = AuthorizationHelper.GetUserName();
            Globals.MotherBoardId = AuthorizationHelper.GetMotherBoardId();
            // The device's licence code: the same for a machine as long as its network card and
            // motherboard stay.
            Globals.AuthCode = AuthorizationHelper.GetMD5Str(Globals.MacAddress + Globals.MotherBoardId);

            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow = new DallaVelLogin(e.Args.ElementAtOrDefault(0) ?? "", e.Args.ElementAtOrDefault(1) ?? "");
            MainWindow.Show();
        }
    }
}
