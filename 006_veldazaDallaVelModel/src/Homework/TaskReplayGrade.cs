namespace veldaza.DallaVel.Model.Homework
{
    /// <summary>The grade a teacher gives a homework.</summary>
    public enum TaskReplayGrade
    {
        优 = 1,
        良,
        中,
        差
    }
}
