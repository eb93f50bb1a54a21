using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// The web API's models as the views' models.
    /// </summary>
    public static class ItemMapper
    {
        public static CourseHeaderModel CourseHeader2CourseHeaderModel(CourseHeader header)
        {
            return new CourseHeaderModel { Id = header.Id, Title = header.Title, IsEnd = header.IsEnd };
        }
    }
}
