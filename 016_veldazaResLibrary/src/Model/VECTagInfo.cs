using System.Collections.ObjectModel;

namespace veldaza.ResLibrary.Model
{
    /// <summary>
    /// 专业标签模型
    /// </summary>
    public class VECTagInfo:BaseInfo
    {
        /// <summary>
        /// 标签的名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 专业ID
        /// </summary>
        public int MajorId { get; set; }
        /// <summary>
        /// 专业标签类型ID
        /// </summary>
        public int TagTypeId { get; set; }
        /// <summary>
        /// 包含的资料课件
        /// </summary>
        public ObservableCollection<VECResourcesInfo> ResourceList { get; set; }
    }
}
