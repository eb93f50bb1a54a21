/*
 * Plain settable properties with no logic, pairing a student's submission (text, images, time)
 * with the teacher's grade and comment, keyed by TaskReplayId.
 */
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.Model.Homework
{
    /// <summary>A student's handed-in homework and the teacher's marking of it.</summary>
    public class TaskSubmitStudentsOutput
    {
        public int TaskReplayId { get; set; }
        public int TaskId { get; set; }
        public long? StuId { get; set; }
        public string StuName { get; set; }
        public string StuHead { get; set; }
        public string StuNumber { get; set; }
        public int Gender { get; set; }
        /// <summary>
        /// ReplayTime holds the nullable time itself and ReplayTimeS a text form; nothing in this
        /// class keeps the two in step.
        /// </summary>
        public DateTime? ReplayTime { get; set; }
        public string ReplayTimeS { get; set; }
        public string JobContent { get; set; }
        public List<TaskImgModel> JobImgs { get; set; }
        /// <summary>
        /// Null when no grade is given; TaskReplayGrade numbers its grades from 1.
        /// </summary>
        public TaskReplayGrade? TeacherGrade { get; set; }
        public string TeacherComment { get; set; }
        public string TeacherCommentTimeS { get; set; }
        public int Statue { get; set; }
        public bool IsShare { get; set; }
    }
}
