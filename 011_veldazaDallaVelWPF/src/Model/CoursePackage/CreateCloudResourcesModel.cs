namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 系统资源复制到课程包
    /// </summary>
    public class CreateCloudResourcesModel
    {
        /// <summary>
        /// 课程包目录的ID
        /// </summary>
        public int CoursePackageDirId { get; set; }
        /// <summary>
        /// 系统资源ID
        /// </summary>
        public int VecResourceId { get; set; }
    }
}
