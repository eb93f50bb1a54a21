/*
 * Code-behind for a page that, right in its constructor, binds to the shared
 * PageTransMissionViewModel instance, without checking for design mode.
 */
using veldaza.DallaVel.WPF.ViewModel.TransMission;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.TransMission
{
    /// <summary>
    /// PageTransMission.xaml 的交互逻辑
    /// </summary>
    public partial class PageTransMission : Page
    {
        public PageTransMission()
        {
            InitializeComponent();
            this.DataContext = PageTransMissionViewModel.Instance;
        }
    }
}
