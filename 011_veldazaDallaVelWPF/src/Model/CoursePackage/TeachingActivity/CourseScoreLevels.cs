/*
 * CourseScoreLevel is one named score level of a course with its point value, and
 * ResponseCourseScoreLevels groups a course's levels under its course id.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity
{
    public class CourseScoreLevel
    {
        public int ID { get; set; }

        public int CourseID { get; set; }

        public int Score { get; set; }

        public string Name { get; set; }

    }

    public class ResponseCourseScoreLevels
    {
        public int CourseId { get; set; }

        public List<CourseScoreLevel> CourseScoreLevels { get; set; }
    }


}
