namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// Unity结束实体
    /// </summary>
    public class UnitySocketFinishedModel
    {
        /// <summary>
        /// 操作规范
        /// </summary>
        public string ComplianceRate
        {
            // ComplianceRate and OperateTime stay text as sent; parse them before doing any
            // arithmetic.
            get;
            set;
        }

        /// <summary>
        /// 是否合格
        /// </summary>
        public bool IsStandard
        {
            // IsStandard defaults to false, so a message that omits it reads as not passed.
            get;
            set;
        }

        /// <summary>
        /// 课程ID
        /// </summary>
        public string LessonID
        {
            get;
            set;
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        public string LessonName
        {
            get;
            set;
        }

        public string MissionType
        {
            get;
            set;
        }

        /// <summary>
        /// 标准时间
        /// </summary>
        public int NormalTime
        {
            // NormalTime and TotalTime are whole numbers, so any fractional part sent for them
            // cannot be kept.
            get;
            set;
        }

        /// <summary>
        /// 操作时间
        /// </summary>
        public string OperateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 作业类型
        /// </summary>
        public string OperateType
        {
            get;
            set;
        }

        /// <summary>
        /// 项目ID
        /// </summary>
        public string ProjectID
        {
            get;
            set;
        }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName
        {
            get;
            set;
        }

        /// <summary>
        /// 雷达图
        /// </summary>
        public object RadarMap
        {
            // RadarMap is typed object, so whatever shape the message gave is kept as it is and
            // must be converted before it is read as the RadarMap class.
            get;
            set;
        }

        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskID
        {
            get;
            set;
        }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName
        {
            get;
            set;
        }

        /// <summary>
        /// Unity端分数
        /// </summary>
        public double TotalScore
        {
            // TotalScore is a double, so fractional scores are kept.
            get;
            set;
        }

        /// <summary>
        /// Unity端时间
        /// </summary>
        public int TotalTime
        {
            get;
            set;
        }

        /// <summary>
        /// 培训类型
        /// </summary>
        public string TrainingType
        {
            get;
            set;
        }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID
        {
            get;
            set;
        }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName
        {
            get;
            set;
        }
    }
}
