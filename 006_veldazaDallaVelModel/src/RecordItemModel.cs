using System;

namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 学生实训记录
    /// </summary>
    public class RecordItemModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string TaskTitle { get; set; }
        public int TaskType { get; set; }
        public double Score { get; set; }
        public DateTime CreateTime { get; set; }
        public int OperateTime { get; set; }
        /// <summary>
        /// The radar JSON as parsed; callers read it again through ToString.
        /// </summary>
        public object RadarMap { get; set; }
    }
}
