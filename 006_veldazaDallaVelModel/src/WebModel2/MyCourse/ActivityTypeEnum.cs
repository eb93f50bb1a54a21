namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>
    /// 活动类型, sent to the server as its number and read back in each activity row. The callers
    /// name each kind three ways: the tabs of the activity page (Task, SignInRecord, Exam, Report),
    /// the tabs of a course (Task, Practice, Questionnaire, Homework, Sign) and the rows
    /// (TrainingTask, Sign, Exercises, Vote, Homework); the names of one kind share its number.
    /// Only "1 is sign-in" shows in the tree (the attendance list asks for type 1); the other
    /// numbers are this file's order, which the server stand-in follows.
    /// </summary>
    public enum ActivityTypeEnum
    {
        /// <summary>全部</summary>
        ActivityList = 0,
        /// <summary>签到</summary>
        Sign = 1,
        SignInRecord = 1,
        /// <summary>实训任务</summary>
        TrainingTask = 2,
        Task = 2,
        /// <summary>测试练习</summary>
        Exercises = 3,
        Exam = 3,
        Practice = 3,
        /// <summary>投票问卷</summary>
        Vote = 4,
        Questionnaire = 4,
        Report = 4,
        /// <summary>作业</summary>
        Homework = 5,
        exec = 6
    }
}
