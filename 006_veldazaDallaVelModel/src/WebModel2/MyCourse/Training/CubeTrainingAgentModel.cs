using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel2.MyCourse.Training
{
    /// <summary>
    /// 小组测评的小组: one group of a group assessment.
    /// </summary>
    public class CubeTrainingAgentModel
    {
        public int Id { get; set; }
        public int CubeTrainingId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        /// <summary>The group's students.</summary>
        public List<UserInfo> Users { get; set; } = new List<UserInfo>();
        /// <summary>The student who answers for the group (代理学生), or null.</summary>
        public UserInfo AgentUser { get; set; }
        /// <summary>The agent's id as an update sends it (0: none).</summary>
        public long UserId { get; set; }
    }
}
