/*
 * Holds a score distribution report: titled interval values together with a total score.
 */
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class ScoreIntervalReportInfo
    {
        public List<ScoreInterval> ExerciseScoreIntervals { get; set; }

        public double TotalScore { get; set; }

    }

    public class ScoreInterval
    {
        public string Title { get; set; }
        public double Value { get; set; }
    }
}
