/*
 * Window for previewing exercises, bound to the shared ExerciseEvaluationViewModel instance; it
 * always shows the total score and shows the countdown only when the current page's TaskType is 4
 * (test).
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.CloudCude.Evaluate.Preview
{
    /// <summary>
    /// ExerciseEvaluationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExerciseEvaluationWindow : MetroWindow
    {
        public ExerciseEvaluationWindow()
        {
            InitializeComponent();
            this.DataContext = ExerciseEvaluationViewModel.Instance;
            txtTotalScore.Visibility = Visibility.Visible;
            if (veldaza.CloudCude.Evaluate.Globals.evaluateViewModel.pageViewModel.TaskType == 4)
            {
                txtCountDown.Visibility = Visibility.Visible;
            }
        }

        private void WorkPageItem_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                scroll.UpdateLayout();
                // Wheel delta is subtracted from the offset, e.g. a delta of 120 at offset 300
                // moves to 180; any error is swallowed.
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            }
            catch
            {

            }
        }
    }
}
