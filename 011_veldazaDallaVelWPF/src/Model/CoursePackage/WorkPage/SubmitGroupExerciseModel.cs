using veldaza.DallaVel.WPF.Common;
using ssk.Model;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    /// <summary>
    /// Group submission payload, carrying one record per exercise item of the group.
    /// </summary>
    public class SubmitGroupExerciseModel
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 小组ID
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 所有条目的记录
        /// </summary>
        public IList<CubeTrainingRecordModel> CubeTrainingList { get; set; }

    }

    /// <summary>
    /// One item record. Score and SelectScoreItem are floats, the same types as
    /// ExerciseItemModel.Score and ExerciseItemModel.SelectScoreItem.
    /// </summary>
    public class CubeTrainingRecordModel
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 图片上传绝对地址
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 得分
        /// </summary>
        public float Score { get; set; }

        /// <summary>
        /// 组员自主打分
        /// </summary>
        public float SelectScoreItem { get; set; }
    }
}
