/*
 * Groups one first-level directory type with a page of resources and a page of tasks.
 */
namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    public class CourseContentFirstModel
    {
        public int FirstDirType { get; set; }
        public PageResourceListOutModel ResList { get; set; }
        public PageTaskListOutModel TaskList { get; set; }
    }
}
