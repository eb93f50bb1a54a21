namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A group of a new course and its students.</summary>
    public class CubeCourseGroupInputModel
    {
        public string GroupName { get; set; }
        public long[] UserId { get; set; }
    }
}
