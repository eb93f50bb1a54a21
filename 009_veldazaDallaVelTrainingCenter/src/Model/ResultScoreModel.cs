/*
 * Score record for one exam attempt, holding the user, task, scores, time used and a RadarMap.
 * Only TaskType and IsChecked raise PropertyChanged. The rest are auto-properties read when a view
 * binds, so they should be filled before the record is shown.
 */
using GalaSoft.MvvmLight;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    public class ResultScoreModel : ObservableObject
    {
        /// <summary>
        /// 考试日期
        /// </summary>
        public string ExamDate { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 基础
        /// </summary>
        public RadarMap RadarMap { get; set; }
        /// <summary>
        /// 分数
        /// </summary>
        public double Score { get; set; }
        /// <summary>
        /// 时间得分
        /// </summary>
        public double TimeScore { get; set; }
        /// <summary>
        /// 是否规范
        /// </summary>
        public int StandardRate { get; set; }
        /// <summary>
        /// Separate from the integer StandardRate above; nothing here formats one from the other.
        /// </summary>
        public string StandardRateStr { get; set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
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
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 使用时间
        /// </summary>
        public int UseTime { get; set; }
        /// <summary>
        /// Likewise independent of the integer UseTime, so both must be set together.
        /// </summary>
        public string UseTimeStr { get; set; }
        /// <summary>
        /// 是否选择
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// Raises PropertyChanged on every set, so a checkbox column can be toggled from code and
        /// the view follows.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public int RoleType { get; set; }
    }
}
