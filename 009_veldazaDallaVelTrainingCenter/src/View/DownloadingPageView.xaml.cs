/*
 * Loads the downloading page markup and binds it to the shared singleton view model, so every
 * instance shows the same download state.
 */
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    ///     DownloadingPageView.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadingPageView : UserControl
    {
        public DownloadingPageView()
        {
            this.InitializeComponent();
            this.DataContext = DownloadingPageViewModel.Instance;
        }
    }
}
