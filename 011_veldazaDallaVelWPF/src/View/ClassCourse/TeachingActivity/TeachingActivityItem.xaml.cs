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
        /// The activity grid fills the top row, and the pager sits below in an Auto-height row: it
        /// turns the list's pages (PageIndex) and takes its total (TotalCount).
        /// </summary>
        public TeachingActivityItem()
        {
            InitializeComponent();
            dataPager.PageChanged += (sender, e) => ((TeachingActivityItemViewModel)DataContext).PageIndex = e.CurrentPageIndex;
            DataContextChanged += (sender, e) =>
            {
                var viewModel = e.NewValue as TeachingActivityItemViewModel;
                if (viewModel == null)
                    return;
                dataPager.PageSize = viewModel.PageSize;
                dataPager.TotalCount = viewModel.TotalCount;
                viewModel.PropertyChanged += (o, args) =>
                {
                    if (args.PropertyName == "TotalCount")
                        dataPager.TotalCount = viewModel.TotalCount;
                };
            };
        }
    }
}
