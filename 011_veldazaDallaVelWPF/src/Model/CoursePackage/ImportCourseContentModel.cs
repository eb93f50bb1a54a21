using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 导入课程包内的内容
    /// </summary>
    public class ImportCourseContentModel
    {
        /// <summary>
        /// 课程内容类型
        /// </summary>
        public CourseContentEnum ContentType { get; set; }
        /// <summary>
        /// 课程包数据
        /// </summary>
        public ImportDirectoryModel CoursePackage { get; set; }
        /// <summary>
        /// 项目包
        /// </summary>
        public List<ImportDirectoryModel> ProjectPackageList { get; set; }
    }
    /// <summary>
    /// 课程包 包含 资源包课程包,项目包
    /// 资源包
    /// 项目包
    /// </summary>
    public class ImportDirectoryModel
    {
        /// <summary>
        /// 课程包中子目录ID
        /// 资源包中子目录ID
        /// 项目包中目录Id
        /// 
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 课程包中子目录Name
        /// 资源包中子目录Name
        /// 项目包中目录Name
        /// </summary>
        public string Name { get; set; }
    }
}
