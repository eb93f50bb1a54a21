using System;

namespace veldaza.DallaVel.Core.Interfaces
{
    /// <summary>
    /// 表示本地磁盘文件
    /// </summary>
    public interface ILocalDiskFile : IDiskFile
    {
        /// <summary>
        /// 完成时间
        /// </summary>
        DateTime CompletedTime { get; }
    }
}
