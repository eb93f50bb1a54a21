/*
 * Holds one activity row as plain settable properties with no logic of its own;
 * GetEducationActivityPageOutputModel carries a page of these rows in Models beside the total
 * Count.
 */
using System;

namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>
    /// 教育行业活动 (one row of an activity page)
    /// </summary>
    public class EducationActivityModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ActivityTypeEnum Type { get; set; }
        public int CourseId { get; set; }
        /// <summary>
        /// Nullable, unlike the other ids, so a row may carry no foreign id and a reader must
        /// handle null.
        /// </summary>
        public int? ActivityForeignId { get; set; }
        public ActivityStatusEnum Status { get; set; }
        public int DiffType { get; set; }
        public bool IsValidate { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime ActivityTime { get; set; }
        public int SubmitNumber { get; set; }
        public int UnSubmitNumber { get; set; }
        public int CubeGroups_TotalNumber { get; set; }
    }
}
