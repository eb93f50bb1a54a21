/*
 * Pairs a course package's id, name, thumbnail and summary with the projects it contains. Each
 * CourseProject holds only an id and a name. Projects is not created here, so it can be null.
 */
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 获取课程包项目完成情况
    /// </summary>
    public class GetCoursePackageProjectsOutputModel
    {
        public int Id {get;set;}
        public string Name { get; set; }
        public string ThumbNail { get; set; }
        public string Summary { get; set; }
        public List<CourseProject> Projects { get; set; }
    }

    public class CourseProject
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
