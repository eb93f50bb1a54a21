/*
 * Loads images as frozen BitmapImage objects, either from a local file or from a URL. Downloads
 * are cached under Globals.appDataPathTemp by file name. GetHttpBitmapImage checks the cache
 * first. Otherwise it copies the response into both a memory buffer and the cache file, then
 * decodes from the buffer. Any failure on that path returns the placeholder from GetNullImage
 * instead of throwing.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    ///  图片加载操作类
    /// </summary>
    public class ImageBrushCommand
    {
        /// <summary>
        ///  从本地文件读取图片
        /// </summary>
        /// <param name="fileName">本地文件路径</param>
        /// <returns></returns>
        public static BitmapImage getBitmapImage(string fileName)
        {
            // OnLoad decodes the whole file during EndInit, so the stream can close when the using
            // block ends. Freeze makes the image usable from other threads.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        ///  从网络读取图片，并缓存到临时目录
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <returns></returns>
        public static BitmapImage GetHttpBitmapImage(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url)) return GetNullImage();

                // Uses the text after the last slash, so ".../img/b.png" is cached as "b.png".
                // Empty names, "." and ".." fall back to the placeholder.
                string fileName = Path.GetFileName(url.Substring(url.LastIndexOf("/") + 1));
                if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..") return GetNullImage();
                string localPath = Globals.appDataPathTemp + "/" + fileName;
                // Two URLs that end in the same file name share one cache file, and the first
                // download wins.
                if (File.Exists(localPath))
                {
                    return getBitmapImage(localPath);
                }

                int bufferSize = 100;
                WebRequest request = WebRequest.Create(new Uri(url, UriKind.Absolute));
                // A timeout of -1 makes the request wait without limit.
                request.Timeout = -1;
                WebResponse response = request.GetResponse();
                BinaryReader reader = new BinaryReader(response.GetResponseStream());
                MemoryStream memoryStream = new MemoryStream();
                try
                {
                    using (FileStream fileStream = new FileStream(localPath, FileMode.OpenOrCreate))
                    {
                        byte[] buffer = new byte[bufferSize];
                        // Copies in 100-byte chunks until Read returns 0 at the end of the
                        // response, writing each chunk to both the buffer and the file.
                        int count = reader.Read(buffer, 0, bufferSize);
                        while (count > 0)
                        {
                            memoryStream.Write(buffer, 0, count);
                            fileStream.Write(buffer, 0, count);
                            count = reader.Read(buffer, 0, bufferSize);
                        }
                    }
                }
                catch (Exception)
                {
                    // An incomplete cache file must not be reused by later calls.
                    File.Delete(localPath);
                    throw;
                }

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // The buffer is rewound because writing left its position at the end.
                memoryStream.Seek(0, SeekOrigin.Begin);
                image.StreamSource = memoryStream;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                // Network errors, invalid URIs and decode errors all end here with the
                // placeholder.
                return GetNullImage();
            }
        }

        /// <summary>
        ///  默认空图片
        /// </summary>
        /// <returns></returns>
        private static BitmapImage GetNullImage()
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // The placeholder comes from a resource packed into the veldaza.DallaVel.WPF assembly.
            image.UriSource = new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/NullImage.jpg");
            image.EndInit();
            image.DecodePixelWidth = 50;
            image.Freeze();
            return image;
        }
    }
}
