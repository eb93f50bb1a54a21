namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// The signed-in user of the training centre, as the login reply gives it, with the course
    /// the user last chose.
    /// </summary>
    public class UserModel
    {
        public string Token { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// "teacher" or a student role; compared without case.
        /// </summary>
        public string Roles { get; set; }
        public int CustomerId { get; set; }
        public int EnterpriseId { get; set; }
        public int CourseId { get; set; }
        public string CourseName { get; set; }
        /// <summary>
        /// 0 while the course runs; anything else when it has ended.
        /// </summary>
        public int CourseEnd { get; set; }
    }
}
