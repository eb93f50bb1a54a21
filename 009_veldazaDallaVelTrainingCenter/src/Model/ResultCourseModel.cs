/*
 * Per-task result row where only TaskType raises PropertyChanged. The three StandardRate fields
 * are independent auto-properties that nothing here keeps consistent, so whoever fills the row
 * sets all three.
 */
using GalaSoft.MvvmLight;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class ResultCourseModel : ObservableObject
    {
        public double AgvScore { get; set; }
        public int StandardRate { get; set; }
        public string StandardRateStr { get; set; }
        public double StandardRateDouble { get; set; }

        public string TaskDate { get; set; }
        public int TaskId { get; set; }
        public string TaskName { get; set; }

        private int taskType;

        public int TaskType
        {
            get
            {
                return taskType;
            }
            set
            {
                taskType = value;
                RaisePropertyChanged(() => TaskType);
            }
        }
        public RadarMap RadarMap { get; set; }
    }
}
