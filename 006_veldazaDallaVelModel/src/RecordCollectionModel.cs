/*
 * A per-task statistics row of plain properties: identifiers, type, average score, a fractional
 * rate and a publish time.
 */
using System;

namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 任务得分率统计
    /// </summary>
    public class RecordCollectionModel
    {
        public int TaskId { get; set; }
        public int VirExecId { get; set; }
        public string TaskName { get; set; }
        public int TaskType { get; set; }
        public double AverageScore { get; set; }
        /// <summary>
        /// A fraction from 0 to 1.
        /// </summary>
        public double ComplianceRate { get; set; }
        /// <summary>
        /// Nullable, so a task without a publish time can still be carried.
        /// </summary>
        public DateTime? PublishTime { get; set; }
    }
}
