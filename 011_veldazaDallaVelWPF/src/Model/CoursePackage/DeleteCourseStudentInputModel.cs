namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 删除课程学生
    /// </summary>
    public class DeleteCourseStudentInputModel
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public int CourseId { get; set; }
        /// <summary>
        /// 学生Id
        /// </summary>
        public int StudentId { get; set; }
    }
}
