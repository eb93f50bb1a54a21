namespace veldaza.DallaVel.Core.Events
{
    /// <summary>
    /// 下载状态改变事件参数
    /// </summary>
    public class DownloadStateChangedEventArgs : EventArgsBase
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public long FileId { get; }

        /// <summary>
        /// 原有下载状态
        /// </summary>
        public DownloadStateEnum OldState { get; }

        /// <summary>
        /// 当下载状态
        /// </summary>
        public DownloadStateEnum NewState { get; }

        /// <summary>
        /// 构造一个下载状态改变事件参数对象实例
        /// </summary>
        /// <param name="fileId">文件ID</param>
        /// <param name="oldState">原状态</param>
        /// <param name="newState">新状态</param>
        public DownloadStateChangedEventArgs(long fileId, DownloadStateEnum oldState, DownloadStateEnum newState)
        {
            // Both states are carried so handlers can react to the exact transition. The inherited
            // Timestamp is the moment this object was created.
            this.FileId = fileId;
            this.OldState = oldState;
            this.NewState = newState;
        }
    }
}
