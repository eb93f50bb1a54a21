namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>Where imported course content comes from.</summary>
    public enum CourseContentEnum
    {
        CoursePackage
    }
}
