namespace veldaza.DallaVel.Core.Interfaces
{
    /// <summary>
    /// 表示磁盘上的文件
    /// </summary>
    public interface IDiskFile : IFile
    {
        /// <summary>
        /// 文件目录
        /// </summary>
        FileLocation FilePath { get; }

        /// <summary>
        /// 文件大小
        /// </summary>
        long FileSize { get; }
    }
}
