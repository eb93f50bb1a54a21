/*
 * Code-behind for the school course library item view bound to
 * SchoolCourseLibraryItemViewModel.Instance. It keeps the navigation strip scrolled to its end and
 * collapses or restores a grid row and column from two toggles.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.Common;

namespace veldaza.DallaVel.WPF.View.SchoolCourseLibrary
{
    public partial class SchoolCourseLibraryItemControl : UserControl
    {
        public SchoolCourseLibraryItemControl()
        {
            InitializeComponent();
            this.DataContext = SchoolCourseLibraryItemViewModel.Instance;
        }

        private void NavigateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // scroNavigate jumps to its right end after every navigation selection change, keeping
            // the newest entry in view.
            scroNavigate.ScrollToRightEnd();
        }

        private void toggle_Checked(object sender, RoutedEventArgs e)
        {
            // One star gives row1 a share of the leftover height. Zero pixels hides it.
            row1.Height = new GridLength(1, GridUnitType.Star);
        }

        private void toggle_Unchecked(object sender, RoutedEventArgs e)
        {
            row1.Height = new GridLength(0, GridUnitType.Pixel);
        }

        private void toggleHorizaontal_Checked(object sender, RoutedEventArgs e)
        {
            // 3.5 star makes column1 3.5 times as wide as a 1-star column. 0 star gives it no
            // width.
            column1.Width = new GridLength(3.5, GridUnitType.Star);
        }

        private void toggleHorizaontal_Unchecked(object sender, RoutedEventArgs e)
        {
            column1.Width = new GridLength(0, GridUnitType.Star);
        }
    }
}
