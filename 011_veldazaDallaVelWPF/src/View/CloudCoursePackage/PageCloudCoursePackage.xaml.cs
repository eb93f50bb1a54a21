/*
 * Hosts the cloud course package page and binds it to PageCloudCoursePackageViewModel.Instance
 * once loaded.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using System.Windows.Media.Animation;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.WPF.View.CloudCoursePackage
{
    public partial class PageCloudCoursePackage : Page
    {
        public PageCloudCoursePackage()
        {
            InitializeComponent();
            this.Loaded += PageCloudCoursePackage_Loaded;
        }

        private void PageCloudCoursePackage_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is attached only outside design mode, so the designer renders the
            // page without creating it.
            if (!Globals.IsInDesignMode(Window.GetWindow(this)))
            {
                this.DataContext = PageCloudCoursePackageViewModel.Instance;
            }
        }

    }
}
