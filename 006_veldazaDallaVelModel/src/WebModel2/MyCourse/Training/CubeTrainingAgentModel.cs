namespace veldaza.DallaVel.Model.WebModel2.MyCourse.Training
{
    /// <summary>
    /// 小组测评的小组: one group of a group assessment.
    /// </summary>
    public class CubeTrainingAgentModel
    {
        public int Id { get; set; }
        public int CubeTrainingId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
    }
}
