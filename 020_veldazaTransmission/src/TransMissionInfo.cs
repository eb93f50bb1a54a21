using System;

namespace veldaza.Transmission
{
    /// <summary>
    /// What a caller hands to a new DownloadModel or UploadModel: the item's id and name, the local
    /// file, the remote address, the platform's resource type and whether the resource is public,
    /// with the thumbnail, trial and log values the callers fill in.
    /// </summary>
    public class TransMissionInfo
    {
        public TransMissionInfo()
        {
        }

        public TransMissionInfo(int id, string name, string localPath, string url, string resType, bool isPublic)
        {
            Id = id;
            Name = name;
            LocalPath = localPath;
            Url = url;
            ResType = resType;
            IsPublic = isPublic;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string LocalPath { get; set; }
        public string Url { get; set; }
        public string ResType { get; set; }
        public bool IsPublic { get; set; }
        public string LocalThumbnail { get; set; }
        public bool IsTrial { get; set; }
        public DateTime EndDateTime { get; set; }
        public string OperationSystem { get; set; }
        public string SystemVersion { get; set; }
        public string ModuleName { get; set; }
        public string ObjectName { get; set; }
    }
}
