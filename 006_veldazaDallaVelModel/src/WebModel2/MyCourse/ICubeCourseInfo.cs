namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A course whose public properties a course model copies by name.</summary>
    public interface ICubeCourseInfo
    {
    }
}
