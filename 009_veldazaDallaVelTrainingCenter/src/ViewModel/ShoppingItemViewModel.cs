using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    /// <summary>
    /// 商城项详情: the shop's chosen item (Page.SelectedItem), with the way back to the list.
    /// </summary>
    public class ShoppingItemViewModel : ViewModelBase
    {
        private RelayCommand _goBackCommand;

        public ShoppingPageViewModel Page => ShoppingPageViewModel.Instance;

        public RelayCommand GoBackCommand
        {
            get { return _goBackCommand ?? (_goBackCommand = new RelayCommand(() => Messenger.Default.Send(1, "ShowView"))); }
        }
    }
}
