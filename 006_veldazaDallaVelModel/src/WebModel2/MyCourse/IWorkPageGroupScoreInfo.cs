namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A group's score on a work page, as a score row copies it.</summary>
    public interface IWorkPageGroupScoreInfo
    {
    }
}
