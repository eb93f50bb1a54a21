/*
 * Provides a group exercise evaluation window bound to the shared ExerciseEvaluationViewModel
 * instance. The parameterless constructor builds the components and sets the binding. The overload
 * runs it first, then uses an operation type code to show or hide the score, total, answer, group
 * name and submit elements. A mouse-wheel handler scrolls the outer scroll viewer by hand.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    public partial class GroupExerciseWindow : BaseWindow
    {
        public GroupExerciseWindow()
        {
            InitializeComponent();
            this.DataContext = ExerciseEvaluationViewModel.Instance;
        }

        /// <summary>
        /// Chaining to this() makes sure the named elements exist before their visibility changes;
        /// a code other than 1, 2 or 3 leaves the XAML defaults as they are.
        /// </summary>
        public GroupExerciseWindow(int operationType)
            : this()
        {
            switch (operationType)
            {
                case 1: //小组成绩
                    txtTotalScore.Visibility = Visibility.Visible;
                    // Replacing the RemarkVisiblility window resource hides the elements that look
                    // up that key.
                    this.Resources["RemarkVisiblility"] = Visibility.Collapsed;
                    break;
                case 2: //查看小组答题情况
                    stackAnswer.Visibility = Visibility.Visible;
                    txtScore.Visibility = Visibility.Collapsed;
                    txtTotalScore.Visibility = Visibility.Visible;
                    btnSubmit.Visibility = Visibility.Visible;
                    // If the StarAnswerListBoxItem style is not found, TryFindResource returns
                    // null and the item container style is cleared.
                    questionListBox.ItemContainerStyle = TryFindResource("StarAnswerListBoxItem") as Style;
                    break;
                case 3: //联网状态下小组成绩
                    txtGroupName.Visibility = Visibility.Visible;
                    txtScore.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void WorkPageItem_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                scroll.UpdateLayout();
                // Subtracting Delta moves the view up for a forward wheel turn: a delta of 120 at
                // offset 300 gives 180. Any exception is swallowed, so a failed scroll does not
                // break the window.
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            }
            catch { }
        }
    }
}
