namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A work page of a course.</summary>
    public class CubeWorkPageModel
    {
    }
}
