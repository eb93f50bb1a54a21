using System;

namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// 下载状态
    /// </summary>
    [Flags]
    public enum DownloadStateEnum
    {
        /// <summary>
        /// 已创建
        /// </summary>
        Created = 0,

        /// <summary>
        /// 等待中
        /// </summary>
        Waiting = 1,

        /// <summary>
        /// 下载中
        /// </summary>
        Downloading = 2,

        /// <summary>
        /// 已暂停
        /// </summary>
        Paused = 4,

        /// <summary>
        /// 已完成
        /// </summary>
        Completed = 8,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled = 16,

        /// <summary>
        /// 出错
        /// </summary>
        Faulted = 32,

        /// <summary>
        /// 已释放
        /// </summary>
        Release = 64,

        /// <summary>
        /// The names the training centre reads for the same states.
        /// </summary>
        Download_Succeeded = Completed,
        Download_Failed = Faulted,
        Download_Paused = Paused,
    }
}
