/*
 * Holds resource-player state shared with CommonMethod.OpenPlayer and reads the player's settings
 * from the current user's registry. GetResPlayerOpenFile turns the registered open command into a
 * bare executable path. OpenPlayer caches that path in ResPlayExeOpenFile and passes userName on
 * the player's command line.
 */
using System;
using veldaza.DallaVel.Model;
using veldaza.Communication;
using veldaza.Transmission;
using Microsoft.Win32;
using System.Management;
using System.Security.Cryptography;
using System.Web;

namespace veldaza.DallaVel.WPF.Command
{
    public static class Authorization
    {
        /// <summary>
        /// 资源播放器授权状态
        /// </summary>
        public static bool IsResPlayAuthrization { get; set; } = false;

        /// <summary>
        /// 资源播放器文件打开路径
        /// </summary>
        public static string ResPlayExeOpenFile = "";

        /// <summary>
        /// CommonMethod.OpenPlayer passes userName to the resource player as its second argument.
        /// OpenPlayer does not read pwd.
        /// </summary>
        public static string userName = "";
        public static string pwd = "";

        /// <summary>
        /// 获取资源播放器授权状态
        /// </summary>
        /// <returns></returns>
        public static bool GetResPlayerAuthorize()
        {
            // The literal "false" is both the default for a missing value and the only value
            // treated as unauthorized; any other stored text returns true.
            string ResPlayerAuthorize = RegistryEx.GetRegVal("Current_User", @"Software\Classes\veldaza.ResPlayer\ResPlayerAuthorize", "AuthorizationCode", "false");
            if (ResPlayerAuthorize == "false")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取资源播放器的路径
        /// </summary>
        /// <returns></returns>
        public static string GetResPlayerOpenFile()
        {
            string ResPlayExeOpenFile = RegistryEx.GetRegVal("Current_User", @"Software\Classes\veldaza.ResPlayer\shell\open\Command", "", "false");
            if (ResPlayExeOpenFile == "false")
            {
                return "";
            }
            else
            {
                // Removes every quote and every %1. For example, "\"C:\P\player.exe\" \"%1\""
                // becomes C:\P\player.exe followed by one space, and that space is not trimmed.
                ResPlayExeOpenFile =ResPlayExeOpenFile.Replace("\"", "").Replace("%1", "");
                return ResPlayExeOpenFile;
            }

        }

    }
}
