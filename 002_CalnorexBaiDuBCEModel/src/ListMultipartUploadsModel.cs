using System.Collections.Generic;
using Newtonsoft.Json;
using Calnorex.BaiDuBCE;

namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// 文件片段模型
    /// </summary>
    public class ListMultipartUploadsModel
    {
        /// <summary>
        ///  Bucket名称
        /// </summary>
        public string bucket { get; set; }
        /// <summary>
        ///  分页标记
        /// </summary>
        public string keyMarker { get; set; }
        /// <summary>
        /// 下页分页标记
        /// </summary>
        public string nextKeyMarker { get; set; }
        /// <summary>
        /// 最大数量
        /// </summary>
        public int maxUploads { get; set; }
        /// <summary>
        /// 是否不全
        /// </summary>
        public bool isTruncated { get; set; }
        /// <summary>
        /// Stays null when the response has no uploads field, because JsonConvert leaves absent
        /// members at their defaults.
        /// </summary>
        public IList<UploadsModel> uploads { get; set; }
    }
    /// <summary>
    /// One unfinished multipart upload. Its key and uploadId are the two values
    /// AbortMultipartUpload takes.
    /// </summary>
    public class UploadsModel{
        /// <summary>
        /// 路径
        /// </summary>
       public string key { get; set; }
       /// <summary>
       /// 文件片段ID
       /// </summary>
       public string uploadId { get; set; }
       public OwnerModel owner { get; set; }
    }
    public class OwnerModel
    {
        /// <summary>
        /// id
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string displayName { get; set; }

    }
}
