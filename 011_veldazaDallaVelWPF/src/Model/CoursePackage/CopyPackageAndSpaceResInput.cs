namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 将课程包资源目录或者资源复制到课程空间
    /// </summary>
    public class CopyPackageAndSpaceResInput
    {
        /// <summary>
        /// 课程包目录Id
        /// </summary>
        public int PackageDirId { get; set; }
        /// <summary>
        /// 课程空间目录Id
        /// </summary>
        public int SpaceDirId { get; set; }
        /// <summary>
        ///目录或者资源ID 
        /// </summary>
        public int DirOrResId { get; set; }
        /// <summary>
        /// 目录或者课程类型 1目录 2资源
        /// </summary>
        public int DirOrResType { get; set; }
    }
}
