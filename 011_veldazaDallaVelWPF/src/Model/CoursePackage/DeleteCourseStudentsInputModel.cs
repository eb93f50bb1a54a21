using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 删除课程学生集合输入实体
    /// </summary>
    public class DeleteCourseStudentsInputModel
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public int CourseId { get; set; }
        /// <summary>
        /// 学生Id集合
        /// </summary>
        public List<long> StudentIds { get; set; }
    }
}
