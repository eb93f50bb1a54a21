using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest
{
    /// <summary>
    /// 提交至服务器的实体
    /// </summary>
    public class SubmitAutoQuestionBankInput
    {
        /// <summary>
        /// 任务类型
        /// </summary>
        public int TaskType { get; set; }

        /// <summary>
        /// 课程Id
        /// </summary>
        public int CourseId { get; set; }

        /// <summary>
        /// 试卷分类Id
        /// </summary>
        public int DirId { get; set; }

        /// <summary>
        /// 时间限制（单位：分钟）
        /// </summary>
        public int TimeLimit { get; set; }

        /// <summary>
        /// 匿名回答
        /// </summary>
        public int Anony { get; set; }

        /// <summary>
        /// 查看答案
        /// </summary>
        public int ViewAnswer { get; set; }

        /// <summary>
        /// 是否允许重新答题
        /// </summary>
        public int AllowRedo { get; set; }

        /// <summary>
        /// 此次练习总分
        /// </summary>
        public double TotalScore { get; set; }

        /// <summary>
        /// 是否乱序
        /// </summary>
        public int IsDisorder { get; set; }

        /// <summary>
        /// 练习名称
        /// </summary>
        public string QuestionTitle { get; set; }

        /// <summary>
        /// 条目
        /// </summary>
        public List<AutoQuestionBankItem> AutoQuestionBankItems { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SubmitAutoQuestionBankInput()
        {
            // Items start as an empty list, so chosen questions can be appended right away.
            // TotalScore is a separate property and is not summed from these items here. The yes
            // or no options, such as Anony, AllowRedo and IsDisorder, are carried as ints.
            AutoQuestionBankItems = new List<AutoQuestionBankItem>();
        }
    }
}
