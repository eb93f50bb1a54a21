/*
 * Report row for one task. It derives from ObservableObject but raises no notifications, so set
 * values before binding.
 */
using GalaSoft.MvvmLight;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class ReportCollectionModel : ObservableObject
    {
        public int AverageScore { get; set; }
        public double ComplianceRate { get; set; }
        public int TaskId { get; set; }
        public string TaskName { get; set; }
        public int VirExecId { get; set; }

    }
}
