/*
 * Represents one line of a course score report: a name with its score and count.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity
{
    public class GetCourseScoreReportOutput
    {
        public string Name { get; set; }

        public int Score { get; set; }

        public int Count { get; set; }
    }
}
