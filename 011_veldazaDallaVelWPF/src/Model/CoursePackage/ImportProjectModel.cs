namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //教学资源-导入项目
    public class ImportProjectModel
    {
        /// <summary>
        /// 工程旧资源Id
        /// </summary>
        public int OldPackageId { get; set; }
        /// <summary>
        /// 项目Id
        /// </summary>
        public int ProjectId { get; set; }
        /// <summary>
        /// 新课程ID
        /// </summary>
        public int NewCourseId { get; set; }
    }
}
