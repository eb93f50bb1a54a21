namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// DirectoryType is a plain int; nothing here limits its range.
    /// </summary>
    public class AddChildProjectPackageModel
    {
        /// <summary>
        /// 课程包ID
        /// </summary>
        public int CoursePackageId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 课程目录类型
        /// </summary>
        public int DirectoryType { get; set; }
    }
}
