/*
 * Code-behind for a course package item view bound to CloudCoursePackageItemViewModel.Instance.
 * Its handlers resize a grid row and column from two toggles and keep a navigation strip scrolled
 * to its end. They also swap the main listbox between a wrap style and a title style, which the
 * Loaded handler looks up and caches.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;

namespace veldaza.DallaVel.WPF.View.CloudCoursePackage
{
    /// <summary>
    /// CloudCoursePackageItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class CloudCoursePackageItemControl : UserControl
    {
        /// <summary>
        /// Both styles stay null until the Loaded handler runs. TryFindResource returns null if a
        /// key is not found.
        /// </summary>
        private Style listBoxWrapStyle;
        private Style listBoxTitleStyle;
        public CloudCoursePackageItemControl()
        {
            InitializeComponent();
            this.Loaded += CloudCoursePackageItemControl_Loaded;
            this.DataContext = CloudCoursePackageItemViewModel.Instance;
        }

        /// <summary>
        /// The styles are looked up on Loaded rather than in the constructor because resources from
        /// the element tree the control sits in can be found at that point.
        /// </summary>
        private void CloudCoursePackageItemControl_Loaded(object sender, RoutedEventArgs e)
        {

            listBoxWrapStyle = this.TryFindResource("WrapListBoxStyle") as Style;
            listBoxTitleStyle = this.TryFindResource("TiTleListBoxStyle") as Style;
        }

        private void NavigateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolling scroNavigate to its right end keeps the most recent navigation entry in
            // view after any change of selection.
            scroNavigate.ScrollToRightEnd();
        }

        private void toggle_Checked(object sender, RoutedEventArgs e)
        {
            // One star lets row1 share the leftover height. Zero pixels collapses the row
            // completely.
            row1.Height = new GridLength(1, GridUnitType.Star);
        }

        private void toggle_Unchecked(object sender, RoutedEventArgs e)
        {
            row1.Height = new GridLength(0, GridUnitType.Pixel);
        }

        private void toggleHorizaontal_Checked(object sender, RoutedEventArgs e)
        {
            // At 3.5 star, column1 takes 3.5 parts of the leftover width for every one part given
            // to a 1-star column.
            column1.Width = new GridLength(3.5, GridUnitType.Star);
        }

        private void toggleHorizaontal_Unchecked(object sender, RoutedEventArgs e)
        {
            column1.Width = new GridLength(0, GridUnitType.Star);
        }

        private void btnBrowserChange_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both unchecked and indeterminate select the title
            // style.
            if (btnBrowserChange.IsChecked == true)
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
