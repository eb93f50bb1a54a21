/*
 * Shared helpers: formats byte counts for display, appends timestamped lines to a per-day log file
 * under Globals.appCachePath, and finds the fixed drive with the most free space.
 */
using ssk.Serializer;
using System;
using System.IO;
using System.Windows;
namespace veldaza.ResLibrary.Control
{
    public class Common
    {
        public static string GetBufferSize(double len)
        {
            string[] sizes = { "B", "KB", "MB", "GB" };
            int order = 0;
            // Divides by 1024 until the value is below 1024 or the largest unit, GB, is reached.
            // For example, 1536 gives 1.5, shown as "1.50 KB", and 5 TB stays "5120.00 GB". The
            // two decimals come from ToString("f") in the current culture.
            while (len >= 1024 && order + 1 < sizes.Length)
            {
                order++;
                len = len / 1024;
            }
            return String.Format("{0:0.00##} {1}", len.ToString("f"), sizes[order]);
        }

        /// <summary>
        /// 保存日志到日志文件中
        /// </summary>
        public static void SaveLog(string Log)
        {
            string dateStr = String.Format("DateTime:{0},{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Log);

            // One log file per calendar day, named yyyy-MM-dd.log. Any I/O error below is
            // swallowed, so logging never throws to the caller.
            string fileName = Globals.appCachePath + String.Format("\\{0}{1}", DateTime.Now.ToString("yyyy-MM-dd"), ".log");
            try
            {
                if (!Directory.Exists(Globals.appCachePath))
                {
                    Directory.CreateDirectory(Globals.appCachePath);
                }

                if (!File.Exists(fileName))
                {
                    using (File.Create(fileName)) { }
                }
                StreamWriter streamWriter = File.AppendText(fileName);
                streamWriter.WriteLine(dateStr);
                streamWriter.Close();
            }
            catch
            {
            }
        }
        #region 获取磁盘最大剩余空间的磁盘恶哦
        public static string GetMaxSizeDisk()
        {
            DriveInfo diskMax = null;
            try
            {
                DriveInfo[] disks = DriveInfo.GetDrives();
                foreach (var disk in disks)
                {
                    // Only ready fixed drives count, and the strict comparison keeps the earlier
                    // drive on a tie. With no such drive, diskMax stays null, and reading Name
                    // throws an exception that is rethrown to the caller.
                    if (disk.IsReady && disk.DriveType == DriveType.Fixed)
                    {
                        if (diskMax == null)
                            diskMax = disk;
                        else if (diskMax.TotalFreeSpace < disk.TotalFreeSpace)
                        {
                            diskMax = disk;
                        }
                    }
                }
                return diskMax.Name;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
