using System;

namespace veldaza.DallaVel.Core.Events
{
    /// <summary>
    /// 无效的下载状态切换异常异常类
    /// </summary>
    public class InvalidDownloadStateChangeException : Exception
    {
        /// <summary>
        /// 原下载状态
        /// </summary>
        public DownloadStateEnum OldState { get; }

        /// <summary>
        /// 新下载状态
        /// </summary>
        public DownloadStateEnum NewState { get; }

        /// <summary>
        /// 构造一个无效状态切换异常实例
        /// </summary>
        /// <param name="oldState">原状态</param>
        /// <param name="newState">新状态</param>
        /// <param name="message">异常描述信息</param>
        public InvalidDownloadStateChangeException(DownloadStateEnum oldState, DownloadStateEnum newState, string message) : base(message)
        {
            // Both states are kept so a catch block can tell which transition was refused. The
            // message goes to Exception unchanged.
            this.NewState = newState;
            this.OldState = oldState;
        }
    }
}
