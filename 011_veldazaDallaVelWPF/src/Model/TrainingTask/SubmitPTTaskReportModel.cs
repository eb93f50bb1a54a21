using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.TrainingTask
{
    /// <summary>
    /// 提交或保存项目训练报告对象
    /// </summary>
    public class SubmitPTTaskReportModel
    {
        /// <summary>
        /// 项目训练Id
        /// </summary>
        public int PTTaskId { get; set; }

        /// <summary>
        /// 项目训练-报告数据Id
        /// </summary>
        public int PTReportId { get; set; }

        /// <summary>
        /// 个人报告分数
        /// </summary>
        public decimal UserScore { get; set; }

        /// <summary>
        /// 是否为保存提交报告 true提交
        /// </summary>
        public bool IsSubmit { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 项目训练报告是否需要评分 0-不需要评分 1-需要评分
        /// </summary>
        public bool IsNeedGrade { get; set; }

        /// <summary>
        /// 学生项目训练报告提交或者保存集合
        /// </summary>
        public List<PTReportUserRecordModel> PTReportUserRecords { get; set; }

    }

    /// <summary>
    /// 提交或保存项目训练报告对象--学生项目训练报告提交或者保存对象集合
    /// </summary>
    public class PTReportUserRecordModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 项目训练-报告数据Id
        /// </summary>
        public int PTReportId { get; set; }

        /// <summary>
        /// 项目训练-报告数据试题Id
        /// </summary>
        public int PTQuestionId { get; set; }

        /// <summary>
        /// 答题类型
        /// </summary>
        public CubeQuestionPatternEnum Pattern { get; set; }

        /// <summary>
        /// 用户选择答案Id（单选和判断）
        /// </summary>
        public int? QuestionAnswerOptionId { get; set; }

        /// <summary>
        /// 用户填写答案
        /// </summary>
        public string TextAnswer { get; set; }

        /// <summary>
        /// 判断题学生答案
        /// </summary>
        public bool? JudgeAnswer { get; set; }

        /// <summary>
        /// 分数
        /// </summary>
        public decimal Score { get; set; }

        /// <summary>
        /// 是否正确
        /// </summary>
        public bool IsRight { get; set; }
    }

    /// <summary>
    /// 更新项目训练的结束时间入参实体类
    /// </summary>
    public class UpdatePTTaskEndDateInput
    {
        /// <summary>
        /// 项目训练Id
        /// </summary>
        public int PTTaskId { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// 项目训练获取工位列表---UI层--名义子对象
    /// </summary>
    public class PTTaskGroupDto
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 组别名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 工位Id
        /// </summary>
        public int? PTWorkplaceId { get; set; }
    }

    /// <summary>
    /// 项目训练保存学生评分入参实体类
    /// </summary>
    public class StuEvaluateInput
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        public long StuId { get; set; }

        /// <summary>
        /// 项目训练Id
        /// </summary>
        public int PTTaskId { get; set; }

        /// <summary>
        /// 学生个人分
        /// </summary>
        public decimal PTScore { get; set; }

        /// <summary>
        /// 教师评价
        /// </summary>
        public string PTComment { get; set; }
    }
}
