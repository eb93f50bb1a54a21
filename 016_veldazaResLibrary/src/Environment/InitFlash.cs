/*
 * Makes sure a Flash player is installed. CheckAndSetup asks SetupCheck whether the registry names
 * an existing player file. If not, it has DownloadFile fetch the installer into the application
 * cache and passes the returned path to SetupPlayer, which runs it and waits. Any exception along
 * that path is logged and swallowed inside CheckAndSetup, so callers get no signal of failure.
 */
using ICSharpCode.SharpZipLib.Zip;
using veldaza.ResLibrary.Control;
using veldaza.DallaVel.WPF.Command;
using System;
using System.IO;
using System.Net;
using System.Windows;

namespace veldaza.ResLibrary.Environment
{
    /// <summary>
    /// flash的安装设置
    /// </summary>
    public static class InitFlash
    {
        /// <summary>
        /// DownloadFile names the cached installer after the text following the last '/', so
        /// changing this constant also changes the cache file name.
        /// </summary>
        private const string URL = "http://plugins.example/VECloud/Plugins/flashplayer_19_ax_debug_19.0.0.207.1444811700.exe";

        /// <summary>
        /// 检测flash 安装状况，
        /// </summary>
        public static void CheckAndSetup()
        {
            try
            {
                string appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                appPath = appPath.Substring(0, appPath.LastIndexOf("\\"));
                //先检测
                if (!SetupCheck())
                {
                    //如果没有安装，则先下载，然后进度显示，安装，然后直接进入
                    string path = DownloadFile(URL);
                    // This runs even if Globals.IsExit cut the download short; the final file is
                    // then absent and SetupPlayer throws, which lands in the catch below.
                    SetupPlayer(path);
                }
            }
            catch (Exception exp)
            {
                Common.SaveLog(exp.Message + "\r\n" + exp.StackTrace);
            }

        }
        /// <summary>
        /// 检查flash 是否安装
        /// </summary>
        /// <returns></returns>
        public static bool SetupCheck()
        {
            //HKEY_CLASSES_ROOT\TypeLib\{D27CDB6B-AE6D-11CF-96B8-444553540000}\1.0\0\win32

            string sbHVKEY = @"CLASSES_ROOT";
            string sbSubKEY = @"TypeLib\{D27CDB6B-AE6D-11CF-96B8-444553540000}\1.0\0\win32";
            string sbGet = @"";
            string flashExePath = RegistryEx.GetRegVal(sbHVKEY, sbSubKEY, sbGet, "not found");
            // The player counts as installed only if the lookup did not fall back to the "not
            // found" value passed in and the returned path points at an existing file.
            if (flashExePath == "not found" || !File.Exists(flashExePath)) return false;

            return true;

        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        public static string DownloadFile(string Url)
        {
            // Example: a URL ending in "/setup.exe" gives appCachePath + "\setup.exe"; if that
            // file is already there, nothing is fetched and the cached copy is reused.
            string filePath = Globals.appCachePath + "\\" + Url.Substring(Url.LastIndexOf("/") + 1);
            if (!File.Exists(filePath))
            {
                byte[] result = new byte[8192];
                string ret = string.Empty;
                //方法执行开始时间
                DateTime beforDate = DateTime.Now;
                Stream stream;

                // 要下载的文件  
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);

                #region 获取指定网页的代码
                int count = 1;
                long totalCount = 0;
                using (stream = request.GetResponse().GetResponseStream())
                {
                    using (FileStream fs = new FileStream(filePath + ".tmp", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        // Copies 8 KB chunks until Read returns 0 at end of stream or
                        // Globals.IsExit is found set between chunks.
                        while (count > 0 && !Globals.IsExit)
                        {
                            count = stream.Read(result, 0, result.Length);
                            totalCount += count;
                            fs.Write(result, 0, count);

                        }
                    }
                    // count is 0 only when the whole stream was read, so a cancelled download is
                    // never renamed and the next call starts over, truncating the .tmp file; fs is
                    // already disposed here, so the file is not held open for the move.
                    if (count == 0)
                    {
                        File.Move(filePath + ".tmp", filePath);
                    }

                }
                #endregion

                //方法执行结束时间
                DateTime afterDate = DateTime.Now;

                Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}",
                        beforDate.ToString("yyyy-MM-dd HH:mm:ss fff"),
                       afterDate.ToString("yyyy-MM-dd HH:mm:ss fff"),
                       (afterDate - beforDate).TotalSeconds,
                       Url));

            }
            return filePath;
        }
        /// <summary>
        /// 执行安装文件
        /// </summary>
        /// <param name="path"></param>
        public static void SetupPlayer(string path)
        {
            if (File.Exists(path))
            {
                //安装对应的exe
                Common.SaveLog("Install:" + path);
                // Passes /S as the installer's argument and blocks the calling thread until the
                // installer process exits.
                var p = System.Diagnostics.Process.Start(path, " /S");
                p.WaitForExit();
                Common.SaveLog("Install Complete" + path);
            }
            else
            {
                throw new Exception("Flash setup file is not found。");
            }
        }
    }
}
