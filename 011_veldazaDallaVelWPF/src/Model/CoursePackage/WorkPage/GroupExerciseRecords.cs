using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    /// <summary>
    /// 协作练习记录类
    /// </summary>
    public class GroupExerciseRecords
    {
        /// <summary>
        /// Plain record with no change notification. Scores are doubles here, unlike the decimal
        /// scores in ExerciseAnswerRecords, and CubeTrainingList may be null if it is not sent.
        /// </summary>
        public int Id { get; set; }
        public string Title { get; set; }

        public double TotalScore { get; set; }

        /// <summary>
        /// 练习项目
        /// </summary>
        public IList<ExerciseItemModel> CubeTrainingList { get; set; }

        /// <summary>
        /// 小组Id
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 课程Id
        /// </summary>
        public int CubeCourseId { get; set; }

        /// <summary>
        /// 小组名称
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 该小组的总分
        /// </summary>
        public double UserScore { get; set; }
    }
}
