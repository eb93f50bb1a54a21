using veldaza.DallaVel.WPF.Common;
using ssk.Utility;
using System;

namespace veldaza.DallaVel.WPF.Model.Course
{
    /// <summary>
    /// 资源查看人员
    /// </summary>
    public class CPResUsersViewDetailDto
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 学生姓名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 是否查看
        /// </summary>
        public bool IsView { get; set; }

        /// <summary>
        /// 查看时间
        /// </summary>
        public DateTime? ViewTime { get; set; }

        /// <summary>
        /// 查看时长
        /// </summary>
        public int TimeLong { get; set; }

        /// <summary>
        /// 学生学号
        /// </summary>
        public string StudentNumber { get; set; }

        /// <summary>
        /// 学生头像
        /// </summary>
        public string UserImg { get; set; }

        /// <summary>
        /// 学生性别
        /// </summary>
        public SexEnum Sex { get; set; }

        /// <summary>
        /// 查看时间
        /// </summary>
        public string ViewTimeS { get; set; }

        /// <summary>
        /// 学生姓名首字母
        /// </summary>
        public string UserName2 { get; set; }

        /// <summary>
        /// 显示查看时长 如果是空的话则不显示
        /// </summary>
        public string ShowTimeLong
        {
            // Computed from TimeLong on every read, so it always follows the current TimeLong. The
            // class raises no change notices, so a bound view will not refresh by itself when
            // TimeLong changes. ViewTimeS is set separately from ViewTime and is not derived from
            // it.
            get { return CommonMethod.GetShowTime(TimeLong); }
        }
    }

    /// <summary>
    /// 重置人员的答题次数
    /// </summary>
    public class ResetEStuAnswertimesInput
    {
        /// <summary>
        /// 练习Id
        /// </summary>
        public int ExerciseId { get; set; }

        /// <summary>
        /// 需要重置的用户ID集合
        /// </summary>
        public System.Collections.Generic.List<long> UserIds { get; set; }
    }
}
