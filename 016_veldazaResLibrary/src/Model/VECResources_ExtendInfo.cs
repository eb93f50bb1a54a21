namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// 资料课件的扩展信息
    /// </summary>
    public class VECResources_ExtendInfo : BaseInfo
    {
        /// <summary>
        /// 对应VECResources表的ID
        /// </summary>
        public int ResourcesId { get; set; }
        /// <summary>
        /// 点击量
        /// </summary>
        public int Click { get; set; }
        /// <summary>
        /// 下载次数
        /// </summary>
        public int DownloadNum { get; set; }
    }
}
