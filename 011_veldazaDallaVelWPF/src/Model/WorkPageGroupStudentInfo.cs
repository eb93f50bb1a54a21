/*
 * Carries one student's row in a grouped score listing: user id, real name, student number, score
 * and the name of the student's group.
 */
namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// 工作台分组分数学生信息
    /// </summary>
    public class WorkPageGroupStudentInfo
    {
        public long UserId { get; set; }

        ///<summary>真实姓名</summary>
        public string Username { get; set; }

        ///<summary>学号</summary>
        public string StuNumber { get; set; }

        ///<summary>得分</summary>
        public decimal Score { get; set; }

        ///<summary>分组名称</summary>
        public string GroupName { get; set; }
    }
}
