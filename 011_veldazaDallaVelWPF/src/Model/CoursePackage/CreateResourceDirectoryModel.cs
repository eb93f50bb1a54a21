namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// DirectoryType is a plain int with no checks here; ParentId names the parent entry.
    /// </summary>
    public class CreateResourceDirectoryModel
    {
        /// <summary>
        /// 资源ID
        /// </summary>
        public int ParentId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 目录类型
        /// </summary>
        public int DirectoryType { get; set; }   
    }
}
