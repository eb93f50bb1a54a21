using System;

namespace veldaza.DallaVel.Core.Events
{
    /// <summary>
    /// 事件参数基类
    /// </summary>
    public class EventArgsBase : EventArgs
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        public DateTime Timestamp { get; } = DateTime.Now;
    }
}
