namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>The first-run guide overlays; each has its seen flag in GuideMaskModel.</summary>
    public enum GuideMaskEnum
    {
        ECourseMask,
        CoursePackageBuildCourseMask,
        NewECourse,
        CourseSpaceMask
    }
}
