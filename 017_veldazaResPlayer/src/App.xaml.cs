using System;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using veldaza.DallaVel.WPF.Command;
using veldaza.ResPlayer.Control;

namespace veldaza.ResPlayer
{
    /// <summary>
    /// The start: <c>veldaza.ResPlayer.exe "FILE" [user pwd]</c>, as the teacher client (011) and the
    /// shell open a resource. Registers the player, takes this machine's key, opens the main window
    /// and plays the file.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Regist();
            SetAuthCode();
            Globals.MainWindow = new MainWindow();
            Globals.WindowMark = new WindowMark(e.Args.Length > 1 ? e.Args[1] : "");
            Globals.MainWindow.Show();
            Globals.WindowMark.Owner = Globals.MainWindow;
            if (e.Args.Length > 0)
            {
                if (Path.GetExtension(e.Args[0]).ToLower() == ".swf")
                    Globals.ControlPlayer.PlaySwf(e.Args[0]);
                else
                    Globals.ControlPlayer.Play(e.Args[0]);
            }
        }

        /// <summary>
        /// The shell's open command of veldaza.ResPlayer, where the teacher client finds the player,
        /// and the .jgr files it opens.
        /// </summary>
        public static void Regist()
        {
            RegistryEx.eachForSubKey("Current_User", @"Software\Classes\veldaza.ResPlayer\shell\open\Command", "", "\"" + typeof(App).Assembly.Location + "\" \"%1\"");
            RegistryEx.eachForSubKey("Current_User", @"Software\Classes\.jgr", "", "veldaza.ResPlayer");
        }

        /// <summary>
        /// This machine's code as the teacher client and the add-in make it (016 Globals.AuthCode): the
        /// MD5 of its MAC address and motherboard serial number. It keys the resources authorised here.
        /// </summary>
        public static void SetAuthCode()
        {
            ResLibrary.Globals.MacAddress = ssk.Common.Net.GetPhysicsNetworkMac();
            ResLibrary.Globals.MotherBoardId = GetMotherBoardId();
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(ResLibrary.Globals.MacAddress + ResLibrary.Globals.MotherBoardId));
                ResLibrary.Globals.AuthCode = BitConverter.ToString(hash).Replace("-", "");
            }
            SouceLoad.NEW_SECURITY = Encoding.Default.GetBytes(ResLibrary.Globals.AuthCode);
        }

        private static string GetMotherBoardId()
        {
            try
            {
                foreach (var board in new ManagementClass("WIN32_BaseBoard").GetInstances())
                    return ((string)board["SerialNumber"]).Trim();
                return "";
            }
            catch
            {
                return "unknow";
            }
        }
    }
}
