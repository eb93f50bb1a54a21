using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.TrainingTask
{
    /// <summary>
    /// 能力评价-项目训练-学生实际训练情况-UI层名义子类
    /// </summary>
    public class GetPTTaskStuResultOutput
    {
        /// <summary>
        /// 项目训练Id
        /// </summary>
        public int PTTaskId { get; set; }

        /// <summary>
        /// 项目训练名称
        /// </summary>
        public string PTTaskName { get; set; }

        /// <summary>
        /// 课程Id
        /// </summary>
        public int CourseId { get; set; }

        /// <summary>
        /// 项目训练分组方式
        /// </summary>
        public PTGroupTypeEnum PTGroupType { get; set; }

        /// <summary>
        /// 项目训练结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 组员人数限制
        /// </summary>
        public int GroupLimitCount { get; set; }

        /// <summary>
        /// 报告提交比例
        /// </summary>
        public int PTReportRate { get; set; }

        /// <summary>
        /// 完成数(报告提交数)
        /// </summary>
        public int PTProcessRate { get; set; }

        /// <summary>
        /// 未完成数(未提交报告数)
        /// </summary>
        public int PTTaskReportSubmitCount { get; set; }

        /// <summary>
        /// 教师已评价数
        /// </summary>
        public int PTTaskCommentCount { get; set; }

        /// <summary>
        /// 学生人数
        /// </summary>
        public int StuCount { get; set; }

        /// <summary>
        /// 资源平均查看率
        /// </summary>
        public decimal PTTaskResViewRate { get; set; }

        /// <summary>
        /// 学生明细
        /// </summary>
        public List<PTTaskStuDetail> PTTaskStuDetails { get; set; }

        /// <summary>
        /// 项目训练状态
        /// </summary>
        public CubeStatusEnum CubeStatus { get; set; } = CubeStatusEnum.未开始;
    }

    /// <summary>
    /// One student's row in the training result list. The *Content properties are read-only text
    /// computed from the raw fields on every read and raise no change notification, so the raw
    /// fields must be set before the row is bound.
    /// </summary>
    public class PTTaskStuDetail
    {
        /// <summary>
        /// 学生用户Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 学生姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 学号
        /// </summary>
        public string StudentNumber { get; set; }

        /// <summary>
        /// 学生所属组
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 工位
        /// </summary>
        public string Workplace { get; set; }

        /// <summary>
        /// 教师可列配置
        /// </summary>
        public bool IsGroupCloumn { get; set; } = true;

        /// <summary>
        /// 资源平均查看率
        /// </summary>
        public decimal ResViewRate { get; set; }

        /// <summary>
        /// 项目训练报告状态
        /// </summary>
        public PTReportStateEnum PTReportState { get; set; }

        /// <summary>
        /// 是否签到
        /// </summary>
        public bool IsSign { get; set; }

        /// <summary>
        /// 教师是否评价
        /// </summary>
        public bool IsTeachComment { get; set; }

        /// <summary>
        /// 是否提交过报告
        /// </summary>
        public bool IsReportSubmit { get; set; }

        /// <summary>
        /// 最大分
        /// </summary>
        public decimal PTTotalScore { get; set; }

        /// <summary>
        /// 资源平均查看率
        /// </summary>
        public string ResViewContent
        {
            get
            {
                // ResViewRate is a fraction, so it is scaled by 100 and shown with two decimals:
                // 0.4567 becomes "45.67%". The decimal separator follows the current culture.
                return string.Format("{0}%", (ResViewRate * 100).ToString("0.00"));
            }
        }

        /// <summary>
        /// 是否签到
        /// </summary>
        public string IsSignContent
        {
            get
            {
                // Only the two fixed labels are produced; there is no third state for unknown
                // sign-in.
                return IsSign ? "已签到" : "未签到";
            }
        }

        /// <summary>
        /// 报告状态
        /// </summary>
        public string ReportStateContent
        {
            get
            {
                // This initial value is also the result for any state not listed below, including
                // values outside the enum.
                string res = "未提交";
                switch (PTReportState)
                {
                    case PTReportStateEnum.UnReply:
                        res = "未提交";
                        break;
                    // A saved but unsubmitted draft gets the same label as no reply at all.
                    case PTReportStateEnum.Save:
                        res = "未提交";
                        break;
                    case PTReportStateEnum.Submit:
                        res = "已提交";
                        break;
                    case PTReportStateEnum.SubmitNotGraded:
                        res = "待评分";
                        break;
                    case PTReportStateEnum.SubmitGraded:
                        res = "已评分";
                        break;
                    // An image-only submission gets the same label as a normal submission.
                    case PTReportStateEnum.SubmitIMG:
                        res = "已提交";
                        break;
                    default:
                        break;
                }
                return res;
            }
        }

        /// <summary>
        /// 是否教师评价
        /// </summary>
        public string TeachCommentContent
        {
            get
            {
                // The score is shown, with one decimal, only once the teacher has commented: 87.26
                // shows as "87.3". Until then PTTotalScore is ignored even when it is not zero.
                return IsTeachComment ? PTTotalScore.ToString("0.0") : "未评分";
            }
        }
    }
}
