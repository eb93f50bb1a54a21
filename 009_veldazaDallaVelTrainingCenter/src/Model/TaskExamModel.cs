/*
 * Describes an exam task for binding. Course, title, timing, image and role data are plain
 * auto-properties that raise no change notification. Status and TaskItem write backing fields and
 * raise MvvmLight's property-changed event, so only those two refresh bound views after they are
 * set. TaskItem links the exam to a separate TaskItemModel.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 任务考试实体类
    /// </summary>
    public class TaskExamModel : ObservableObject
    {
        #region 属性

        #region CourseId     

        /// <summary>
        /// 关联课程ID
        /// </summary>
        public int CourseId
        {
            get;
            set;
        }
        #endregion

        #region CourseName       

        /// <summary>
        /// 关联课程名称
        /// </summary>
        public string CourseName
        {
            get;
            set;
        }
        #endregion

        #region CreationTime  

        /// <summary>
        /// 任务创建时间
        /// </summary>
        public string CreationTime
        {
            // Kept as a string, so no date parsing or formatting happens here; it holds whatever
            // text the setter receives.
            get;
            set;
        }
        #endregion

        #region Id          

        /// <summary>
        /// 任务ID
        /// </summary>
        public int Id
        {
            get;
            set;
        }
        #endregion

        #region Image 

        /// <summary>
        /// 任务图片
        /// </summary>
        public BitmapImage Image
        {
            // A plain auto-property, so replacing the image after binding raises no notification
            // and views keep the old one.
            get;
            set;
        }

        #endregion

        #region RoleType   

        /// <summary>
        /// 考试类型（2-教师，3-学生）
        /// </summary>
        public int RoleType
        {
            // No range check is made; values other than 2 and 3 are stored as given.
            get;
            set;
        }
        #endregion

        #region Status

        private int status;

        /// <summary>
        /// 任务状态（0-未发布，1-正在考试，2-考试结束）
        /// </summary>
        public int Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                RaisePropertyChanged(() => Status);
            }
        }

        #endregion

        #region IsEnd

        /// <summary>
        /// 考试是否结束（0-进行中，1-已结束）
        /// </summary>
        public int IsEnd
        {
            // An int flag rather than a bool; nothing here derives it from Status or keeps the two
            // in step.
            get;
            set;
        }

        #endregion

        #region TaskItem

        private TaskItemModel taskItem;

        /// <summary>
        /// 当前选中的Task
        /// </summary>
        public TaskItemModel TaskItem
        {
            get
            {
                return taskItem;
            }
            set
            {
                taskItem = value;
                // Only the reference is swapped; edits made inside the TaskItemModel raise that
                // object's own notifications, not this one's.
                RaisePropertyChanged(() => TaskItem);
            }
        }

        #endregion

        #region TaskType   

        /// <summary>
        /// 任务类型
        /// </summary>
        public int TaskType
        {
            get;
            set;
        }
        #endregion

        #region Title       

        /// <summary>
        /// 任务标题
        /// </summary>
        public string Title
        {
            get;
            set;
        }
        #endregion

        #region TimeLong     

        /// <summary>
        /// 任务时间
        /// </summary>
        public int TimeLong
        {
            get;
            set;
        }

        #endregion

        #endregion
    }
}
