/*
 * Holds one question's accuracy value, title and question number for an accuracy report.
 */
namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    /// <summary>
    /// 正确率报告
    /// </summary>
    public class AccuracyReportInfo
    {
        public double Accuracy { get; set; }

        public string Title { get; set; }
        /// <summary>
        /// 题号
        /// </summary>
        public string QuestionNumber { get; set; }
    }
}
