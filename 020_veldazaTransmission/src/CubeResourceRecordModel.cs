using System;

namespace veldaza.Transmission
{
    /// <summary>The platform's record of an uploaded file (InsertCubeResourceRecord), which the caller fills from its upload.</summary>
    [Serializable]
    public class CubeResourceRecordModel
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string Hash { get; set; }
        public long Size { get; set; }
        public string Url { get; set; }
    }
}
