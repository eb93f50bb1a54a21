using System;
using System.IO;
using System.Windows.Media.Imaging;
using veldaza.DallaVel.Core.Helper;
using veldaza.DallaVel.Core.Interfaces;

namespace veldaza.DallaVel.Core.Download
{
    /// <summary>
    /// 本地磁盘文件: a training tool's download on this machine, at path (the file while it
    /// downloads, the folder it is unpacked into once finished).
    /// </summary>
    public class LocalDiskFile : ILocalDiskFile
    {
        private readonly string thumbnail;

        public LocalDiskFile(long fileId, string path, string fileName, string thumbnail, FileTypeEnum fileType, long fileSize, DateTime completedTime, string version)
        {
            FileId = fileId;
            FilePath = new FileLocation(Path.GetDirectoryName(path), Path.GetFileName(path));
            FileName = fileName;
            this.thumbnail = thumbnail ?? "";
            FileType = fileType;
            FileSize = fileSize;
            CompletedTime = completedTime;
            Version = version;
        }

        public long FileId { get; }
        public string FileName { get; }
        public FileLocation FilePath { get; }
        public long FileSize { get; }
        public FileTypeEnum FileType { get; }
        public DateTime CompletedTime { get; }
        /// <summary>The tool's version (vbVer).</summary>
        public string Version { get; }

        /// <summary>The thumbnail cached under Data\Cache\img by the name after the last '/' of its address, or the placeholder.</summary>
        public BitmapImage FileThum => ImageHelper.GetUnityBitmapImage(thumbnail.Substring(thumbnail.LastIndexOf('/') + 1));
    }
}
