/*
 * Represents one row of a course's student ranking: today's and total score, rank, sex and a
 * report command set by the owner. None of its properties raise change notifications.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity
{
    public class CourseStudentsRankingModel
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public int TodayScore { get; set; }

        public int TotalScore { get; set; }

        /// <summary>
        /// Returns the first character of UserName, or an empty string when it is null or empty.
        /// </summary>
        public string InitialsName {get {
            if (!string.IsNullOrEmpty(UserName))
            {
                return this.UserName.Substring(0, 1);
            }
            else
                return "";
                }
        }

        public int Ranking { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }

        #region 显示学生个人积分报告

        public ICommand SelectStudentReportCommand { get; set; }

        #endregion

    }
}
