using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //上移下移目录
    public class UpDownDirectoryModel
    {
        /// <summary>
        /// 课程包文件夹Id List
        /// </summary>
        public List<int> PackageDirIds { get; set; }
    }
}
