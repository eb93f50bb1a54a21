/*
 * Holds a task's code, name, checked flag and published flag as bindable state. Each property
 * writes its own backing field and then raises MvvmLight's property-changed notification, so WPF
 * bindings see every assignment.
 */
using GalaSoft.MvvmLight;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 任务详情对象
    /// </summary>
    public class TaskDetailModel : ObservableObject
    {
        #region 属性

        #region Code

        /// <summary>
        /// Changed only through Code; writing the field directly raises no notification.
        /// </summary>
        private string code;

        /// <summary>
        /// 任务Code
        /// </summary>
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
                // The lambda form takes the property name from the expression, so renaming Code
                // keeps the notification in step.
                RaisePropertyChanged(() => Code);
            }
        }

        #endregion

        #region IsChecked

        private bool isChecked;

        /// <summary>
        /// 是否选中状态
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                // Raised after the field is written, so a handler reading IsChecked already sees
                // the new value.
                RaisePropertyChanged(() => IsChecked);
            }
        }

        #endregion

        #region IsPublished

        private bool isPublished;

        /// <summary>
        /// 是否已发布
        /// </summary>
        public bool IsPublished
        {
            get
            {
                return isPublished;
            }
            set
            {
                isPublished = value;
                RaisePropertyChanged(() => IsPublished);
            }
        }

        #endregion

        #region Name

        private string name;

        /// <summary>
        /// 任务Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        #endregion

        #endregion
    }
}
