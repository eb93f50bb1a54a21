namespace Calnorex.BaiDuBCE.Model
{
    /// <summary>
    /// Size is a string, so parse it before doing arithmetic.
    /// </summary>
    public class ObjectMetaModel
    {
        /// <summary>
        /// ETAG
        /// </summary>
        public string ETag { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string Size { get; set; }
    }
}
