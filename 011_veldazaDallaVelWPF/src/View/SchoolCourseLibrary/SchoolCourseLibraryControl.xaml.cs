/*
 * Enables or disables the delete button of the school course library list according to what
 * listbox currently has selected.
 */
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel;
using System.Windows.Media.Animation;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.WPF.View.SchoolCourseLibrary
{
    public partial class SchoolCourseLibraryControl : UserControl
    {
        public SchoolCourseLibraryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// listbox 选中改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection, the delete button is turned off.
            if (listbox.SelectedIndex == -1)
            {
                btnDelete.IsEnabled = false;
            }
            else
            {
                // The button is enabled only when the selected item is a ShareCourseDto. For any
                // other item type, btnDelete keeps whatever state it had before.
                ShareCourseDto course = (sender as ListBox).SelectedItem as ShareCourseDto;
                if (course != null)
                {
                    btnDelete.IsEnabled = true;
                }
            }
        }

    }
}
