using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //批量粘贴资源
    public class PasteResourcesModel
    {
        /// <summary>
        /// 目标文件夹Id 课程包资源
        /// </summary>
        public int CoursePackageDirId { get; set; }

        /// <summary>
        /// 资源集合
        /// </summary>
        public List<CopyResourceModel> ResourseLists { get; set; }
    }
  
}
