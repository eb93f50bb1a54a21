namespace veldaza.Communication.Services.Model
{
    /// <summary>
    /// 添加标签分类
    /// </summary>
    public class AddTagTypeInputModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 专业
        /// </summary>
        public int MajorId { get; set; }

        /// <summary>
        /// 企业
        /// </summary>
        public int EnterpriseId { get; set; }
    }
}
