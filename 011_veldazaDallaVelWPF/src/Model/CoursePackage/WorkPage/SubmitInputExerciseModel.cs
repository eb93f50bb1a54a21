using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    /// <summary>
    /// Answers submitted for one exercise, one record per question.
    /// </summary>
    public class SubmitInputExerciseModel
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int CubeExerciseId { get; set; }

        /// <summary>
        /// 所有条目的记录
        /// </summary>
        public IList<CubeExerciseRecordModel> CubeExerciseRecordModels { get; set; }
    }

    /// <summary>
    /// One answer. The option and judge answer are nullable, so either can be left out for a
    /// question that does not use it.
    /// </summary>
    public class CubeExerciseRecordModel
    {
        /// <summary>
        /// 题目ID
        /// </summary>
        public int CubeQuestionId { get; set; }

        /// <summary>
        /// 选项ID
        /// </summary>
        public int? CubeQuestionOptionId { get; set; }

        /// <summary>
        /// 判断题回答
        /// </summary>
        public bool? JudgeAnswer { get; set; }

        /// <summary>
        /// 外键  cubeExerciseId
        /// </summary>
        public int exerciseId { get; set; }
    }

    /// <summary>
    /// Records is carried as a single string rather than a list of records, and Score is a decimal.
    /// </summary>
    public class CubeExerciseSubmitInput
    {
        /// <summary>
        /// 外键 课程Id
        /// </summary>
        public int CourseId { get; set; }

        /// <summary>
        /// 外键 个人问答Id
        /// </summary>
        public int CubeExerciseId { get; set; }

        /// <summary>
        /// 用户记录
        /// </summary>
        public string Records { get; set; }

        /// <summary>
        /// 得分百分比
        /// </summary>
        public decimal Score { get; set; }
    }

    /// <summary>
    /// Per-question result. userOptionIds is an array, so one question can carry several chosen
    /// options, and pattern is a plain int rather than the pattern enum.
    /// </summary>
    public class CubeQuetionSubmitInput
    {
        /// <summary>
        /// 题目Id
        /// </summary>
        public int cubeQuestionId { get; set; }

        /// <summary>
        /// 用户选项Id
        /// </summary>
        public int[] userOptionIds { get; set; }

        /// <summary>
        /// 题目类型
        /// </summary>
        public int pattern { get; set; }

        /// <summary>
        /// 判断题的答案
        /// </summary>
        public bool? userJudgeAnswer { get; set; }

        /// <summary>
        /// 用户得分
        /// </summary>
        public decimal userScore { get; set; }

        public bool IsRight { get; set; }
    }
}
