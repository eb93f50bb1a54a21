/*
 * Shows the shared ExerciseEvaluationViewModel and reveals controls according to the operation
 * type. Type 1 shows the countdown only for task type 4. Type 2 does the same and also shows the
 * user name and submit button and switches the list item style. Type 3 shows the user name and the
 * score.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// ExerciseEvaluationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExerciseEvaluationWindow : BaseWindow
    {
        public ExerciseEvaluationWindow()
        {
            InitializeComponent();
            DataContext = ExerciseEvaluationViewModel.Instance;
        }
        /// <summary>
        /// Chains to the default constructor, so the components and DataContext exist before any
        /// control is touched. OperationType is written on the shared singleton, so it affects
        /// every user of that instance.
        /// </summary>
        public ExerciseEvaluationWindow(int operationType, int taskType = 0) : this()
        {
            ExerciseEvaluationViewModel.Instance.OperationType = operationType;
            switch (operationType)
            {
                case 1://练习测评
                    if (taskType == 4)//测试
                    {
                        txtCountDown.Visibility = Visibility.Visible;
                    }
                    break;
                case 2://提交编辑
                    if (taskType == 4)
                    {
                        txtCountDown.Visibility = Visibility.Visible;
                    }
                    txtUserName.Visibility = Visibility.Visible;
                    btnSubmit.Visibility = Visibility.Visible;
                    questionListBox.ItemContainerStyle = this.FindResource("StarAnswerListBoxItem") as Style;
                    break;
                case 3://提交预览
                    txtUserName.Visibility = Visibility.Visible;
                    txtScore.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        private void WorkPageItem_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // The layout is updated first so that VerticalOffset is current. A wheel Delta of
                // 120 moves the offset up by 120. Any exception is ignored.
                scroll.UpdateLayout();
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            }
            catch { 
            
            }
        }
        
    }
}
