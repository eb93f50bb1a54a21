/*
 * Holds process-wide state shared by the question view models: the dirty flag that edits set,
 * application folder paths, a recent-local-files list kept on disk, and a timestamp used to ignore
 * repeated clicks. The static constructor makes sure the cache folder exists and reloads the
 * history list. From then on, any change to that list rewrites the whole binary file. All members
 * are static, so every window and view model reads and writes the same values.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using veldaza.DallaVel.Model;
using System.IO;
using System.Collections.Specialized;
using veldaza.CloudCude.Evaluate.Model;

namespace veldaza.CloudCude.Evaluate
{
    public class Globals
    {
        /// <summary>
        /// 【主窗口】自测视图属性
        /// </summary>
        public static EvaluateViewModel evaluateViewModel = null;
        /// <summary>
        /// 【主窗口】自训视图属性
        /// </summary>
        public static PageTrainingViewModel trainingViewModel = null;

        /// <summary>
        /// 打开的本地文件完全限定名
        /// </summary>
        public static string LocalPath = "";
        /// <summary>
        /// 本地文件锁
        /// </summary>
        public static FileStream lockLocalFileStream;

        #region =====================辅助变量==========================
        /// <summary>
        /// 程序退出标志（true是可退出，供DallaVel.aspx和Jingge.UpdateWindows调用）
        /// </summary>
        public static bool IsExit = true;
        /// <summary>
        /// 项目开始路径（不带斜杠）
        /// </summary>
        public static readonly string appStartupPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.Substring(0, System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
        /// <summary>
        /// Windows文件夹路径（不带斜杠）
        /// </summary>
        public static readonly string windowPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);
        /// <summary>
        /// 程序AppData\\\Rorming路经（不带斜杠）
        /// </summary>
        public static readonly string appDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Calnorex\\DallaVel";
        /// <summary>
        /// 程序AppData\Roaming\Cache\AppItemConfig.dat文件路径
        /// </summary>
        public static readonly string AppItemConfigPath = appDataPath + "\\Cache\\AppItemConfig.dat";
        /// <summary>
        /// 主窗口配置缓存文件名
        /// </summary>
        public static readonly string CachePath = "\\MainwindowConfig.dat";
        /// <summary>
        /// 系统临时文件夹路径→缓存数据用
        /// </summary>
        public static readonly string appDataPathTemp = System.IO.Path.GetTempPath();
        /// <summary>
        /// 程序AppData\\Roaming\Cache路经（不带斜杠）
        /// </summary>
        public static readonly string appCachePath = appDataPath + "\\Cache";
        /// <summary>
        /// 当前程序扩展名
        /// </summary>
        public static readonly string currentEx = ".jgw";
        #endregion
        #region =====================本地文件打开历史功能==========================

        /// <summary>
        /// 本地文件打开记录缓存（缓存到AppDate/Roaming/Cache/文件中）
        /// </summary>
        public static ObservableCollection<LocalFileHistoryModel> LocalFileList = new ObservableCollection<LocalFileHistoryModel>();

        /// <summary>
        /// Runs once, before Globals is first used. The directory is created first because both the
        /// loading below and the change handler write under it.
        /// </summary>
        static Globals()
        {
            if (!Directory.Exists(appCachePath))
            {
                Directory.CreateDirectory(appCachePath);
            }
            // The handler is attached before loading. Each Add in the loop below therefore
            // rewrites the file with the items loaded so far.
            LocalFileList.CollectionChanged += LocalFileList_CollectionChanged;
            if (File.Exists(appCachePath + "\\EditorBrowserList"))
            {
                // A missing or unreadable cache leaves the list empty or partly filled, and
                // startup continues because the exception is swallowed.
                try
                {
                    ObservableCollection<LocalFileHistoryModel> _localFileList = ssk.Serializer.Binary.BinaryDeserialize<ObservableCollection<LocalFileHistoryModel>>(File.ReadAllBytes(appCachePath + "\\EditorBrowserList"));
                    foreach (var item in _localFileList)
                    {
                        LocalFileList.Add(item);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Deletes and rewrites the file with the full serialized list on every add, remove, move
        /// or reset. The file therefore follows the collection.
        /// </summary>
        static void LocalFileList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (File.Exists(appCachePath + "\\EditorBrowserList"))
            {
                File.Delete(appCachePath + "\\EditorBrowserList");
            }
            File.WriteAllBytes(appCachePath + "\\EditorBrowserList", ssk.Serializer.Binary.BinarySerialize(LocalFileList));
        }
        #endregion

        /// <summary>
        /// Dirty flag. Setters in IAnswer and the question view models set it to true on edits, and
        /// nothing shown here resets it.
        /// </summary>
        private static bool isChange = false;
        /// <summary>
        /// 是否有内容有更新
        /// </summary>
        public static bool IsChange
        {
            get { return Globals.isChange; }
            set { Globals.isChange = value; }
        }

        #region =====================命令行参数==========================
        /// <summary>
        /// 判断来自UpdateWindows进程
        /// </summary>
        public static string MainArgs { get; set; }
        #endregion

        /// <summary>
        /// 结束按钮鼠标抬起的时刻状态显示,以此作为防重复点击的依据
        /// </summary>
        public static DateTime EndClickTime = DateTime.MinValue;

        /// <summary>
        /// 是否重复点击按钮，若在点击间距为毫秒数之间进行的重复点击就是防重复点击
        /// </summary>
        /// <param name="millisecond"></param>
        /// <returns></returns>
        public static bool RepeatClick(double millisecond = 250)
        {
            // Returns true when fewer than millisecond ms have passed since the previous call, and
            // resets the timestamp either way. With the default 250, calls at 0, 200, 400 and 700
            // ms return false, true, true and false; the first is false because EndClickTime
            // starts at MinValue.
            if (DateTime.Now.Subtract(EndClickTime) < TimeSpan.FromMilliseconds(millisecond))
            {
                EndClickTime = DateTime.Now;
                return true;
            }
            EndClickTime = DateTime.Now;
            return false;
        }
    }
}
