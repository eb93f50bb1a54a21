/*
 * Represents one entry of a group score report: a group name and its score.
 */
namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class GroupScoreReportInfo
    {
        public string GroupName { get; set; }

        public double Score { get; set; }
    }
}
