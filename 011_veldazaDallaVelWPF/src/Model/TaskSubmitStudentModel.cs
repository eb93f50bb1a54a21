using veldaza.DallaVel.Model.Homework;
using veldaza.DallaVel.WPF.ViewModel;
using System.Collections.Generic;
using System;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// Only TeacherGrade and TeacherComment raise change notification, so grading edits refresh the
    /// view. The other fields are not observed once bound.
    /// </summary>
    public class TaskSubmitStudentModel : ViewModelBase
    {
        /// <summary>
        /// 任务提交Id
        /// </summary>
        public int TaskReplayId { get; set; }

        /// <summary>
        /// 作业Id
        /// </summary>
        public int TaskId { get; set; }

        /// <summary>
        /// 学生Id
        /// </summary>
        public long? StuId { get; set; }

        /// <summary>
        /// 学生名
        /// </summary>
        public string StuName { get; set; }

        /// <summary>
        /// 学生头像
        /// </summary>
        public string StuHead { get; set; }

        /// <summary>
        /// 学生学号
        /// </summary>
        public string StuNumber { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Gender { get; set; }

        /// <summary>
        /// 提交时间
        /// </summary>
        public DateTime? ReplayTime { get; set; }

        /// <summary>
        /// 提交字符串时间
        /// </summary>
        public string ReplayTimeS { get; set; }

        /// <summary>
        /// 作业内容
        /// </summary>
        public string JobContent { get; set; }

        /// <summary>
        /// 作图片
        /// </summary>
        public List<TaskImgModel> JobImgs { get; set; }

        /// <summary>
        /// Nullable, so a submission can carry no grade at all.
        /// </summary>
        private TaskReplayGrade? teacherGrade;

        /// <summary>
        /// 老师评分等级
        /// </summary>
        public TaskReplayGrade? TeacherGrade
        {
            get { return teacherGrade; }
            set
            {
                teacherGrade = value;
                RaisePropertyChanged("TeacherGrade");
            }
        }

        /// <summary>
        /// Setter notifies so an edited comment shows at once. TeacherCommentTime and its string
        /// form are separate and not updated here.
        /// </summary>
        private string teacherComment;

        /// <summary>
        /// 老师评语
        /// </summary>
        public string TeacherComment
        {
            get { return teacherComment; }
            set
            {
                teacherComment = value;
                RaisePropertyChanged("TeacherComment");
            }
        }

        /// <summary>
        /// 评语时间
        /// </summary>
        public DateTime? TeacherCommentTime { get; set; }

        /// <summary>
        /// 评语时间字符串
        /// </summary>
        public string TeacherCommentTimeS { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int Statue { get; set; }

        /// <summary>
        /// 是否展示
        /// </summary>
        public bool IsShare { get; set; }
    }
}
