namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 实训模式: how a Unity training program runs a task (the Mode of its init message).
    /// </summary>
    public enum UnityModeEnum
    {
        /// <summary>教学演示: the teacher shows the task; no record is kept.</summary>
        Teaching = 0,
        /// <summary>练习</summary>
        Practice = 1,
        /// <summary>考核</summary>
        Exam = 2,
    }

    /// <summary>
    /// 用户角色, as Globals.RoleType holds it.
    /// </summary>
    public enum UserRoleEnum
    {
        Teacher = 1,
        Student = 2,
    }

    /// <summary>
    /// 考核状态（0-未发布，1-正在考试，2-考试结束）
    /// </summary>
    public enum ExamStatusEnum
    {
        UNPUBLISHED = 0,
        ONGOING = 1,
        FINISH = 2,
    }

    /// <summary>
    /// 课程详情页: what a course's page shows ("ShowRecord", "ShowExamRecord", "ShowStuRecord").
    /// </summary>
    public enum CourseDetailEnum
    {
        /// <summary>任务列表</summary>
        TaskList = 1,
        /// <summary>学员成绩</summary>
        StudentRecord = 2,
    }

    /// <summary>
    /// 成绩导航: whose records a "NavigationControl" entry opens (Navigation.Type).
    /// </summary>
    public enum NavigationEnum
    {
        /// <summary>练习成绩</summary>
        ExecRecord = 1,
        /// <summary>考核成绩</summary>
        ExamRecord = 2,
    }
}
