namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 课程
    /// </summary>
    public class CourseHeader
    {
        public int Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// 0 while the course runs; anything else when it has ended.
        /// </summary>
        public int IsEnd { get; set; }
    }
}
