
/*
 * Extends StudentModel with the id and name of the group a student is in; GroupID is nullable.
 */
namespace veldaza.DallaVel.WPF.Model.CoursePackage.Student
{
    public class CourseStudentModel : StudentModel
    {
        /// <summary>
        /// 学生所属的小组ID
        /// </summary>
        public int? GroupID { get; set; }
        /// <summary>
        /// 学生所属的小组名称
        /// </summary>
        public string GroupName { get; set; }
    }


}
