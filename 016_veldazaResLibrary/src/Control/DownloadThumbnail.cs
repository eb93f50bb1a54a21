/*
 * Downloads a thumbnail image from a URL into a local file in 8 KB chunks and logs how long the
 * request took through Common.SaveLog.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;

namespace veldaza.ResLibrary.Control
{
    public static class DownloadThumbnail
    {
        /// <summary>
        /// 获取距离为135的缩略图
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static string ConverterThumbnailUrl(string url)
        {
            // Images under one particular head-picture storage path are fetched from a resize
            // service instead, keyed by the file name after the last slash and given a 135-pixel
            // width suffix. Every other URL is used unchanged.
            if (url.Contains("bj.bcebos.com/v1/mediapublic/VECloud/HeadPicture"))
            {
                return String.Format("http://mediapublic.images.example/VECloud/HeadPicture/{0}@w_135", url.Substring(url.LastIndexOf("/") + 1));
            }
            return url;
        }
        public static void Download(string Uri, string localPath)
        {
            byte[] sendData = new byte[8192];
            var result = string.Empty;
            var requestStartTime = DateTime.Now;

            HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(ConverterThumbnailUrl(Uri));
            // Three-second timeout. Network, timeout and file errors are not caught here and reach
            // the caller.
            httpWebRequest.Timeout = 3000;
            using (Stream responseResult = httpWebRequest.GetResponse().GetResponseStream())
            {
                // OpenOrCreate with shared read/write access lets other readers open the file
                // while it is being written. Writing starts at offset 0.
                using (var fileStream = new FileStream(localPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    var reData = 1;

                    long read = 0;

                    // Stops at the end of the stream, when Read returns 0, or as soon as
                    // Globals.IsExit is set; in the second case a partial file is left behind.
                    while (reData > 0 && !Globals.IsExit)
                    {
                        reData = (responseResult.Read(sendData, 0, sendData.Length));
                        read += reData;
                        fileStream.Write(sendData, 0, reData);
                    }
                }
            }

            var requestEndTime = DateTime.Now;
            // Logs the start time, end time and duration in seconds, including when the loop was
            // cut short by IsExit.
            Common.SaveLog(string.Format("Request \tStartTime:{0},\tEndTime:{1},\tTimeLength:{2}\tUrl:{3}", requestStartTime.ToString("yyyy-MM-dd HH:mm:ss fff"), requestEndTime.ToString("yyyy-MM-dd HH:mm:ss fff"), (requestEndTime - requestStartTime).TotalSeconds, Uri));

        }
    }
}
