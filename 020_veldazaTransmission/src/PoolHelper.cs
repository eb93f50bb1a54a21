using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Threading;
using ssk.Serializer;

namespace veldaza.Transmission
{
    /// <summary>What the two pools share: their list files, and running list changes on the thread that initialized them.</summary>
    internal static class PoolHelper
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// %APPDATA%\{AppFolder}\{Cache}\name (appSettings), where the teacher client's offline export
        /// reads the finished downloads.
        /// </summary>
        private static string PathOf(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ConfigurationManager.AppSettings["AppFolder"], ConfigurationManager.AppSettings["Cache"], name);
        }

        public static void Save<T>(string name, ObservableCollection<T> list)
        {
            lock (fileLock)
            {
                string path = PathOf(name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, Binary.BinarySerialize(list));
            }
        }

        public static void Load<T>(string name, ObservableCollection<T> list)
        {
            list.Clear();
            lock (fileLock)
            {
                string path = PathOf(name);
                if (File.Exists(path))
                    foreach (T item in (IEnumerable<T>)Binary.BinaryDeserialize(File.ReadAllBytes(path)))
                        list.Add(item);
            }
        }

        /// <summary>
        /// Runs action on the thread of context (the UI thread that initialized the pool, whose lists
        /// the screens show), or at once when there is none.
        /// </summary>
        public static void Run(SynchronizationContext context, Action action)
        {
            if (context == null)
                action();
            else
                context.Send(state => action(), null);
        }
    }
}
