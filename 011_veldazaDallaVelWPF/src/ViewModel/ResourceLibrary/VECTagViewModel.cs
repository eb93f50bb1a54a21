/*
 * Represents one selectable tag with its id, tag type id and name. Name and IsChecked raise change
 * notifications so a bound checkbox and label update; Id, MajorId and TagTypeId are plain
 * auto-properties without notification.
 */
namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    /// <summary>
    /// 虚拟教研室标签视图模型
    /// </summary>
    public class VECTagViewModel : BaseViewModel
    {
        #region 声明变量

        string name = null;
        bool isChecked = false;

        #endregion

        #region 属性

        /// <summary>
        /// ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 跳转学科ID
        /// </summary>
        public int MajorId { get; set; }
        /// <summary>
        /// 标签类型ID
        /// </summary>
        public int TagTypeId { get; set; }
        /// <summary>
        /// 标签名称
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
                this.RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // Starts false; CreateVECTagBindViewModel sets it true for preselected tags, and
            // Upload sends only tags where it is true.
            get { return isChecked; }
            set
            {
                isChecked = value;
                this.RaisePropertyChanged("IsChecked");
            }
        }
        #endregion
    }
}
