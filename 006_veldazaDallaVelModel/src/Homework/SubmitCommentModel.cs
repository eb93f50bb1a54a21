/*
 * Holds one marking as plain settable properties keyed by TaskReplayId; TeacherGrade is nullable,
 * so a marking can carry no grade.
 */
using System;

namespace veldaza.DallaVel.Model.Homework
{
    /// <summary>A teacher's marking of one handed-in homework.</summary>
    public class SubmitCommentModel
    {
        public int TaskReplayId { get; set; }
        public TaskReplayGrade? TeacherGrade { get; set; }
        public string TeacherComment { get; set; }
        public DateTime TeacherCommentTime { get; set; }
        public bool IsShare { get; set; }
    }
}
