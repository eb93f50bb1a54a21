/*
 * Represents one student's result row for an individual exercise: score, a submitted flag,
 * nullable start and end times, whether redo is allowed, the activity status, and answer-detail
 * and re-answer commands assigned by the owning view model.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.WPF.Control;
using ssk.Model;
using System;
using System.Windows.Input;
using ssk.Utility;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class StudentScoreInfo
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }
        public int cubeExerciseId { get; set; }
        /// <summary>
        /// 得分
        /// </summary>
        public double Score { get; set; }
        public string StudentNumber { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public int userId { get; set; }
        public string UserName { get; set; }
        public string UserName2 { get; set; }
        public bool IsSubmit { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsAllowRedo { get; set; }

        /// <summary>
        /// 当前状态
        /// </summary>
        public ActivityStatusEnum CubeStatus { get; set; }

        public ICommand AnswerDetailCommand { get; set; }
        public ICommand ReAnswerCommand { get; set; }
    }
}
