using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// UserIds has no default and may be null. IsJoin defaults to false when not set.
    /// </summary>
    public class CopyCourseModel
    {
        /// <summary>
        /// 课程ID
        /// </summary>
        public int CourseId { get; set; }
        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 课程封面图片
        /// </summary>
        public string CourseImg { get; set; }
        /// <summary>
        /// 课程介绍
        /// </summary>
        public string CourseExplain { get; set; }
        /// <summary>
        /// UserIds
        /// </summary>
        public IList<int> UserIds { get; set; }
        /// <summary>
        /// 是否加入组织班级空间
        /// </summary>
        public bool IsJoin { get; set; }
    }
}
