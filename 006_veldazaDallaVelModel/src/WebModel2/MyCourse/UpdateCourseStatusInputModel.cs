namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A course's new status: 0 ended, -1 dissolved, 1 reopened.</summary>
    public class UpdateCourseStatusInputModel
    {
        public int id { get; set; }
        public int Status { get; set; }
    }
}
