namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 考核详情: what an exam keeps in its DetailContent (JSON): the course it was set for and
    /// the training tool task it runs.
    /// </summary>
    public class TaskExam
    {
        public string CourseName { get; set; }
        public string Title { get; set; }
        public int TaskType { get; set; }
        public string UnityToolCode { get; set; }
        public string UnityTaskCode { get; set; }
    }
}
