using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign
{
    /// <summary>
    /// Payload that creates a sign-in for a course. SignTime is a string here, while
    /// UpdateSignRecordModel uses DateTime.
    /// </summary>
    public class CreateSignRecordModel
    {
        /// <summary>
        /// 课程id
        /// </summary>
        public int CourseId { get; set; }

        /// <summary>
        /// 签到记录
        /// </summary>
        public List<SignRecordModel> SignRecords { get; set; }

        /// <summary>
        /// 签到主题
        /// </summary>
        public string SignName { get; set; }

        /// <summary>
        /// 签到时间
        /// </summary>
        public string SignTime { get; set; }
    }
}
