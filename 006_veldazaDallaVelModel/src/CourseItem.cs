/*
 * Holds an entry's Id, Name and Order number as plain settable properties, with no logic.
 */
namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// 课程项目(目录)
    /// </summary>
    public class CourseItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
    }
}
