namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// 资料课件对应的标签
    /// </summary>
    public class VECResources_Tag_MappingInfo : BaseInfo
    {
        /// <summary>
        /// 对应VECResources表的ID
        /// </summary>
        public int ResourceId { get; set; }
        /// <summary>
        /// 对应VEC_Tag表的ID
        /// </summary>
        public int TagId { get; set; }
    }
}
