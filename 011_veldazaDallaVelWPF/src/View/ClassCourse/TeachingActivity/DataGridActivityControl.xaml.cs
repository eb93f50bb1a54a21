using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// The rows of an activity list (TeachingActivityItemViewModel.ActivityViewModels): each row's
    /// DataGridActivityControlViewModel with its publish, stop and menu commands.
    /// </summary>
    public partial class DataGridActivityControl : DataGrid
    {
        public DataGridActivityControl()
        {
            InitializeComponent();
        }
    }
}
