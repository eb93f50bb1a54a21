/*
 * Holds where a file lies: its folder and its full path, both fixed when the object is built.
 */
using System.IO;

namespace veldaza.DallaVel.Core
{
    /// <summary>
    /// 文件位置
    /// </summary>
    public class FileLocation
    {
        public FileLocation(string folderPath, string fileName)
        {
            FolderPath = folderPath;
            // Path.Combine adds a separator only when needed, so "C:\Data" and "A.zip" give
            // "C:\Data\A.zip".
            FullPath = Path.Combine(folderPath, fileName);
        }

        /// <summary>
        /// 文件所在目录
        /// </summary>
        public string FolderPath { get; }

        /// <summary>
        /// 文件完整路径
        /// </summary>
        public string FullPath { get; }
    }
}
