using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 添加课程学生集合-批量添加
    /// </summary>
    public class UpdateCourseStudentInputModel
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public int CourseId { get; set; }
        /// <summary>
        /// 添加的学生集合
        /// </summary>
        public List<int> StudentIds { get; set; }
    }
}
