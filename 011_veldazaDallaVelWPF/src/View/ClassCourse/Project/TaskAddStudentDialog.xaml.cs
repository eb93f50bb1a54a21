/*
 * Two-button dialog that always closes with DialogResult true. The caller tells the buttons apart
 * through the public type field: 1 for confirm and 2 for the close button.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// TaskAddStudentDialog.xaml 的交互逻辑
    /// </summary>
    public partial class TaskAddStudentDialog : CustomerWindow
    {
        /// <summary>
        /// Stays 0 until one of the buttons is clicked.
        /// </summary>
        public int type;
        public TaskAddStudentDialog()
        {
            InitializeComponent();
        }
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            type = 1;
            this.Close();

        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is true here as well, so the caller has to check type to know the
            // window was closed rather than confirmed.
            this.DialogResult = true;
            type = 2;
            this.Close();
        }
    }
}
