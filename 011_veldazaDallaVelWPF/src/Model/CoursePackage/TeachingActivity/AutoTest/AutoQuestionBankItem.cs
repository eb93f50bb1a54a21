/*
 * Describes one entry of an automatically built exercise: a question id with its score and type,
 * as listed in SubmitAutoQuestionBankInput.AutoQuestionBankItems.
 */
using veldaza.DallaVel.WPF.Model.QuestionBank;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest
{
    public class AutoQuestionBankItem
    {
        /// <summary>
        /// 练习条目题目Id
        /// </summary>
        public string QuestionId { get; set; }

        /// <summary>
        /// 练习条目对应的分值
        /// </summary>
        public double Score { get; set; }

        /// <summary>
        /// 练习条目对应的类型
        /// </summary>
        public CubeQuestionPatternEnum QuestionType { get; set; }
    }
}
