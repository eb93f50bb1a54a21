/*
 * Window for group assessments, bound to the shared ExerciseEvaluationViewModel instance, with the
 * total score shown.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.CloudCude.Evaluate.Preview
{
    /// <summary>
    /// GroupExerciseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GroupExerciseWindow : MahApps.Metro.Controls.MetroWindow
    {
        public GroupExerciseWindow()
        {
            InitializeComponent();
            this.DataContext = ExerciseEvaluationViewModel.Instance;
            txtTotalScore.Visibility = System.Windows.Visibility.Visible;
        }

        private void WorkPageItem_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                scroll.UpdateLayout();
                // Scrolls by the wheel delta, e.g. 120 at offset 300 gives 180; errors are
                // ignored.
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            }
            catch
            {

            }
        }
    }
}
