/*
 * Shows course score-level settings by giving the window a SetCourseScoreLevelViewModel, built for
 * the given course ID, as its data context; the cancel button only closes the window.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// SetCourseScoreLevelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetCourseScoreLevelWindow : CustomerWindow
    {
        public SetCourseScoreLevelWindow(int couseID)
        {
            InitializeComponent();

            this.DataContext = new SetCourseScoreLevelViewModel(couseID);
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
