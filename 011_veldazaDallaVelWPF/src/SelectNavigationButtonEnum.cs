namespace veldaza.DallaVel.WPF
{
    /// <summary>The main window's tabs; a new window opens on MyCourse.</summary>
    public enum SelectNavigationButtonEnum
    {
        MyCourse,
        SelfSpace,
        CourseSpace,
        CloudCoursePackage,
        CloudLibrary,
        SchoolLibrary,
        SchoolCourseLibrary,
        CloudTrainingPackage
    }
}
