/*
 * Selectable entry with a code, a display name and an image, for binding in a WPF list. All four
 * properties raise PropertyChanged on every assignment, so replacing the image or toggling the
 * selection updates bound views at once. The model holds no link between items, so a rule such as
 * single selection has to be enforced by whoever owns the list.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// 要求
    /// </summary>
    public class DutyItemModel : ObservableObject
    {
        /// <summary>
        /// 要求CODE
        /// </summary>
        private string dutyCode;

        /// <summary>
        /// 头像
        /// </summary>
        private BitmapImage dutyImage;

        /// <summary>
        /// 要求NAME
        /// </summary>
        private string dutyName;

        /// <summary>
        /// 是否选择
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// 要求CODE
        /// </summary>
        public string DutyCode
        {
            get
            {
                return dutyCode;
            }
            set
            {
                dutyCode = value;
                RaisePropertyChanged(() => DutyCode);
            }
        }
        /// <summary>
        /// 头像
        /// </summary>
        public BitmapImage DutyImage
        {
            get
            {
                return dutyImage;
            }
            // BitmapImage is a WPF DispatcherObject, so an image built on a worker thread must be
            // frozen, or created on the UI thread, before it is assigned here for the view to
            // draw.
            set
            {
                dutyImage = value;
                RaisePropertyChanged(() => DutyImage);
            }
        }
        /// <summary>
        /// 要求NAME
        /// </summary>
        public string DutyName
        {
            get
            {
                return dutyName;
            }
            set
            {
                dutyName = value;
                RaisePropertyChanged(() => DutyName);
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
                RaisePropertyChanged(() => IsChecked);
            }
        }
    }
}
