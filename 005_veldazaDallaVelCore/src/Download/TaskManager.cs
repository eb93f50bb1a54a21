using System.Collections.Generic;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.Core.Download
{
    /// <summary>
    /// 下载任务管理: the downloads of training tools into calnorex\Data\Download\CODE.
    /// </summary>
    public class TaskManager
    {
        /// <summary>The tools whose download has completed, kept as a local cache file.</summary>
        private const string CompletedFile = "Downloaded.json";
        private static readonly object locker = new object();
        private static TaskManager instance;

        public static TaskManager Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                        instance = new TaskManager();
                }
                return instance;
            }
        }

        /// <summary>The training tools downloaded and unpacked on this machine.</summary>
        public List<UserVbDes> GetCompletedUserVbDes()
        {
            return LocalFile.Read<List<UserVbDes>>(CompletedFile) ?? new List<UserVbDes>();
        }
    }
}
