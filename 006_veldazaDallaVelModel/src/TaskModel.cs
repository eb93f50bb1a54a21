/*
 * Plain settable properties for a task; CreationTime is kept as text rather than a DateTime.
 */
namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 任务(练习或考试)
    /// </summary>
    public class TaskModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// TaskType and Status are bare ints; no enum of this model is bound to them here.
        /// </summary>
        public int TaskType { get; set; }
        public int Status { get; set; }
        public string CreationTime { get; set; }
        public string DetailContent { get; set; }
        public string UnityTaskCode { get; set; }
        public string UnityToolCode { get; set; }
        /// <summary>考核所属课程</summary>
        public int CourseId { get; set; }
        /// <summary>考核时长（分钟）</summary>
        public int TimeLong { get; set; }
    }
}
