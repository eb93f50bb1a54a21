using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign
{
    /// <summary>
    /// Update payload for an existing sign-in identified by SignId, holding the changed student
    /// records in models.
    /// </summary>
    public class UpdateSignRecordModel
    {
        /// <summary>
        /// 签到记录
        /// </summary>
        public List<SignRecordModel> models { get; set; }

        /// <summary>
        /// 签到主题
        /// </summary>
        public string SignName { get; set; }

        /// <summary>
        /// 签到id
        /// </summary>
        public int SignId { get; set; }

        /// <summary>
        /// 签到时间
        /// </summary>
        public DateTime SignTime { get; set; }
    }
}
