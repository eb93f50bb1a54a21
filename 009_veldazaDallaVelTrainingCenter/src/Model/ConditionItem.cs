/*
 * Checkable list entry for WPF data binding, built on MvvmLight's ObservableObject. IsChecked and
 * ListName raise PropertyChanged each time they are assigned, so bound views follow them. Id and
 * GroupName are stored without notification, so a view sees them only when it reads them.
 */
using GalaSoft.MvvmLight;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 条件项
    /// </summary>
    public class ConditionItem : ObservableObject
    {
        /// <summary>
        /// 编号
        /// </summary>
        private int id;

        /// <summary>
        /// 是否选择
        /// </summary>
        private bool isChecked;

        /// <summary>
        /// 列表名称
        /// </summary>
        private string listName;

        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // No notification is raised here, so a view bound to Id keeps showing the old
                // value after a later change.
                id = value;
            }
        }

        /// <summary>
        /// 是否选择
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
                // The lambda lets MvvmLight take the name from the property itself, and it fires
                // on every set, even when the value is unchanged.
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// 列表名称
        /// </summary>
        public string ListName
        {
            get
            {
                return listName;
            }
            set
            {
                listName = value;
                RaisePropertyChanged(() => ListName);
            }
        }
    }
}
