/*
 * Helpers shared across the client's views: opening downloaded files, naming and finding
 * downloads, authorization prompts, background fetches from the server and storage, and small
 * formatting utilities. Several methods read or change process-wide state in Globals,
 * GlobalVariable, DownloadPool and Command.Authorization. Several start work with
 * Task.Factory.StartNew, and code inside those tasks runs on a worker thread unless it goes
 * through the dispatcher. Where a method catches an exception, it logs it to the "Error" logger
 * and returns a fallback instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.View;
using veldaza.DallaVel.WPF.View.More;
using ThoughtWorks.QRCode.Codec;
using veldaza.DallaVel.WPF.Properties;
using veldaza.Communication;
using veldaza.Transmission;
using veldaza.DallaVel.Model;
using log4net;
using veldaza.CloudCude.Evaluate;
using FileInfo = System.IO.FileInfo;
namespace veldaza.DallaVel.WPF.Common
{
    public static class CommonMethod
    {
        public static void OpenPlayer(string localPath)
        {
            try
            {
                if (string.IsNullOrEmpty(localPath))
                {
                    return;
                }
                // ".swf" is matched case-insensitively anywhere in the path, while the ".jgr" test
                // below is case-sensitive. Both the ".jgr" branch and the last branch open the
                // quoted path with the shell's default handler.
                if (localPath.ToLower().Contains(".swf"))
                {
                    // The registry is read only while the cached path is empty, so later opens
                    // reuse a path once it is found. If no player is registered, the cache stays
                    // "" and the lookup repeats on the next ".swf".
                    if (Command.Authorization.ResPlayExeOpenFile == "")
                    {
                        Command.Authorization.ResPlayExeOpenFile = Command.Authorization.GetResPlayerOpenFile();
                    }
                    if (!string.IsNullOrEmpty(Command.Authorization.ResPlayExeOpenFile))
                    {
                        // The path is quoted so spaces survive. The user name follows as the second
                        // argument (the player's watermark); the password is not put on the command line.
                        Process.Start(Command.Authorization.ResPlayExeOpenFile, "\"" + localPath + "\" " + Command.Authorization.userName);
                    }
                    else
                    {
                        Process.Start("\"" + localPath + "\"");
                    }
                }
                else if (localPath.Contains(".jgr"))
                {
                    Process.Start("\"" + localPath + "\"");
                }
                else
                {
                    Process.Start("\"" + localPath + "\"");
                }
            }
            catch (Exception ex)
            {
                // Process.Start failures, such as a missing file or no associated program, are
                // only logged; the caller is not told.
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
        }

        public static long GetFileLength(string localPath)
        {
            try
            {
                // A missing file or an invalid path throws here. The exception is logged and the
                // method returns 0, the same value as an empty file.
                var info = new FileInfo(localPath);
                return info.Length;
            }
            catch (Exception e)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(e.Message, e);
            }
            return 0;
        }

        /// <summary>
        /// 根据文件路径判断文件资源类型
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetResType(string path)
        {
            try
            {
                // The extension runs from the last "." to the end and is lower-cased, so
                // "C:\a\B.MP4" looks up ".mp4". A path with no dot makes Substring throw. Both
                // that case and an unknown extension give "other".
                var model = Globals.FileTypeList.Find(mm => mm.Extend == path.Substring(path.LastIndexOf(".", StringComparison.Ordinal)).ToLower());
                return model == null ? "other" : model.ResType;
            }
            catch (Exception e)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(e.Message, e);
            }
            return "other";
        }

       
        /// <summary>
        /// 根据文件类型取得资源类型
        /// </summary>
        /// <param name="fileTypeEnum"></param>
        /// <returns></returns>
        public static string GetResType(FileTypeEnum fileTypeEnum)
        {
            try
            {
                // Find returns null for an enum value that is not in the list, and reading ResType
                // on null throws. The catch logs it and the method returns "".
                return Globals.FileTypeList.Find(mm => mm.fileTypeEnum == fileTypeEnum).ResType;
            }
            catch (Exception e)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(e.Message, e);
            }
            return "";
        }

        /// <summary>
        /// 根据上传者判断是否是公共资源
        /// </summary>
        /// <param name="ResOwner"></param>
        /// <returns></returns>
        public static bool GetIsPublic(string ResOwner)
        {
            // Returns true only for a non-null owner for which ENCRYPTION_OWNER.Contains is true.
            if (ResOwner != null && Globals.ENCRYPTION_OWNER.Contains(ResOwner)) return true;
            return false;
        }

        /// <summary>
        /// 判断是否已下载
        /// </summary>
        /// <param name="_hashCode"></param>
        /// <returns></returns>
        public static DownloadModel<object> LocalFileIsExists(string _hashCode, string type, bool IsPublic, int resourceID)
        {
            if (string.IsNullOrEmpty(_hashCode))
            {
                return null;
            }
            //获取所有下载完成的列表
            var temp = DownloadPool.DownloadCompleteList.Where(m => m.HashCode == _hashCode);
            string locaPath = "";

            // Downloads are matched by hash code alone and checked in list order; the first entry
            // whose file exists on disk is returned.
            foreach (var t in temp)
            {
                if (t != null)
                {
                    if (IsPublic)
                    {
                        // For a public resource of these types, the file on disk is the ".jgr"
                        // beside the recorded path, so "D:\r\a.mp4" is checked as "D:\r\a.jgr".
                        // Other types, and a null type, use the recorded path as it is.
                        if (type != null && (type.Contains(".swf") || type.Contains(".mp4") ||
                                             type.Contains(".unity3d")))
                        {
                            locaPath = t.LocalPath.Substring(0, t.LocalPath.LastIndexOf(".", StringComparison.Ordinal)) + ".jgr";
                        }
                        else
                        {
                            locaPath = t.LocalPath;
                        }

                        // When the file is found, the entry inside
                        // DownloadPool.DownloadCompleteList is itself changed to the .jgr path
                        // before being returned, so every later reader of that entry sees the new
                        // path.
                        if (File.Exists(locaPath))
                        {
                            //如果是公共的查找JGR文件,这里显示下载的swf文件路径，而上面判断则是jgr文件路径
                            t.LocalPath = locaPath;
                            return t;
                        }
                    }
                    else
                    {
                        if (File.Exists(t.LocalPath))
                        {
                            // For this one hash value, the entry's Id must also equal resourceID,
                            // otherwise the next match is tried. For any other hash, the first
                            // existing file is returned whatever its Id.
                            if (_hashCode == "d41d8cd98f00b204e9800998ecf8427e")
                            {
                                if (t.Id != resourceID) continue;
                            }
                            return t;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取存储下载资源路径绝对路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="filetype"></param>
        /// <param name="isPublic"></param>
        /// <returns></returns>
        public static string GetSaveFileName(string path, string name, string filetype, bool isPublic)
        {
            var fileName = "";
            try
            {
                var filetypeT = filetype;
                // For public ".swf", ".mp4" or ".unity3d" downloads, name clashes are checked
                // against the ".jgr" name that LocalFileIsExists looks for. The returned name
                // keeps the original extension.
                if (isPublic)
                {
                    //公共资源判断
                    if (filetypeT.Contains(".swf") || filetype.Contains(".mp4") ||
                        filetype.Contains(".unity3d"))
                    {
                        filetypeT = ".jgr";
                    }
                }

                fileName = path + "\\" + name + filetype;
                var newFileName = path + "\\" + name + filetypeT;

                int i = 1;

                // A counter is added to the name until the checked name is free. For example, path
                // "D:\r", name "a", ".mp4" and public, with "D:\r\a.jgr" present, yields
                // "D:\r\a(1).mp4". An exception, such as a null filetype for a public resource, is
                // logged and the method returns the last fileName built, or "" if none was built.
                while (System.IO.File.Exists(newFileName))
                {
                    fileName = path + "\\" + name + "(" + i + ")" + filetype;

                    newFileName = path + "\\" + name + "(" + i + ")" + filetypeT;

                    i++;
                }
            }
            catch (Exception e)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(e.Message, e);
            }
            return fileName;
        }

        public static string GetDownLoadPath()
        {
            string savePath = Globals.LocalFilePath;
            // If the configured folder is unset or no longer exists, the user is asked to pick
            // one. The choice is only returned, not stored in Globals.LocalFilePath. A cancelled
            // dialog returns the original value, which may be empty or point to a folder that is
            // gone.
            if (string.IsNullOrEmpty(Globals.LocalFilePath) || !Directory.Exists(Globals.LocalFilePath))
            {
                WindowSelectPath storage = new WindowSelectPath();
                if (storage.ShowDialog() == true)
                {
                    savePath = storage.Path;
                }
            }
            return savePath;
        }

        /// <summary>
        /// 查看授权
        /// </summary>
        /// <param name="type"></param>
        public static bool GetAuthValid(string type, bool isPublic)
        {
            //jgr和公共类型的swf,mp4,unity3d等需要进行授权
            if (!Globals.AuthValid)
            {
                // Returns true with no prompt when Globals.AuthValid is already true or the type
                // needs no authorization. Otherwise it shows the modal Authorization dialog and,
                // once the dialog closes, returns whatever Globals.AuthValid then holds.
                if (type.Contains(".jgr"))
                {
                    var authorization = new View.More.Authorization();
                    authorization.Owner = Globals.mainWindowNew;
                    authorization.ShowDialog();
                    return Globals.AuthValid;
                }
                else if (isPublic)
                {
                    if (type.Contains(".swf") || type.Contains(".mp4") || type.Contains(".unity3d"))
                    {
                        var authorization = new View.More.Authorization();
                        authorization.Owner = Globals.mainWindowNew;
                        authorization.ShowDialog();
                        return Globals.AuthValid;
                    }
                }
            }
            return true;
        }

        public static List<T> FindVisualChild<T>(DependencyObject obj)
            where T : DependencyObject
        {
            try
            {
                List<T> list = new List<T>();
                // Walks the visual tree depth first in child order and collects every descendant
                // of type T, including ones nested inside an earlier match. A nested call that
                // fails returns null, which only drops that subtree.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject test = VisualTreeHelper.GetChild(obj, i);
                    if (test != null && test is T)
                    {
                        list.Add((T)test);


                        List<T> list2 = FindVisualChild<T>(test);
                        if (list2 != null)
                        {
                            list.AddRange(list2);
                        }
 
                    }
                    else
                    {
                        List<T> list2 = FindVisualChild<T>(test);
                        if (list2 != null)
                        {
                            list.AddRange(list2);
                        }

                    }
                }
                return list;
            }
            catch (Exception e)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(e.Message, e);
            }
            return null;
        }



        /// <summary>
        /// 设置引导页的状态
        /// </summary>
        public static void SetGuideMaskStatus(GuideMaskEnum maskEnum)
        {
            // The flags build up in the single GuideMaskModel held by GlobalVariable. Each call
            // sets one more flag and then writes the whole model, earlier flags included, to the
            // GuideMask file in appCachePath. An enum value with no case still triggers the write
            // and hides the mask grid.
            if (GlobalVariable.GuideMask == null)
            {
                GlobalVariable.GuideMask = new GuideMaskModel();
            }
            switch (maskEnum)
            {
                case GuideMaskEnum.ECourseMask:
                    GlobalVariable.GuideMask.IsECourseMask = true;
                    break;
                case GuideMaskEnum.CoursePackageBuildCourseMask:
                    GlobalVariable.GuideMask.IsCoursePackageBuildCourseMask = true;
                    break;
                case GuideMaskEnum.NewECourse:
                    GlobalVariable.GuideMask.IsNewECourse = true;
                    break;
                case GuideMaskEnum.CourseSpaceMask:
                    GlobalVariable.GuideMask.IsCourseSpaceMask = true;
                    break;
            }

            byte[] bytes = ssk.Serializer.Binary.BinarySerialize(GlobalVariable.GuideMask);
            File.WriteAllBytes(Globals.appCachePath + "\\GuideMask", bytes);
            if (Globals.mainWindowNew != null)
            {
                Globals.mainWindowNew.gridGuideMask.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 是否包含错误字符串
        /// </summary>
        /// <param name="paramStr"></param>
        /// <param name="errorStr"></param>
        /// <returns></returns>
        public static bool IsErrorStr(string paramStr, string errorStr = @"/,\,:,*,?,"",<,>,|,;")
        {
            // Returns true as soon as paramStr contains any of the comma-separated entries, by
            // default / \ : * ? " < > | ;. Otherwise the second loop returns false at the first
            // character that is not a dot, so only a string made entirely of dots, or an empty
            // one, also counts as an error. For example, "a.b" gives false and ".." gives true.
            var strList = errorStr.Split(',');
            foreach (var t in strList)
            {
                if (paramStr.Contains(t))
                {
                    return true;
                }
            }

            foreach (var t in paramStr.ToCharArray())
            {
                if (!t.ToString().Contains('.'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 根据hashcode创建文件，文件内容为资源描述
        /// </summary>
        /// <returns></returns>
        public static string HashCodeCreateFile()
        {
            return "";
        }

        /// <summary>
        /// 获取系统名称
        /// </summary>
        /// <returns></returns>
        public static string GetOsSystem()
        {
            string systemName = "";
            // Only major.minor is compared, so 6.1 gives "Windows 7". Versions not listed, such as
            // 6.0 or 6.3, give "".
            string systemCode = Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor;
            switch (systemCode)
            {
                case "5.1":
                    systemName = "XP";
                    break;
                case "6.1":
                    systemName = "Windows 7";
                    break;
                case "6.2":
                    systemName = "Windows 8";
                    break;
                case "10.0":
                    systemName = "Windows 10";
                    break;
            }
            return systemName;
        }

        public static decimal GetFileLengthMB(string localPath)
        {
            var info = new FileInfo(localPath);
            return GetFileLengthMB(info.Length);
        }

        public static decimal GetFileLengthMB(long Size)
        {
            decimal Size1 = 0;
            // Sizes under 1024 bytes give 0. Larger sizes are divided by 1024 twice in double, so
            // 1572864 gives 1.5 and 2048 gives 0.001953125. The localPath overload has no catch,
            // so it throws if the file is missing.
            if (Size < 1024)
            {
                return Size1;
            }
            else
            {
                return Size1 = Convert.ToDecimal(Size / 1024.00 / 1024.00);
            }
        }

        /// <param name="url"></param>
        /// <param name="name">资源名称</param>
        public static void PlayerVideo(string url, string name)
        {
            try
            {
                //获取下载地址
                Task.Factory.StartNew(() =>
                {
                    // The address lookup runs on a worker thread, and the player is only touched
                    // on the UI thread through the dispatcher. The outer catch only covers
                    // starting the task, not errors inside it.
                    var playUrl = TerminalPool.Read<string>(TerminalPool.CommandList["getresurl"].SetValue(url));
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!string.IsNullOrEmpty(playUrl))
                        {
                            var player = APlayerVideo.CreateInstrance();
                            if (player.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                            {
                                player.WindowState = System.Windows.Forms.FormWindowState.Normal;
                            }
                            // TopMost is set before Show and cleared afterwards, so the player
                            // comes in front of other windows without staying above them.
                            player.TopMost = true;
                            player.Show();
                            player.Play(playUrl, name);
                            player.TopMost = false;
                        }
                        else
                        {
                            Globals.ShowToolTip("获取播放地址失败");
                        }
                    }));
                });
            }
            catch (Exception ex)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }


        }

        /// <summary>
        /// 从云盘获取云课件缩略图
        /// </summary>
        /// <param name="url"></param>
        public static void GetImageResThumbnail(string url, object resModel, Action<string, object> action, double width = 53, double height = 60)
        {
            Task.Factory.StartNew(() =>
            {
                // The cache file is named after the text past the last "/" in url, so
                // ".../img/p1.png" becomes appDataPathTemp + "p1.png".
                int index = url.LastIndexOf("/", StringComparison.Ordinal) + 1;
                var imageLocalPath = Globals.appDataPathTemp + url.Substring(index);
                try
                {
                    if (File.Exists(imageLocalPath))
                    {
                        // The callback runs on this worker thread, not the UI thread, both here
                        // and after a download.
                        action?.Invoke(imageLocalPath, resModel);
                    }
                    else
                    {
                        // The server supplies the Date and Authorization header values for this
                        // url. The request appends "@s_1,w_53,h_60" at the default size and sends
                        // those headers with HOST from BosHelper.
                        DownLoadAuthorization da = TerminalPool.Read<DownLoadAuthorization>(TerminalPool.CommandList["GetResourceAuthHearder"].SetValue(url));

                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + "@s_1,w_" + width + ",h_" + height);
                        request.Host = BosHelper.HOST;
                        request.Method = "GET";
                        request.ContentType = "application/json; charset=utf-8";
                        request.Date = da.Date;
                        request.Referer = "http://www.sample-portal.example/";
                        request.Headers.Add("Authorization", da.Auth);

                        Stream stream = null;
                        FileStream fs = null;
                        byte[] buffer = new byte[1024];
                        int i = 1;
                        long seek = 0;
                        using (HttpWebResponse response = (request.GetResponse() as HttpWebResponse))
                        {
                            //获取响应流
                            using (stream = response.GetResponseStream())
                            using (fs = new FileStream(imageLocalPath + ".tmp", FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                            {
                                fs.Seek(0, SeekOrigin.Begin);
                                // Reads 1024 bytes at a time until Read returns 0. i starts at 1
                                // only so that the loop is entered, and the final zero-length
                                // Write changes nothing.
                                if (stream != null)
                                    while (i > 0)
                                    {
                                        i = stream.Read(buffer, 0, buffer.Length);
                                        seek += i;
                                        fs.Write(buffer, 0, i);
                                    }
                            }
                            // Only a finished download takes the cache name, so a partial one is
                            // not reused.
                            File.Move(imageLocalPath + ".tmp", imageLocalPath);
                        }
                        action?.Invoke(imageLocalPath, resModel);
                    }
                }
                catch (Exception ex)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(ex.Message, ex);
                    // The callback gets the path even when the download failed, so the receiver
                    // has to check whether the file exists.
                    action?.Invoke(imageLocalPath, resModel);
                }
            });
        }

        /// <summary>
        /// 预览计数
        /// </summary>
        /// <param name="resId"></param>
        public static void AddResUserPreview(int resId)
        {
            try
            {
                //预览计数
                Task.Factory.StartNew(() =>
                {
                    // The count is sent without waiting: the method returns first, and failures
                    // inside the task do not reach the outer catch.
                    TerminalPool.Read<string>(TerminalPool.CommandList["InsertCoursePackageResUserView"].SetValue(null, new ResPreviewOutModel() { CoursePackageResourceId = resId }));

                });
            }
            catch (Exception ex)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }


        }
        /// <summary>
        /// 生成包含Logo的二维码
        /// </summary>
        /// <param name="qrCodeUrl">二维码编码</param>
        /// <param name="qrCodeVersion">二维版本号</param>
        /// <returns></returns>
        public static BitmapImage GetQrCodeLogo(string qrCodeUrl, int qrCodeVersion = 8)
        {
            BitmapImage bitmapImage = null;
            try
            {
                QRCodeEncoder qrCodeEncoder = new QRCodeEncoder
                {
                    QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE,
                    QRCodeScale = 4,
                    QRCodeVersion = qrCodeVersion,
                    QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M
                };
                System.Drawing.Image image = qrCodeEncoder.Encode(qrCodeUrl, System.Text.Encoding.UTF8);
                // The logo is scaled to a fifth of each side and centred, so a 200 by 200 code
                // gets a 40 by 40 logo at 80,80, covering one twenty-fifth of the area. On any
                // failure the method returns null.
                System.Drawing.Bitmap iconx = new System.Drawing.Bitmap(Resources.qrCode_logo, image.Width / 5, image.Height / 5);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image);
                int x = (image.Width / 2) - (iconx.Width / 2);
                int y = (image.Height / 2) - (iconx.Height / 2);
                g.DrawImage(iconx, x, y);
                System.Drawing.Bitmap m = new System.Drawing.Bitmap(image);
                bitmapImage = ImageConvertHelper.BitmapToBitmapImage(m);
            }
            catch (Exception ex)
            {
                ILog logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
            return bitmapImage;
        }

        /// <summary>
        /// 将泛型集合类转换成DataTable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="collection">集合</param>
        /// <returns></returns>
        public static DataTable ToDataTable<T>(this IEnumerable<T> collection)
        {
            // Columns are taken from T's public properties in the order GetProperties returns
            // them, and each row is loaded by position into those columns. Nullable types are
            // unwrapped because DataColumn cannot hold Nullable<T>.
            PropertyInfo[] propertys = typeof(T).GetProperties();
            DataTable table = new DataTable();
            //创建列
            table.Columns.AddRange(propertys.Select(p => new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToArray());
            if (collection.Count()<=0)
            {
                return table;
            }
            //创建行,并赋值
            for (int i = 0; i < collection.Count(); i++)
            {
                ArrayList arrLine = new ArrayList();
                foreach (PropertyInfo p in propertys)
                {
                    object value = p.GetValue(collection.ElementAt(i), null);
                    //属性值添加到每行
                    arrLine.Add(value);
                }

                object[] row = arrLine.ToArray();
                // Passing true for fAcceptChanges adds each row as Unchanged rather than Added.
                table.LoadDataRow(row, true);
            }
            return table;
        }

        /// <summary>
        /// 放大展示图片
        /// </summary>
        /// <param name="url"></param>
        public static void ImageWindowShow(string url)
        {
            // The image window opens modally, owned by the foreground WPF window that DialogHelper
            // finds, or by no window if the foreground window belongs elsewhere.
            DialogHelper.ShowDialog(new ImageWindow(url));
        }

        /// <summary>
        /// 获取展示时间
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        public static string GetShowTime(long second)
        {
            string temp = "";
            //1分钟到1小时之间的为	 分：秒格式（00:00）
            //1小时到24小时之间的为	 时：分：秒
            if (second >= 60 && second < 3600) {
                // Examples: 75 gives "01:15" and 3725 gives "01:02:05". Values under 60 take the
                // last branch, so 45 gives "00:45". Values of 86400 and above, and negative
                // values, also take the last branch, so 90000 gives "00:90000".
                temp = (second / 60).ToString().PadLeft(2, '0') + ":" + (second -(second / 60)*60).ToString().PadLeft(2, '0');
            }
            else if (second >= 3600 && second < 3600 * 24)
            {
                 temp = (second / 3600).ToString().PadLeft(2, '0') + ":" + ((second - second / 3600 * 3600) / 60).ToString().PadLeft(2, '0') + ":" + (second % 60).ToString().PadLeft(2, '0');
            }
            else {
                 temp = "00:"+second.ToString().PadLeft(2, '0');
            }
            return temp;
        }
    }
}
