/*
 * Writes log lines to dated text files in a logs folder beside the executable, without making
 * callers wait on disk. LogError and LogInfo only add a prefixed message to a shared queue. A
 * background thread, started by the static constructor, empties that queue in batches and appends
 * each batch to the current file. The file is chosen again for every batch, so writing moves to a
 * numbered file once the current one reaches fileSize.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace AutoUpdate.Util
{
    public class LogUtil
    {
        public static object _lock = new object();

        public static string path = Application.StartupPath + "\\logs";

        /// <summary>
        /// 10485760 bytes is 10 MiB. A file whose length is at or above this value is passed over
        /// when choosing where to write.
        /// </summary>
        public static int fileSize = 10485760;

        static ConcurrentQueue<Tuple<String, String>> msgQueue = new ConcurrentQueue<Tuple<String, String>>();

        static LogUtil()
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        int i = 0;
                        List<string> list = new List<string>();
                        Tuple<String, String> item = null;
                        // Takes at most 10000 messages per pass. Because i++ is checked before
                        // TryDequeue, the loop stops taking messages as soon as i reaches 10000.
                        while (i++ < 10000 && msgQueue.TryDequeue(out item))
                        {
                            // PadLeft(8) pads the prefix to at least eight characters. Both
                            // prefixes are already eight characters long, so the text stays
                            // aligned.
                            list.Add(item.Item1.PadLeft(8) + item.Item2);
                        }
                        if (list.Count > 0)
                        {
                            WriteFile(list, CreateLogPath());
                        }
                        // The 1 ms sleep between passes keeps the loop from spinning at full speed
                        // when the queue is empty.
                        System.Threading.Thread.Sleep(1);
                    }
                }
                catch { }
            })
            { IsBackground = true }.Start();
        }

        private static void WriteFile(List<string> list, string path)
        {
            try
            {
                //文件夹不存在则创建
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                }
                //文件不存在则创建
                if (!File.Exists(path))
                {
                    using (var fs1 = new FileStream(path, FileMode.Create))
                    {
                        fs1.Close();
                    }
                }
                using (FileStream fs = new FileStream(path, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        list.ForEach(item =>
                        {
                            // The timestamp is taken when the batch is written, not when the
                            // message was queued.
                            var text = string.Format("{0} {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), item);
                            sw.WriteLine(text);
                        });
                        sw.Flush();
                    }
                    fs.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// 创建日志文件路径
        /// </summary>
        private static string CreateLogPath()
        {
            int i = 0;
            string logPath;
            // keepLooking stays true while the candidate file exists and is at least fileSize long.
            bool keepLooking = true;
            do
            {
                i++;
                // The first name tried has no suffix and later ones add _2, _3 and so on. If the
                // day's first file is full but the _2 file is not, the result ends in _2.txt.
                logPath = System.IO.Path.Combine(path, "Log" + DateTime.Now.ToString("yyyyMMdd") + (i == 1 ? "" : "_" + i.ToString()) + ".txt");
                if (File.Exists(logPath))
                {
                    //文件存在时判断文件大小
                    var fi = new FileInfo(logPath);
                    //文件小于设置大小时使用，否则继续查寻
                    if (fi.Length < fileSize)
                    {
                        keepLooking = false;
                    }
                }
                else
                {
                    keepLooking = false;
                }
            } while (keepLooking);
            return logPath;
        }

        /// <summary>
        /// 记录错误
        /// </summary>
        public static void LogError(string log)
        {
            // Only queues the message. It reaches the disk on a later pass of the background
            // thread.
            msgQueue.Enqueue(new Tuple<string, string>("[Error] ", log));
        }

        /// <summary>
        /// 记录消息
        /// </summary>
        public static void LogInfo(string log)
        {
            msgQueue.Enqueue(new Tuple<string, string>("[Info]  ", log));
        }
    }
}
