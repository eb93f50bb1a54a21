using Newtonsoft.Json;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 复制课程资源包照片
    /// </summary>
    public class CopyCourseResOutModel
    {
        /// <summary>
        /// 原ID
        /// </summary>
        public int OldId { get; set; }
        /// <summary>
        /// 新ID
        /// </summary>
        public int NewId { get; set; }
    }
}
