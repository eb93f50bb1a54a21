/*
 * Page that binds itself to the shared cloud training package view model once it has loaded,
 * skipping the binding at design time.
 */
using veldaza.DallaVel.WPF.ViewModel.CloudTrainingPackage;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.CloudTrainingPackage
{
    /// <summary>
    /// PageCloudTrainingPackage.xaml 的交互逻辑
    /// </summary>
    public partial class PageCloudTrainingPackage : Page
    {
        public PageCloudTrainingPackage()
        {
            InitializeComponent();
            // Binding waits for Loaded, when Window.GetWindow can find the hosting window for the
            // design-mode check.
            this.Loaded += PageCloudTrainingPackage_Loaded;
        }

        private void PageCloudTrainingPackage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Globals.IsInDesignMode(Window.GetWindow(this)))
            {
                this.DataContext = PageCloudTrainingPackageViewModel.Instance;
            }
        }
    }
}
