/*
 * Carries a platform account as plain settable properties; CubeTrainingAgentModel uses it both for
 * a group's students and for the group's agent student.
 */
namespace veldaza.DallaVel.Model.WebModel2
{
    /// <summary>A user's account on the platform.</summary>
    public class UserInfo
    {
        /// <summary>
        /// A long, matching the long UserId that an agent update sends.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
        public string EmailConfirmationCode { get; set; }
        public bool IsEmailConfirmed { get; set; }
        public bool IsActive { get; set; }
        public string Password { get; set; }
        public string PasswordResetCode { get; set; }
        public string AuthenticationSource { get; set; }
    }
}
