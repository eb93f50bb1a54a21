namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>
    /// 微格教学练习
    /// </summary>
    public class CubeExerciseInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CubeCourseId { get; set; }
        public int TaskType { get; set; }
        /// <summary>
        /// Minutes; null or 0 for no limit.
        /// </summary>
        public int? TimeLimit { get; set; }
        public int TimeToViewAnswer { get; set; }
        public bool IsAllowRedo { get; set; }
        public bool IsValidate { get; set; }
    }
}
