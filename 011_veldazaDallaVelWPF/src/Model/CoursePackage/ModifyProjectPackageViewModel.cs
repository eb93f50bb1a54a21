namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //改变项目资源的是否可见状态
    public class ModifyProjectPackageViewModel
    {
        /// <summary>
        /// 文件夹Id
        /// </summary>
        public int CoursePackageDirId { get; set; }
        /// <summary>
        /// 是否可见
        /// </summary>
        public bool IsView { get; set; }
    }
}
