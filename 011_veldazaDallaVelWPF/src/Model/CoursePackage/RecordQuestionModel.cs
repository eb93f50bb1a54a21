using System;
using System.Collections.Generic;
using System.Linq;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 测试练习题目（客户端）
    /// </summary>
    public class RecordQuestionModel
    {
        /// <summary>
        /// 练习名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 练习总分
        /// </summary>
        public decimal TotalScore { get; set; }
        /// <summary>
        /// 测试列表
        /// </summary>
        public List<RecordQuestionList> Questions { get; set; }
    }

    /// <summary>
    /// UserSelectOptions and UserJudgeAnswer stay null when no answer was given; check before
    /// reading.
    /// </summary>
    public class RecordQuestionList
    {
        /// <summary>
        /// 题目Id
        /// </summary>
        public int QuesId { get; set; }
        /// <summary>
        /// 题目标题
        /// </summary>
        public string QuesTitle { get; set; }
        /// <summary>
        /// 题目分数
        /// </summary>
        public decimal Score { get; set; }
        /// <summary>
        /// 题目图片
        /// </summary>
        public string ImageUrls { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 题目类型  1-单选，2-多选，3-判断，4-填空，5-简答',
        /// </summary>
        public QuestionBank.CubeQuestionPatternEnum QuesType { get; set; }
        /// <summary>
        /// 判断题答案
        /// </summary>
        public bool? JudgeAnswer { get; set; }
        /// <summary>
        /// 题目选项
        /// </summary>
        public IEnumerable<RecordQuesOption> QuesOptions { get; set; }
        /// <summary>
        /// 学员选中选项 有值的代表学员答案，返回时会过滤，都为Null
        /// </summary>
        public List<int?> UserSelectOptions { get; set; }
        /// <summary>
        /// 学员判断码,,有值的代表学员答案，返回时会过滤，都为Null
        /// </summary>
        public bool? UserJudgeAnswer { get; set; }
        /// <summary>
        /// 题目答案正确与否
        /// </summary>
        public int UserAnswerResult { get; set; }
        /// <summary>
        /// 图片集合
        /// </summary>
        public List<string> ImageUrlList
        {
            // Builds a new list on every read and never returns null: null or "" gives an empty
            // list.
            get
            {
                if (!string.IsNullOrEmpty(ImageUrls))
                {
                    // "a.jpg,b.jpg" gives two items; a trailing comma adds an empty entry. Edits
                    // to the list are not saved back.
                    return ImageUrls.Split(',').ToList();
                }
                return new List<string>();
            }
        }
        /// <summary>
        /// 解析
        /// </summary>
        public string Analysis { get; set; }
        /// <summary>
        /// 认知维度
        /// </summary>
        public QuestionBank.CognitionEnum Cognition { get; set; }
    }
    /// <summary>
    /// 练习选项（客户端）
    /// </summary>
    public class RecordQuesOption
    {
        /// <summary>
        /// 选项Id
        /// </summary>
        public int OptionId { get; set; }
        /// <summary>
        /// 选项标题
        /// </summary>
        public string OptionTitle { get; set; }
        /// <summary>
        /// 选项顺序
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 是否是正确答案
        /// </summary>
        public bool IsAnswer { get; set; }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImageUrls { get; set; }
        /// <summary>
        /// 选项图片集合
        /// </summary>
        public List<string> ImageUrlList
        {
            // Same rule as the question images: never null, and a new list on each read.
            get
            {
                if (!string.IsNullOrEmpty(ImageUrls))
                {
                    return ImageUrls.Split(',').ToList();
                }
                return new List<string>();
            }
        }
    }
}
