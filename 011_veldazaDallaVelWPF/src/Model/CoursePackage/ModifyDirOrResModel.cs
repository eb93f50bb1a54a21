namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //课程包修改文件夹或资源
    public class ModifyDirOrResModel
    {
        /// <summary>
        /// 文件夹或资源Id
        /// </summary>
        public int DirOrResId { get; set; }
        /// <summary>
        /// 文件夹或资源类型
        /// </summary>
        public int DirOrResType { get; set; }
        /// <summary>
        /// 新名称 文件夹或资源名称
        /// </summary>
        public string NewName { get; set; }
        /// <summary>
        /// 父文件夹Id 课程包文件夹Id
        /// </summary>
        public int ParentId { get; set; }
    }
}
