/*
 * Registers four file extensions for the current user so that the shell opens them with a
 * companion executable and shows an icon for each type. RegistModel derives paths from the running
 * program's location. For each of .jgw, .jge, .jgt and .jgs, Regist sets the model's icon and
 * appId, then calls RegistIcon, RegistOpen and RegistFileExtensions in turn. Each of these writes
 * under Software\Classes only when RegistryEx.GetRegVal returns "false", and returns false only if
 * an exception was thrown. Afterwards SHChangeNotify tells the shell that associations changed.
 */
using System;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// Carries the paths, program id and icon file name that the RegistAction methods turn into
    /// registry values.
    /// </summary>
    public class RegistModel
    {
        public string path
        {
            get;
            set;
        }
        public string openPath
        {
            get;
            set;
        }
        public string appId
        {
            get;
            set;
        }
        public string icon
        {
            get;
            set;
        }
        public RegistModel()
        {
            // Full path of the entry assembly, the program that started the process.
            this.path = System.Reflection.Assembly.GetEntryAssembly().Location;
            // The folder of the executable plus the fixed name, e.g. "C:\App\Client.exe" gives
            // "C:\App\veldaza.CloudCude.Evaluate".
            this.openPath = path.Substring(0, path.LastIndexOf("\\") + 1) + "veldaza.CloudCude.Evaluate";
            // File name without extension, with spaces turned into underscores: "My App.exe" gives
            // "My_App". Regist overwrites this value before using it.
            this.appId = Path.GetFileNameWithoutExtension(this.path).Replace(" ", "_");
        }
    }
    public class RegistAction
    {

        #region 为文件类型注册应用程序
        /// <summary>
        /// Writes iconStr as the DefaultIcon entry under appId, passing null as the name, but only
        /// when GetRegVal for DefaultIcon returns "false".
        /// </summary>
        public static bool RegistIcon(RegistModel value)
        {
            try
            {
                string iconStr = string.Empty;
                string commandStr = string.Empty;
                string pathStr = string.Empty;

                commandStr = string.Format("\"{0}\" \"%1\"", value.openPath);
                pathStr = string.Format("\"{0}\" \"%1\"", value.path);
                // Cuts commandStr at the last backslash position found in pathStr, which works
                // because both start with the same quoted folder. For example, "C:\App\Client.exe"
                // with icon jgw.ico gives "C:\App\jgw.ico" in quotes.
                iconStr = commandStr.Substring(0, pathStr.LastIndexOf("\\")) + "\\" + value.icon + "\"";


                if (RegistryEx.GetRegVal("Current_User", @"Software\Classes\" + value.appId, "DefaultIcon", "false") == "false")
                {
                    RegistryEx.eachForSubKey("Current_User", @"Software\Classes\" + value.appId + @"\DefaultIcon", null, iconStr);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Sets the open command for appId to run openPath plus .exe with the file as %1, but only
        /// when GetRegVal for shell\open and Command returns "false".
        /// </summary>
        public static bool RegistOpen(RegistModel value)
        {
            try
            {
                string commandStr = string.Empty;

                // For example "C:\App\veldaza.CloudCude.Evaluate.exe" "%1".
                commandStr = string.Format("\"{0}\" \"%1\"", value.openPath + ".exe");
                if (RegistryEx.GetRegVal("Current_User", @"Software\Classes\" + value.appId + @"\shell\open", "Command", "false") == "false")
                {
                    RegistryEx.eachForSubKey("Current_User", @"Software\Classes\" + value.appId + @"\shell\open\Command", null, commandStr);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Points the extension key, such as .jgw, at the program id name so the shell can find
        /// that id's icon and open command. The key is written only when GetRegVal for the
        /// extension returns "false". The method returns true whenever no exception occurs, whether
        /// or not anything was written.
        /// </summary>
        public static bool RegistFileExtensions(string extension, string name)
        {
            try
            {
                //关联文件的扩展名 比如 .jg
                string commandValue = extension;
                string fileDoc = string.Empty;


                fileDoc = name;
                if (RegistryEx.GetRegVal("Current_User", @"Software\Classes", commandValue, "false") == "false")
                {
                    RegistryEx.eachForSubKey("Current_User", @"Software\Classes\" + commandValue, null, fileDoc);
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        #endregion
        /// <summary>
        /// Registers the four extensions in order with one reused RegistModel. Icon and appId are
        /// reset for each extension, while path and openPath keep the values the constructor set.
        /// </summary>
        public static void Regist()
        {

            string curAppPath = Globals.currentEx;
            RegistModel rm = new RegistModel();

            rm.icon = "jgw.ico";
            rm.appId = "jg.CloudCude.Evaluate.jgw";
            bool bIcon = RegistIcon(rm);
            bool bOpen = RegistOpen(rm);
            bool b1 = RegistFileExtensions(".jgw", "jg.CloudCude.Evaluate.jgw");

            rm.icon = "jge.ico";
            rm.appId = "jg.CloudCude.Evaluate.jge";
            bIcon = RegistIcon(rm);
            bOpen = RegistOpen(rm);
            b1 = RegistFileExtensions(".jge", "jg.CloudCude.Evaluate.jge");

            rm.icon = "jgt.ico";
            rm.appId = "jg.CloudCude.Evaluate.jgt";
            bIcon = RegistIcon(rm);
            bOpen = RegistOpen(rm);
            b1 = RegistFileExtensions(".jgt", "jg.CloudCude.Evaluate.jgt");

            rm.icon = "jgs.ico";
            rm.appId = "jg.CloudCude.Evaluate.jgs";
            bIcon = RegistIcon(rm);
            bOpen = RegistOpen(rm);
            b1 = RegistFileExtensions(".jgs", "jg.CloudCude.Evaluate.jgs");


            // Each group overwrites these flags, so this test sees only the .jgs calls. The notice
            // is skipped only when all three of those calls threw.
            if (bIcon || bOpen || b1)
            {
                // SHCNE_ASSOCCHANGED with SHCNF_IDLIST and both items zero asks the shell to
                // reload associations, which refreshes the icons of files already on screen.
                SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            }




        }



        [DllImport("shell32.dll")]
        static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Event codes for SHChangeNotify's wEventId; Regist uses only SHCNE_ASSOCCHANGED.
        /// </summary>
        [Flags]
        enum HChangeNotifyEventID
        {
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_FREESPACE = 0x00040000,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_MKDIR = 0x00000008,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEIMAGE = 0x00008000,
        }
        /// <summary>
        /// Tells SHChangeNotify how to read dwItem1 and dwItem2; SHCNF_IDLIST is used here with
        /// both set to zero.
        /// </summary>
        [Flags]
        public enum HChangeNotifyFlags
        {
            SHCNF_DWORD = 0x0003,
            SHCNF_IDLIST = 0x0000,
            SHCNF_PATHA = 0x0001,
            SHCNF_PATHW = 0x0005,
            SHCNF_PRINTERA = 0x0002,
            SHCNF_PRINTERW = 0x0006,
            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000,
        }
    }
}
