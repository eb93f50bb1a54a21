using System.Windows.Controls;
using LiveCharts;
using LiveCharts.Wpf;
using System.Windows;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.Model.CoursePackage;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// TeachingActivityItem.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingActivityItem : UserControl
    {
        /// <summary>
        /// The code-behind only builds the XAML: the activity grid fills the top row, and the pager
        /// sits below in an Auto-height row.
        /// </summary>
        public TeachingActivityItem()
        {
            InitializeComponent();
        }
    }
}
