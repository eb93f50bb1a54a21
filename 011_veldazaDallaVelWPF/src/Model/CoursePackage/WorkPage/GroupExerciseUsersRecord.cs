/*
 * Represents one member's row in a group exercise's results: the training item, group, member
 * identity, score, a submitted flag, and an answer-detail command assigned by the owning view
 * model.
 */
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class GroupExerciseUsersRecord
    {
        /// <summary>
        /// 培训条目编号
        /// </summary>
        public int CubeTrainingId { get; set; }

        /// <summary>
        /// 小组编号
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 小组名称
        /// </summary>
        public string GroupName { get; set; }
        public double Score { get; set; }
        public string StudentNumber { get; set; }
        public int userId { get; set; }
        public string UserName { get; set; }
        public bool IsSubmit { get; set; }
        public ICommand AnswerDetailCommand { get; set; }
    }
}
