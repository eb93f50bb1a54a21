namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A student of a course and the group the student is in (null: none).</summary>
    public class CubeCourseUserMapModel
    {
        public int UserId { get; set; }

        public int CubeCourseId { get; set; }

        public int? CubeCourseGroupId { get; set; }
    }
}
