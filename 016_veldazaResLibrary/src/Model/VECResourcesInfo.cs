using System;

namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// 资料课件: a resource of the library as the platform keeps it (VECResources), sent with
    /// api/DallaVel/AddVECResources when it is uploaded.
    /// </summary>
    [Serializable]
    public class VECResourcesInfo : BaseInfo
    {
        public string Name { get; set; }

        /// <summary>The file extension with its dot, e.g. ".mp4".</summary>
        public string Type { get; set; }

        public string ResType { get; set; }

        public string ShortIntroduction { get; set; }

        /// <summary>The name of the file in object storage.</summary>
        public string FileName { get; set; }

        public int Size { get; set; }

        public int MajorId { get; set; }

        public int MajorId2 { get; set; }

        public string FileAttr { get; set; }

        /// <summary>课件分类（1免费，2众筹）</summary>
        public int PaidBy { get; set; }

        public decimal Price { get; set; }

        public DateTime CreateTime { get; set; }

        public int Creator { get; set; }

        public int UploadState { get; set; }

        public int TaskId { get; set; }

        public DateTime UpdateTime { get; set; }

        public bool IsDel { get; set; }

        public bool IsPublish { get; set; }

        public int EnterpriseId { get; set; }

        public string PicturePath { get; set; }

        /// <summary>The key of the file in object storage (before upload: the local file).</summary>
        public string ServerPath { get; set; }

        public string HttpPath { get; set; }

        /// <summary>The object's address in object storage, set when it is uploaded.</summary>
        public string Url { get; set; }

        public SourceStatus sourcestaus { get; set; }
    }
}
