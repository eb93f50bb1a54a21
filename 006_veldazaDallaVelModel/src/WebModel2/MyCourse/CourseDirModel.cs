namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A folder of a course's content: its id, name and parent (0 at the top).</summary>
    public class CourseDirModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
    }
}
