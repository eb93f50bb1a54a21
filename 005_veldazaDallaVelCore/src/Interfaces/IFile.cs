namespace veldaza.DallaVel.Core.Interfaces
{
    /// <summary>
    /// 表示文件
    /// </summary>
    public interface IFile
    {
        /// <summary>
        /// 文件Id
        /// </summary>
        long FileId { get; }

        /// <summary>
        /// 文件类型
        /// </summary>
        FileTypeEnum FileType { get; }
    }
}
