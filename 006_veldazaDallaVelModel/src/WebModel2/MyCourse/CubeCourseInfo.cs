using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A class course (课群) as the platform keeps it, and as a new or edited course is sent.</summary>
    public class CubeCourseInfo : ICubeCourseInfo
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string ClassName { get; set; }
        public string CourseExplain { get; set; }
        public string CourseImg { get; set; }
        public string CreateUserName { get; set; }
        public string Status { get; set; }
        public string Remark { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int ClassTimeLength { get; set; }
        public int StudentCount { get; set; }
        public int IsEnd { get; set; }
        public bool IsView { get; set; }
        public bool IsJoin { get; set; }
        /// <summary>The invite code with which students join, and the teacher, as the course lists give them.</summary>
        public string UniqueCode { get; set; }
        public string TeacherName { get; set; }
        public IList<int> SelectUserId { get; set; }
        public CubeCourseGroupInputModel[] GroupModels { get; set; }
        public int CoursePackageId { get; set; }
        public List<int> ProjectIds { get; set; }
        public int SelectCourseId { get; set; }
        public int[] SelectCoursePackageIdList { get; set; }
    }
}
