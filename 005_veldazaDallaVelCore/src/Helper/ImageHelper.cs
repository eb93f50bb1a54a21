/*
 * Downloads remote images into a local cache folder under Globals.UserDataPath, loads images from
 * disk as WPF BitmapImages, pulls img src values out of a web page, and resolves task, Unity and
 * helper pictures through one shared static dictionary. The dictionary starts with placeholder
 * images from pack URIs, which are returned when no file is found. Images loaded from disk are
 * added to it, so later calls with the same key get the same instance. CacheLocal writes to the
 * same cache folder that GetUnityBitmapImage and GetHelperBitmapImage read, so an image cached
 * first can later be resolved by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.Core.Helper
{
    /// <summary>
    /// 图片操作帮助
    /// </summary>
    public class ImageHelper
    {
        /// <summary>
        /// 缓存至本地
        /// </summary>
        public static void CacheLocal(string Url, string Name)
        {
            // The cache path is the folder plus Name as given; if a file with that name already
            // exists, nothing is downloaded, so an existing cached copy is never refreshed.
            var path = Globals.UserDataPath + "\\Data\\Cache\\img\\" + Name;
            if (File.Exists(path)) return;
            FileStream fs = null;
            try
            {
                var req = WebRequest.Create(Url);
                // WebRequest.Timeout is in milliseconds, so the request gets half a second before
                // it fails into the catch block.
                req.Timeout = 500;
                var resp = req.GetResponse();
                var stream = resp.GetResponseStream();
                fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                byte[] by = new byte[512];
                int osize = 0;
                // Copies the response in 512-byte chunks until Read returns 0 at end of stream.
                while ((osize = stream.Read(by, 0, by.Length)) > 0)
                    fs.Write(by, 0, osize);
                fs.Close();
                fs.Dispose();
                stream.Close();
                stream.Dispose();
                resp.Close();
            }
            catch (Exception e)   //加入异常处理，遇到异常不会报错
            {
                // If the download fails after the file was opened, the partial file is deleted.
                // Otherwise the File.Exists check above would treat a truncated file as cached on
                // every later call.
                Trace.WriteLine(e.Message);
                if (fs != null)
                {
                    try
                    {
                        fs.Dispose();
                        File.Delete(path);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Shared cache for every lookup method below. Task pictures are stored under toolCode +
        /// name, and Unity and helper pictures under name alone. All of them share one key space
        /// with the placeholder entries.
        /// </summary>
        public static Dictionary<string, BitmapImage> BitmapDictionary = new Dictionary<string, BitmapImage>()
        {
            { "NullUnity",new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.TrainingCenter;component/Resources/Images/NullTask.png"))},
            { "NullTask",new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.TrainingCenter;component/Resources/Images/NullTask.png"))},
            { "NullHelper",new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.TrainingCenter;component/Resources/Images/NullHelper.png"))},
            { "task-拆装",new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.TrainingCenter;component/Resources/Images/task-拆装.png"))},
            { "task-诊断",new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.TrainingCenter;component/Resources/Images/task-诊断.png"))},
            { "task-维护",new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.TrainingCenter;component/Resources/Images/task-维护.png"))}

        };

        #region Image操作
        /// <summary>
        /// 从路径获取Image
        /// </summary>
        public static BitmapImage GetBitmapImage(string fileName)
        {
            // The file is opened without a catch, so a missing or unreadable file throws to the
            // caller.
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var MyBitmapImage = new BitmapImage();
                MyBitmapImage.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream can be closed when
                // the using block ends. Freeze makes the image read-only and usable from other
                // threads.
                MyBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                MyBitmapImage.StreamSource = stream;
                MyBitmapImage.EndInit();
                MyBitmapImage.Freeze();
                return MyBitmapImage;
            }
        }
        #endregion
        /// <summary>
        /// 获取Html中所有img的url
        /// </summary>
        public static List<string> GetImgUrl(string webAddress)
        {
            List<string> urlList = new List<string>();
            try
            {
                WebRequest request = WebRequest.Create(webAddress);
                using (WebResponse response = request.GetResponse())
                if (response.GetResponseStream() != null)
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                    string line = "";
                    // Matching runs on one line at a time, so an img tag is found only if it
                    // begins and ends on the same line.
                    while ((line = reader.ReadLine()) != null)
                    {
                        List<string> imgUrlStr = PickupImgUrl(line);
                        if (imgUrlStr.Count >= 1)
                        {
                            string url = webAddress.Substring(0, webAddress.LastIndexOf('/'));//只获取Url路径
                            foreach (string item in imgUrlStr)
                            {
                                urlList.Add(url + "/" + item);//采用相对路径时用，绝对路径时删除
                            }
                        }
                    }
                    }
                }
            }
            catch (Exception)
            {

            }
            // Any exception is swallowed, so the caller gets whatever was collected before the
            // failure, possibly an empty list.
            return urlList;
        }

        public static BitmapImage GetTaskBitmapImage(string toolCode, string name, int taskType = 0)
        {
            // For example, toolCode "A1" and name "pump" give the key "A1pump".
            if (BitmapDictionary.Any(x => x.Key == toolCode + name))
            {
                return BitmapDictionary.First(x => x.Key == toolCode + name).Value;
            }
            else
            {
                try
                {
                    DirectoryInfo rootDi = new DirectoryInfo(Globals.UserDataPath + "\\Data\\Download\\" + toolCode);                //找到根目录
                    // Only the first subdirectory of the tool's download folder is searched. A
                    // missing root folder or one with no subdirectories throws, and the catch then
                    // returns NullTask whatever taskType is.
                    var path = rootDi.GetDirectories().First().FullName + "\\StreamingAssets\\Picture\\" + name + ".png";
                    if (File.Exists(path))
                    {
                        var bmp = new BitmapImage();
                        if (File.Exists(path))
                        {
                            bmp.BeginInit();
                            bmp.CacheOption = BitmapCacheOption.OnLoad;
                            // The bytes are read into memory and decoded with OnLoad, so the image
                            // file is not left open or locked after loading.
                            using (Stream ms = new MemoryStream(File.ReadAllBytes(path)))
                            {
                                bmp.StreamSource = ms;
                                bmp.EndInit();
                                bmp.Freeze();
                                ms.Close(); ms.Dispose();
                            }
                            BitmapDictionary.Add(toolCode + name, bmp);
                        }
                        return bmp;
                    }
                    else if (taskType == 2)
                        return BitmapDictionary.First(x => x.Key == "task-诊断").Value;
                    else if (taskType == 1)
                        return BitmapDictionary.First(x => x.Key == "task-拆装").Value;
                    else if (taskType == 3)
                        return BitmapDictionary.First(x => x.Key == "task-维护").Value;
                    else
                        return BitmapDictionary.First(x => x.Key == "NullTask").Value;
                }
                catch (Exception)
                {
                    return BitmapDictionary.First(x => x.Key == "NullTask").Value;
                }
            }
        }

        /// <summary>
        /// The name serves as both the dictionary key and the cache file name that CacheLocal
        /// writes.
        /// </summary>
        public static BitmapImage GetUnityBitmapImage(string name)
        {
            if (BitmapDictionary.Any(x => x.Key == name))
            {
                var t = BitmapDictionary.First(x => x.Key == name);
                return t.Value;
            }
            else
            {
                string path = Globals.UserDataPath + "\\Data\\Cache\\img\\" + name;
                if (File.Exists(path))
                {
                    // Unlike the task loader, this image is built from a file URI without the
                    // OnLoad option or Freeze.
                    BitmapImage bmp = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                    BitmapDictionary.Add(name, bmp);
                    return bmp;
                }
                else
                {
                    // A missing file is not recorded, so an image cached later by CacheLocal is
                    // found on the next call.
                    var t = BitmapDictionary.First(x => x.Key == "NullUnity");
                    return t.Value;
                }
            }
        }
        /// <summary>
        /// Works the same way as GetUnityBitmapImage but falls back to the NullHelper placeholder.
        /// </summary>
        public static BitmapImage GetHelperBitmapImage(string name)
        {
            if (BitmapDictionary.Any(x => x.Key == name))
            {
                var t = BitmapDictionary.First(x => x.Key == name);
                return t.Value;
            }
            else
            {
                string path = Globals.UserDataPath + "\\Data\\Cache\\img\\" + name;
                if (File.Exists(path))
                {
                    BitmapImage bmp = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                    BitmapDictionary.Add(name, bmp);
                    return bmp;
                }
                else
                {
                    var t = BitmapDictionary.First(x => x.Key == "NullHelper");
                    return t.Value;
                }
            }
        }
        private static List<string> PickupImgUrl(string html)
        {
            // The pattern finds an img tag case-insensitively and captures the src value, with or
            // without quotes, up to the first whitespace, quote or angle bracket. For example,
            // <img class="a" src='pic/b.png' /> yields "pic/b.png".
            string reg = @"<img\b[^<>]*?\bsrc[\s\t\r\n]*=[\s\t\r\n]*[""']?[\s\t\r\n]*(?<imgUrl>[^\s\t\r\n""'<>]*)[^<>]*?/?[\s\t\r\n]*>";
            Regex imgRegex = new Regex(reg, RegexOptions.IgnoreCase);
            MatchCollection matches = imgRegex.Matches(html);
            List<string> srcList = new List<string>();
            foreach (Match match in matches)
            {
                // An empty attribute such as src="" adds an empty string, which GetImgUrl turns
                // into the bare base URL plus "/".
                srcList.Add(match.Groups["imgUrl"].Value);
            }
            return srcList;
        }
    }
}
