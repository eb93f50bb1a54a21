/*
 * Code-behind for a user control that only builds the element tree declared in its XAML; it keeps
 * no state and sets no data context, so its bindings use the context inherited from its parent.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// ControlClassCourseList.xaml 的交互逻辑
    /// </summary>
    public partial class ControlClassCourseList : System.Windows.Controls.UserControl
    {
        public ControlClassCourseList()
        {
            // Creates the named elements from the markup, so it must run before any of them is
            // touched.
            InitializeComponent();
        }

        private void listbox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
    }
}
