using Newtonsoft.Json;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 课程包导入资源目录或者资源实体
    /// </summary>
    public class CloudResOrDirsImportCourseInput
    {
        /// <summary>
        /// 云资源目录或者资源集合
        /// </summary>
        public List<CloudResOrDir> CloudResOrDirs { get; set; }
        /// <summary>
        /// 课程包目录ID
        /// </summary>
        public int ParentDirId { get; set; }
    }
}
