/*
 * Holds static storage paths and the app item collection shared by the controls.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// 全局变量类
    /// </summary>
    public static class Globals
    {

        /// <summary>
        /// 程序启动路径
        /// </summary>
        public static readonly string appStartupPath = Process.GetCurrentProcess().MainModule.FileName.Substring(0, Process.GetCurrentProcess().MainModule.FileName.LastIndexOf(Path.DirectorySeparatorChar));

        /// <summary>
        /// 本地应用数据存储路径
        /// </summary>
        public static readonly string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Calnorex\\DallaVel";

        /// <summary>
        /// Config file inside the same Cache folder that appCachePath names.
        /// </summary>
        public static readonly string AppItemConfigPath = appDataPath+ "\\Cache\\AppItemConfig.dat";
        
        /// <summary>
        /// Only a file name with a leading separator, so it must be appended to a folder path.
        /// </summary>
        public static readonly string CachePath = "\\MainwindowConfig.dat";
        public static readonly string appDataPathTemp = Path.GetTempPath();

        public static readonly string appCachePath = appDataPath + "\\Cache";


        /// <summary>
        /// Stays null until assigned elsewhere. ApplicationDisk binds to it on Loaded and removes
        /// items from it.
        /// </summary>
        public static ObservableCollection<AppItemClass> items = null;



    }
}
