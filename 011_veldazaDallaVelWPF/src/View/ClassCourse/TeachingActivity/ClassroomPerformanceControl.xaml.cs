/*
 * Code-behind that binds the control's view to the shared ClassroomPerformanceViewModel singleton,
 * so every instance displays the same performance data.
 */
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Defaults;
using LiveCharts.Wpf;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    public partial class ClassroomPerformanceControl
    {
        public ClassroomPerformanceControl()
        {
            InitializeComponent();
            this.DataContext = ClassroomPerformanceViewModel.Instance;
        }
    }
}
