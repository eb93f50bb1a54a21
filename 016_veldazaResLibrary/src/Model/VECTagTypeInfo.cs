namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// Tag type that VECTagInfo entries refer to through TagTypeId.
    /// </summary>
    public class VECTagTypeInfo:BaseInfo
    {
        /// <summary>
        /// 类型名称
        /// </summary>
        public string Name { get; set;}
        /// <summary>
        /// true:仅专业id相关的标签；fasle:不限制专业标签
        /// </summary>
        public bool IsBelongMajory { get; set; }
    }
}
