/*
 * Holds the result of automatic question selection as one QuestionbanksItem per question type. The
 * constructor creates the list empty, so it is never null unless reassigned.
 */
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest
{
    /// <summary>
    /// 题目自动选题输出参数
    /// </summary>
    public class GetQuestionBankAutoItemsOutput
    {
        /// <summary>
        /// 本次自动选题对应的类型以及每个类型需要的题目数
        /// </summary>
        public List<QuestionbanksItem> QuestionbanksItems { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public GetQuestionBankAutoItemsOutput()
        {
            QuestionbanksItems = new List<QuestionbanksItem>();
        }
    }
}
