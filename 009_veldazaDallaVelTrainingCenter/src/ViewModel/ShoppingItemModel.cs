using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 商城项的状态
    /// </summary>
    public enum ItemType
    {
        /// <summary>可下载</summary>
        CanDown,
        /// <summary>下载中</summary>
        InDown,
        /// <summary>解压中</summary>
        UnZip,
        /// <summary>需购买</summary>
        CanBuy,
        /// <summary>已下载到本机</summary>
        Local,
    }

    /// <summary>
    /// 商城项: a training tool the resource server lists for this machine, and its state here.
    /// </summary>
    public class ShoppingItemModel : ObservableObject
    {
        private ItemType itemType;
        private BitmapImage image;

        public UserVbDes UserVbDesItem { get; set; }

        public BitmapImage Image { get { return image; } set { image = value; RaisePropertyChanged(() => Image); } }

        public ItemType ItemType
        {
            get { return itemType; }
            set
            {
                itemType = value;
                RaisePropertyChanged(() => ItemType);
                RaisePropertyChanged(() => ItemTypeText);
            }
        }

        /// <summary>The state as its button reads.</summary>
        public string ItemTypeText
        {
            get
            {
                switch (ItemType)
                {
                    case ItemType.CanDown: return "下载";
                    case ItemType.InDown: return "下载中";
                    case ItemType.UnZip: return "解压中";
                    case ItemType.CanBuy: return "购买";
                    default: return "已下载";
                }
            }
        }
    }
}
