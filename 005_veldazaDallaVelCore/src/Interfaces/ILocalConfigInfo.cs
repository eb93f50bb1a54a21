namespace veldaza.DallaVel.Core.Interfaces
{
    /// <summary>
    /// 表示本地配置信息
    /// </summary>
    public interface ILocalConfigInfo
    {
        /// <summary>
        /// 获取或设置下载文件的目录
        /// </summary>
        string DownloadDirectory { get; set; }

        /// <summary>
        /// 获取或设置允许的并行任务数量
        /// </summary>
        int ParallelTaskNumber { get; set; }

        /// <summary>
        /// 获取或设置允许的最大网速
        /// </summary>
        int SpeedLimit { get; set; }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        void Save();
    }
}
