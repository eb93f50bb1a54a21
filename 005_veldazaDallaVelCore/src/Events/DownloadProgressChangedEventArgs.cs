using veldaza.DallaVel.Core.Interfaces;

namespace veldaza.DallaVel.Core.Events
{
    /// <summary>
    /// 下载进度改变事件参数
    /// </summary>
    public class DownloadProgressChangedEventArgs : EventArgsBase
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public long FileId { get; }

        /// <summary>
        /// 当前下载进度
        /// </summary>
        public DataSize CurrentProgress { get; }

        /// <summary>
        /// 当前下载速度
        /// </summary>
        public DataSize CurrentSpeed { get; }


        /// <summary>
        /// 构造一个下载进度改变事件参数对象实例
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="currentProgress">当前下载进度</param>
        /// <param name="currentSpeed">当前下载速度</param>
        public DownloadProgressChangedEventArgs(long fileId, DataSize currentProgress, DataSize currentSpeed)
        {
            // Values are fixed at construction. The inherited Timestamp records when this object
            // was created, in local time.
            this.FileId = fileId;
            this.CurrentProgress = currentProgress;
            this.CurrentSpeed = currentSpeed;
        }
    }
}
