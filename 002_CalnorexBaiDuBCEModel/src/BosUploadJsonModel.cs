using System;


namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// bos 的json
    /// </summary>
    public class BosUploadJsonModel
    {
        /// <summary>
        /// 文件片段
        /// </summary>
        public BosUploadPartModel[] parts { get; set; }
    }
    /// <summary>
    /// Pairs a part number with that part's ETag.
    /// </summary>
    [Serializable]
    public class BosUploadPartModel
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int partNumber { get; set; }
        /// <summary>
        /// eTag
        /// </summary>
        public string eTag { get; set; }
    }
}
