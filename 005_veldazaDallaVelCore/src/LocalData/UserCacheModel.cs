using System;

namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// A user who signed in on this machine, with the course chosen last.
    /// </summary>
    public class UserCacheModel
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public DateTime LoginTime { get; set; }
        public string UserRole { get; set; }
        public int CourseId { get; set; }
        public string CourseName { get; set; }
        public int CourseEnd { get; set; }
    }
}
