/*
 * Bindable item that can hold a nested collection of further items of the same type, along with a
 * code, id, name, bitmap, check state and read-only flag. Unlike the other tree models here, the
 * children sit in an ObservableCollection that starts empty, so adding or removing a child
 * notifies bound views without replacing the list. IsReadOnly starts true, and the setters raise
 * PropertyChanged with literal property names.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using veldaza.DallaVel.Model;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 分类项
    /// </summary>
    public class RealiaItemModel : ObservableObject
    {
        /// <summary>
        /// 示范文件位图
        /// </summary>
        private BitmapImage bitImage;

        /// <summary>
        /// 示范文件CODE
        /// </summary>
        private string fileCode;
        /// <summary>
        /// 示范文件ID
        /// </summary>
        private int fileId;
        /// <summary>
        /// 示范文件NAME
        /// </summary>
        private string fileName;
        /// <summary>
        /// Starts false; its setter notifies like the others.
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// 是否只读
        /// </summary>
        private bool isReadOnly = true;
        /// <summary>
        /// 集合
        /// </summary>
        private ObservableCollection<RealiaItemModel> items = new ObservableCollection<RealiaItemModel>();

        public BitmapImage BitImage
        {
            get
            {
                return bitImage;
            }
            set
            {
                bitImage = value;
                // The literal must match the property name exactly; if the property is renamed and
                // the string is not, bound views stop updating without any error.
                this.RaisePropertyChanged("BitImage");
            }
        }
        /// <summary>
        /// 示范文件CODE
        /// </summary>
        public string FileCode
        {
            get
            {
                return fileCode;
            }
            set
            {
                fileCode = value;
                this.RaisePropertyChanged("FileCode");
            }
        }
        /// <summary>
        /// 示范文件ID
        /// </summary>
        public int FileId
        {
            get
            {
                return fileId;
            }
            set
            {
                fileId = value;
                this.RaisePropertyChanged("FileId");
            }
        }
        /// <summary>
        /// 示范文件NAME
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
                this.RaisePropertyChanged("FileName");
            }
        }
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                this.RaisePropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 是否只读
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
                this.RaisePropertyChanged("IsReadOnly");
            }
        }
        /// <summary>
        /// 集合
        /// </summary>
        public ObservableCollection<RealiaItemModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                // Assigning null replaces the initial empty collection, and bindings or code that
                // enumerate Items would then meet null.
                RaisePropertyChanged("Items");
            }
        }

        /// <summary>
        /// An auto-property with no notification, so a view reads it only when it binds.
        /// </summary>
        public string RealiaType
        {
            get; set;
        }

        /// <summary>
        /// Holds a UserVbDes instance without notification; set it before the item is bound if a
        /// view shows it.
        /// </summary>
        public UserVbDes UserVbDesItem
        {
            get; set;
        }
    }
}
