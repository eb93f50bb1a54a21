/*
 * Makes sure the Unity web player is present under the user's AppData\LocalLow folder.
 * CheckAndSetup checks four plugin files via SetupCheck; if any is missing it downloads two
 * archives, the player installer and an overlay. It then unzips and runs the installer, and
 * finally unzips the overlay over the LocalLow\Unity folder. Progress is published through public
 * static fields: processBarName and Status mark the current stage, and DownloadFile updates
 * maxSize and valueSize per chunk. Exceptions from the whole sequence are logged and swallowed.
 */
using ICSharpCode.SharpZipLib.Zip;
using veldaza.ResLibrary.Control;
using System;
using System.IO;
using System.Net;
using System.Windows;

namespace veldaza.ResLibrary.Environment
{
    /// <summary>
    /// Unity插件的设置
    /// </summary>
    public static class InitUnity
    {
        private const string URLSIZE = "VECloud/Plugins/UnityWebPlayer3.4.zip";
        private const string URL = "http://plugins.example/VECloud/Plugins/UnityWebPlayer3.4.zip";
        private const string URL_UNITY_COVER = "http://plugins.example/VECloud/Plugins/Unity.zip";

        /// <summary>
        /// 检测unity 安装状况，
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
                    processBarName = "下载Unity安装包";
                    // Status 0 marks the installer download, 1 the overlay download, and
                    // SetupPlayer sets it back to -1 once the installer exits.
                    Status = 0;
                    string path = DownloadFile(URL);
                    processBarName = "下载更新文件安装包";
                    Status = 1;
                    string path2 = DownloadFile(URL_UNITY_COVER);
                    // Both archives are fetched before anything is installed, and the overlay is
                    // unzipped only after the installer has run, so its files land on top of what
                    // the installer put in place.
                    SetupPlayer(path);
                    UnityCover(appPath + "\\LocalLow\\Unity", path2);
                }
            }
            catch (Exception exp)
            {
                Common.SaveLog(exp.Message + "\r\n" + exp.StackTrace);
            }

        }
        /// <summary>
        /// 检查unity 是否安装
        /// </summary>
        /// <returns></returns>
        public static bool SetupCheck()
        {
            #region 目录检查
            string plugin_path_01 = @"\LocalLow\Unity\WebPlayer\UnityBugReporter.exe";
            string plugin_path_02 = @"\LocalLow\Unity\WebPlayer\UnityWebPlayerUpdate.exe";
            string plugin_path_03 = @"\LocalLow\Unity\WebPlayer\loader\UnityWebPluginAX.ocx";
            string plugin_path_04 = @"\LocalLow\Unity\WebPlayer\loader\npUnity3D32.dll";
            bool result = true;
            string appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            appPath = appPath.Substring(0, appPath.LastIndexOf("\\"));

            // All four files must exist; the loop stops at the first missing one and SetupCheck
            // reports false.
            string[] path = new string[] { appPath + plugin_path_01, appPath + plugin_path_02, appPath + plugin_path_03, appPath + plugin_path_04 };
            foreach (var item in path)
            {
                if (!File.Exists(item))
                {
                    result = false;
                    break;
                }
            }

            #endregion

            return result;

        }
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="Url"></param>
        /// <returns></returns>
        public static string DownloadFile(string Url)
        {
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
                string tmpPath = filePath + ".tmp";
                // ContentLength is the response's declared size, or -1 when the server sends none;
                // together with valueSize below it gives download progress.
                maxSize = (request.GetResponse() as HttpWebResponse).ContentLength;
                using (stream = request.GetResponse().GetResponseStream())
                {
                    using (FileStream fs = new FileStream(tmpPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        while (count > 0 && !Globals.IsExit)
                        {
                            count = stream.Read(result, 0, result.Length);
                            totalCount += count;
                            fs.Write(result, 0, count);
                            valueSize = totalCount;
                        }
                    }
                }
                // Only a completely read stream (count 0) is renamed; if Globals.IsExit stopped
                // the loop, the .tmp file stays and the returned path does not exist yet.
                if (count == 0)
                {
                    File.Move(tmpPath, filePath);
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
        /// 执行解压，如果成功，则安装文件
        /// </summary>
        /// <param name="path"></param>
        public static void SetupPlayer(string path)
        {
            ZipHelper z = new ZipHelper();
            z.UnZip(path, Globals.appCachePath, "", true);
            // Expects the archive to hold an installer named after it. For
            // ...\UnityWebPlayer3.4.zip, the substring from the last '\' is
            // "\UnityWebPlayer3.4.zip"; cutting at the last '.' leaves "\UnityWebPlayer3.4", so
            // the file run is appCachePath\UnityWebPlayer3.4.exe.
            string exePath = Globals.appCachePath + path.Substring(path.LastIndexOf("\\"));
            exePath =exePath.Substring(0, exePath.LastIndexOf(".")) + ".exe";
            if (File.Exists(exePath))
            {
                //安装对应的exe
                var p = System.Diagnostics.Process.Start(exePath, " /S");
                // Blocks until the installer process exits before Status is reset, so the overlay
                // step in CheckAndSetup never starts while it runs.
                p.WaitForExit();
                Status = -1;
            }
            else
            {
                throw new Exception("UnityPlayer setup file is not found。");
            }
        }

        public static void UnityCover(string targetPath,string sourcePath)
        {
            //覆盖安装
            ZipHelper z = new ZipHelper();
            try
            {
                // Any failure while extracting the overlay is discarded here, so CheckAndSetup
                // neither logs it nor stops.
                z.UnZip(sourcePath, targetPath, "", true);
            }
            catch { }
        }

        /// <summary>
        /// 下载进度改变事件
        /// </summary>
        public static event DownLoadChanged downloadChanged = null;
        /// <summary>
        /// 下载完成事件
        /// </summary>
        public static event DownLoadCompled downloadCompled = null;
        public static event SetupCompled setupCompled = null;
        public static event InitLoad initload = null;

        /// <summary>
        /// 进度条上的文本
        /// </summary>
        public static string processBarName = "";
        /// <summary>
        /// 已下载大小
        /// </summary>
        public static long valueSize = 0;
        /// <summary>
        /// 文件总大小
        /// </summary>
        public static long maxSize = 0;
        /// <summary>
        /// 当前状态
        /// </summary>
        public static int Status = -1;
    }
}
