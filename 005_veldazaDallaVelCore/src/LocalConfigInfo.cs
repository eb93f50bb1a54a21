/*
 * Provides one shared set of download settings: the target folder under Globals.UserDataPath, the
 * number of parallel tasks and a speed limit. A lazily created singleton is reached through
 * Instance, which takes a lock on every access, so concurrent first calls still create only one
 * object.
 */
using veldaza.DallaVel.Core.Interfaces;

namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// 本地配置信息类
    /// 采用单例模式
    /// </summary>
    public class LocalConfigInfo : ILocalConfigInfo
    {
        /// <summary>
        /// 静态锁定并发访问
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// 文件下载保存路径
        /// </summary>
        public string DownloadDirectory { get; set; } = Globals.UserDataPath + "\\Data\\Download\\";

        /// <summary>
        /// 并发任务个数
        /// </summary>
        public int ParallelTaskNumber { get; set; } = 5;

        /// <summary>
        /// 最大下载速度
        /// 默认前期不限制资源下载速度 
        /// 将此值默认设定为1 KB/s
        /// </summary>
        public int SpeedLimit { get; set; } = 1;

        /// <summary>
        /// Stays null until the first Instance call, and is written only inside the lock.
        /// </summary>
        private static LocalConfigInfo localConfigInfo = null;

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private LocalConfigInfo()

        {
            // Sets the same value the property initializer already gave, so SpeedLimit starts at 1
            // either way.
            this.SpeedLimit = 1;
        }

        /// <summary>
        /// 定义一个静态方法供外部返回唯一实例
        /// </summary>
        public static LocalConfigInfo Instance
        {
            get
            {
                // The lock is taken on every read, not only on creation, which serializes every
                // caller that reads Instance.
                lock (locker)
                {
                    if (localConfigInfo == null)
                    {
                        localConfigInfo = new LocalConfigInfo();
                    }
                }

                return localConfigInfo;

            }
        }

        public void Save()
        {

        }
    }
}
