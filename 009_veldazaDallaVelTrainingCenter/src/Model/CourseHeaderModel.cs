using GalaSoft.MvvmLight;
using System;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 课程列表 
    /// </summary>
    public class CourseHeaderModel : ObservableObject
    {
        /// <summary>
        /// ID
        /// </summary>
        private int id;

        /// <summary>
        /// 课程结束 0:否 1：是
        /// </summary>
        private int isEnd;

        /// <summary>
        /// 标题
        /// </summary>
        private string title;


        /// <summary>
        /// CreateTime, EnterpriseId, IsJoin, IsShare, StudentCount and UniqueCode raise no change
        /// notification. A bound view only shows their values if they are set before binding.
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 企业ID
        /// </summary>
        public int EnterpriseId { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            // Only Id, IsEnd and Title notify the view. Changing them after binding updates the
            // display.
            set
            {
                id = value;
                RaisePropertyChanged(() => Id);
            }
        }
        /// <summary>
        /// 课程结束 0:否 1：是
        /// </summary>
        public int IsEnd
        {
            get
            {
                return isEnd;
            }
            set
            {
                isEnd = value;
                RaisePropertyChanged(() => IsEnd);
            }
        }

        /// <summary>
        /// 是不是加入
        /// </summary>
        public int IsJoin { get; set; }


        /// <summary>
        /// 是不是共享问题
        /// </summary>
        public bool IsShare { get; set; }
        /// <summary>
        /// 课程下的学生人数
        /// </summary>
        public int StudentCount { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }
        public string UniqueCode { get; set; }
    }
}
