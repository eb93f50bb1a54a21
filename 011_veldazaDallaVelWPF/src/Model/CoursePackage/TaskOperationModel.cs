namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //任务编辑
    public class TaskOperationModel
    {
        /// <summary>
        /// 文件夹Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 任务Id
        /// </summary>
        public int TaskId { get; set; }
        /// <summary>
        /// 任务类型
        /// </summary>
        public int TaskType { get; set; }
        /// <summary>
        /// 新名称
        /// </summary>
        public string NewName { get; set; }
        /// <summary>
        /// 完成时间
        /// </summary>
        public int TimeLimit { get; set; }
    }
}
