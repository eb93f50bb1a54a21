using System.Collections.Generic;
using System.Windows;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Student
{
    /// <summary>
    /// Picks the students of a course from the school's students (SelectStudentViewModel), starting
    /// from those already chosen. DialogResult is true when the choice is confirmed; the chosen
    /// students are then SelectStudentViewModel.Instance.SelectStudentList.
    /// </summary>
    public partial class SelectStudent : CustomerWindow
    {
        public SelectStudent(IList<int> selectUserIds)
        {
            InitializeComponent();
            DataContext = SelectStudentViewModel.Instance;
            SelectStudentViewModel.Instance.InitializeComponent(selectUserIds);
        }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
