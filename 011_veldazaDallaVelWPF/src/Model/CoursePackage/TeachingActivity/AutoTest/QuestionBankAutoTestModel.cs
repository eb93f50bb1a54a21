using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest
{
    /// <summary>
    /// 题库自动选题数据展示实体类
    /// </summary>
    public class QuestionBankAutoTestModel
    {
        /// <summary>
        /// 课程
        /// </summary>
        public string Course { get; set; }

        /// <summary>
        /// 课程的知识点
        /// </summary>
        public string Knowledge { get; set; }

        /// <summary>
        /// 自动选题返回实体类
        /// </summary>
        public GetQuestionBankAutoItemsOutput QuetionBankAutoItems { get; set; }

        /// <summary>
        /// 删除知识点
        /// </summary>
        public ICommand RemoveCommand { get; set; }
    }
}
