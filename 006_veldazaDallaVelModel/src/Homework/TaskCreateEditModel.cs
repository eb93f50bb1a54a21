using System.Collections.Generic;

namespace veldaza.DallaVel.Model.Homework
{
    /// <summary>A homework as it is created, edited and read back (TaskDetail).</summary>
    public class TaskCreateEditModel
    {
        public int TaskId { get; set; }
        public int CourseId { get; set; }
        public string TaskName { get; set; }
        public string TaskContent { get; set; }
        public TaskStauts Stauts { get; set; }
        public List<TaskImgModel> TaskImgs { get; set; }
        public List<int> DelImgIds { get; set; }
    }
}
