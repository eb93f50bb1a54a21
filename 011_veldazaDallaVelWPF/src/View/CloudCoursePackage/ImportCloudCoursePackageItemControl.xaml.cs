/*
 * Code-behind for the import item view bound to ImportCloudCoursePackageItemViewModel.Instance. It
 * keeps the navigation strip scrolled to its end. It also switches listbox between a wrap style
 * and a title style, which the Loaded handler looks up and caches.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;

namespace veldaza.DallaVel.WPF.View.CloudCoursePackage
{
    /// <summary>
    /// ImportCloudCoursePackageItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImportCloudCoursePackageItemControl : UserControl
    {
        private Style listBoxWrapStyle;
        private Style listBoxTitleStyle;
        public ImportCloudCoursePackageItemControl()
        {
            InitializeComponent();
            this.Loaded+=ImportCloudCoursePackageItemControl_Loaded;
            this.DataContext = ImportCloudCoursePackageItemViewModel.Instance;
        }

        private void NavigateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change of navigation selection scrolls scroNavigate to the right end, so the
            // latest entry stays visible.
            scroNavigate.ScrollToRightEnd();
        }

        private void ImportCloudCoursePackageItemControl_Loaded(object sender, RoutedEventArgs e)
        {
           
            // The lookups happen on Loaded, and until then both fields are null. A missing key
            // also leaves its field null.
            listBoxWrapStyle = this.TryFindResource("WrapListBoxStyle") as Style;
            listBoxTitleStyle=this.TryFindResource("TiTleListBoxStyle") as Style;
        }

        private void btnBrowserChange_Click(object sender, RoutedEventArgs e)
        {
            // Only a checked state gives the wrap style. Unchecked or null gives the title style.
            if(btnBrowserChange.IsChecked==true)
            {
                listbox.Style = listBoxWrapStyle;
            }
            else
            {
                listbox.Style = listBoxTitleStyle;
            }
        }


    }
}
