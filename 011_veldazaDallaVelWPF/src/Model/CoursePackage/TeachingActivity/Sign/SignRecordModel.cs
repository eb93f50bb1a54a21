using System;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign
{
    /// <summary>
    /// One student's sign record. UserId is a long, while CourseId is an int.
    /// </summary>
    public class SignRecordModel
    {
        public int Id { get; set; }

        /// <summary>
        /// 签退学生id
        /// </summary>
        public long UserId { get; set; }

        /// <summary>
        /// 签到的状态
        /// </summary>
        public SignStatue SignStatue { get; set; }

        /// <summary>
        /// 签退时间
        /// </summary>
        public DateTime SignTime { get; set; }

        /// <summary>
        /// 课程id
        /// </summary>
        public int CourseId { get; set; }
    }
}
