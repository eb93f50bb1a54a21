/*
 * A user control that binds to the static DownUpdatePageViewModel.Instance rather than creating
 * its own view model.
 */
using System.Windows.Controls;
using veldaza.DallaVel.TrainingCenter.ViewModel;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// DownUpdatePageView.xaml 的交互逻辑
    /// </summary>
    public partial class DownUpdatePageView : UserControl
    {
        public DownUpdatePageView()
        {
            InitializeComponent();
            this.DataContext = DownUpdatePageViewModel.Instance;
        }
    }
}
