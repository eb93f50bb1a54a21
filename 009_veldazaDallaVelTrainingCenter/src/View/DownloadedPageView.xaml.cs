/*
 * Code-behind for a page whose data context is the shared DownloadedPageViewModel.Instance. Each
 * construction rebinds that same instance and then asks it to load its downloaded items.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.TrainingCenter.ViewModel;
namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// DownloadedPageView.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadedPageView : UserControl
    {
        public DownloadedPageView()
        {
            InitializeComponent();
            //绑定后台
            this.DataContext = DownloadedPageViewModel.Instance;
            // This runs after the binding is set, so every new instance of this view calls
            // InitDownloaded again on the shared view model.
            DownloadedPageViewModel.Instance.InitDownloaded();
        }
    }
}
