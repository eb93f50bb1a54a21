using Newtonsoft.Json;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CourseSpace
{
    /// <summary>
    /// 课程空间导入资源目录或者资源实体
    /// </summary>
    public class CloudResOrDirsImportSpaceInput
    {
        /// <summary>
        /// 云资源目录或者资源集合
        /// </summary>
        public List<CloudResOrDir> CloudResOrDirs { get; set; }
        /// <summary>
        /// 课程目录ID
        /// </summary>
        public int ParentDirId { get; set; }
    }
}
