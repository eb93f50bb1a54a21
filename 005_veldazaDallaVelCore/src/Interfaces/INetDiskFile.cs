using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace veldaza.DallaVel.Core.Interfaces
{
    /// <summary>
    /// 表示网盘文件
    /// </summary>
    public interface INetDiskFile : IDiskFile
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        DateTime CreatedTime { get; }

        /// <summary>
        /// 修改时间
        /// </summary>
        DateTime MotifiedTime { get; }

        /// <summary>
        /// 删除文件
        /// </summary>
        Task<bool> DeleteAsync();

        /// <summary>
        /// 下载文件
        /// </summary>
        Task DownloadAsync();

        /// <summary>
        /// 获取子文件
        /// </summary>
        Task<IEnumerable<INetDiskFile>> GetChildrenAsync();

        /// <summary>
        /// 还原文件
        /// </summary>
        Task<bool> RestoreAsync();
    }
}
