namespace veldaza.DallaVel.Model.WebModel2.MyCourse.Training
{
    /// <summary>State of a group assessment.</summary>
    public enum TrainingStatus
    {
        未开始,
        进行中,
        已结束,
        WatingSubmit
    }
}
