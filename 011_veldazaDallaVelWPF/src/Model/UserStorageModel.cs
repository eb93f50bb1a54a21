/*
 * Holds a user's used and total courseware space, both in megabytes, and derives display values
 * from them. The constructor and UpdateUserStorageSize run the same steps: store the used size,
 * compute the used fraction, and pick one of three brushes when the total is positive. They then
 * format the used size and a "used/total" string through CountSize. IsBeyondStorage and
 * SurplusStorageSize are computed on read and raise no change notification of their own.
 */
using System.Windows.Media;
using ssk.Model;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// 用户已上传课件量UI模型
    /// </summary>
    public class UserStorageModel : abstractBaseInfo
    {
        /// <summary>
        /// 是否已超出课件空间
        /// </summary>
        public bool IsBeyondStorage
        {
            get
            {
                // Equal counts as full: 1000 used of 1000 gives true, and a zero total with zero
                // used also gives true.
                return CurrentStorageSize >= MaxStorageSize;
            }
        }
        /// <summary>
        /// 剩余可用空间
        /// </summary>
        public decimal SurplusStorageSize
        {
            get
            {
                // Goes negative when usage exceeds the total, e.g. 1100 used of 1000 gives -100.
                return MaxStorageSize - CurrentStorageSize;
            }
        }
        /// <summary>
        /// 当前课件已使用空间大小M
        /// </summary>
        private decimal _currentStorageSize;
        public decimal CurrentStorageSize
        {
            set
            {
                // Only this property's name is announced, so bindings on IsBeyondStorage or
                // SurplusStorageSize are not refreshed by this change.
                _currentStorageSize = value;
                this.NotifyPropertyChanged("CurrentStorageSize");
            }
            get
            {
                return _currentStorageSize;
            }
        }
        /// <summary>
        /// 当前课件已使用空间大小（带单位）
        /// </summary>
        private string _strCurrentStorageSize;
        public string StrCurrentStorageSize
        {
            set
            {
                _strCurrentStorageSize = value;
                this.NotifyPropertyChanged("StrCurrentStorageSize");
            }
            get
            {
                return _strCurrentStorageSize;
            }
        }
        /// <summary>
        /// 课件总空间大小M
        /// </summary>
        private decimal _maxStorageSize;
        public decimal MaxStorageSize
        {
            set
            {
                _maxStorageSize = value;
                this.NotifyPropertyChanged("MaxStorageSize");
            }
            get
            {
                return _maxStorageSize;
            }
        }
        /// <summary>
        /// 当前课件已使用空间比例
        /// </summary>
        private decimal _currentStorageSizePercentage;
        public decimal CurrentStorageSizePercentage
        {
            set
            {
                _currentStorageSizePercentage = value;
                this.NotifyPropertyChanged("CurrentStorageSizePercentage");
            }
            get
            {
                return _currentStorageSizePercentage;
            }
        }
        /// <summary>
        /// 用户课件空间大小（带单位）
        /// </summary>
        private string _strStorageSize;
        public string StrStorageSize
        {
            set
            {
                _strStorageSize = value;
                this.NotifyPropertyChanged("StrStorageSize");
            }
            get
            {
                return _strStorageSize;
            }
        }
        /// <summary>
        /// 当前课件已使用空间比例颜色
        /// </summary>
        private SolidColorBrush _storageColorBrush;
        public SolidColorBrush StorageColorBrush
        {
            set
            {
                _storageColorBrush = value;
                this.NotifyPropertyChanged("StorageColorBrush");
            }
            get
            {
                return _storageColorBrush;
            }
        }

        /// <summary>
        /// 用户课件空间UI模型构造器
        /// </summary>
        /// <param name="_currentStorageSize">当前已用大小M</param>
        /// <param name="_maxStorageSize">总计容量大小M</param>
        public UserStorageModel(decimal _currentStorageSize, decimal _maxStorageSize)
        {
            CurrentStorageSize = _currentStorageSize;
            MaxStorageSize = _maxStorageSize;
            // A total of zero or less skips the division, which leaves the fraction at 0 and the
            // brush unset (null) after construction.
            if (MaxStorageSize > 0)
            {
                CurrentStorageSizePercentage = CurrentStorageSize / MaxStorageSize;
                // Thresholds are strict: 700 used of 1000 gives 0.7, which is above 0.6 but not
                // above 0.9, so the middle brush is chosen. Exactly 0.6 or 0.9 falls to the lower
                // band.
                if (CurrentStorageSizePercentage > 0.9m)
                {
                    StorageColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(("#ED6845")));
                }
                else if (CurrentStorageSizePercentage > 0.6m)
                {
                    StorageColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(("#F5BB02")));
                }
                else
                {
                    StorageColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(("#00FB15")));
                }
            }
            // Both strings reuse CountSize: 700 of 1000 gives "700.00 M" and "700.00 M/1000.00 M".
            StrCurrentStorageSize = CountSize(CurrentStorageSize);
            StrStorageSize = CountSize(CurrentStorageSize) + "/" + CountSize(MaxStorageSize);
        }

        /// <summary>
        /// 更新用户课件空间使用量
        /// </summary>
        /// <param name="_currentStorageSize">当前已用大小M</param>
        public void UpdateUserStorageSize(decimal _currentStorageSize)
        {
            CurrentStorageSize = _currentStorageSize;
            // Same thresholds as the constructor. With a non-positive total, the previous fraction
            // and brush are kept; MaxStorageSize is never changed here.
            if (MaxStorageSize > 0)
            {
                CurrentStorageSizePercentage = CurrentStorageSize / MaxStorageSize;
                if (CurrentStorageSizePercentage > 0.9m)
                {
                    StorageColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(("#ED6845")));
                }
                else if (CurrentStorageSizePercentage > 0.6m)
                {
                    StorageColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(("#F5BB02")));
                }
                else
                {
                    StorageColorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(("#00FB15")));
                }
            }
            StrCurrentStorageSize = CountSize(CurrentStorageSize);
            StrStorageSize = CountSize(CurrentStorageSize) + "/" + CountSize(MaxStorageSize);
        }

        /// <summary>
        /// 计算带单位的Size大小 保留2位小数
        /// </summary>
        /// <param name="storageSize">课件大小数值</param>
        /// <returns></returns>
        private string CountSize(decimal storageSize)
        {
            string strSize = "";
            // Divides by 1024 per step: 500 gives "500.00 M", 1536 gives "1.50 G", and 2097152
            // (1024×1024) gives "2.00 T". F2 rounds to two decimals.
            if (storageSize < 1024)
            {
                strSize = storageSize.ToString("F2") + " M";
            }
            else if (storageSize < 1048576)
            {
                strSize = (storageSize / 1024).ToString("F2") + " G";
            }
            else
            {
                strSize = (storageSize / 1024 / 1024).ToString("F2") + " T";
            }
            return strSize;
        }
    }
}
