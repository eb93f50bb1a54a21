using System.Windows;
using veldaza.Communication;
using veldaza.CloudCude.Evaluate.Model;
using PreviewViewModel = veldaza.CloudCude.Evaluate.Preview.ExerciseEvaluationViewModel;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// The exercise editor's answer view (012's preview view model and windows) for tasks that are
    /// on the platform: a task's questions as the platform previews them (CubeExercisePreView), and
    /// a student's answers (GetCubeExerciseUserRecordsNew). The instance is also 012's Instance,
    /// which its windows bind to.
    /// </summary>
    public class ExerciseEvaluationViewModel : PreviewViewModel
    {
        public static new ExerciseEvaluationViewModel Instance
        {
            get
            {
                if (!(PreviewViewModel.Instance is ExerciseEvaluationViewModel instance))
                {
                    instance = new ExerciseEvaluationViewModel();
                    PreviewViewModel.Instance = instance;
                }
                return instance;
            }
        }

        /// <summary>The mode this part's answer windows open in (1 answering, 2 submitting, 3 scores).</summary>
        public int OperationType { get; set; }

        /// <summary>
        /// Shows a group's answers and score in a group assessment (taskType 2), in this part's
        /// group window; userId 0 takes the group's record.
        /// </summary>
        public void GroupShowAnswerRecord(int userId, int trainingId, int taskType, int groupId)
        {
            GroupExerciseRecords records = TerminalPool.Read<GroupExerciseRecords>(TerminalPool.CommandList["GetCubeTrainingGroupRecords"].SetValue(
                trainingId.ToString(), groupId.ToString(), userId.ToString()));
            if (records == null)
            {
                return;
            }
            IsPreView = false;
            GroupExerciseRecordsDetail = records;
            var window = new veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage.GroupExerciseWindow(3);
            window.Owner = Globals.mainWindowNew;
            window.ShowDialog();
        }

        /// <summary>Shows a task's questions with their answers, over owner (or the main window).</summary>
        public void PreViewQuestion(int taskId, int taskType, Window owner)
        {
            ExerciseAnswerRecords records = TerminalPool.Read<ExerciseAnswerRecords>(TerminalPool.CommandList["CubeExercisePreView"].SetValue(taskId.ToString()));
            if (records == null)
            {
                return;
            }
            IsPreView = true;
            ExerciseAnswerRecordsDetail = records;
            Show(owner);
        }

        /// <summary>Shows what a student answered in an exercise or test.</summary>
        public void ShowAnswerRecordNew(int userId, int exerciseId, int taskType, string userName, int diffType)
        {
            ExerciseAnswerRecords records = TerminalPool.Read<ExerciseAnswerRecords>(TerminalPool.CommandList["GetCubeExerciseUserRecordsNew"].SetValue(
                exerciseId.ToString(), userId.ToString(), userName, "false", Globals.LoginUserInfo.EnterpriseId.ToString()));
            if (records == null)
            {
                return;
            }
            IsPreView = false;
            ExerciseAnswerRecordsDetail = records;
            Show(null);
        }

        private static void Show(Window owner)
        {
            var window = new veldaza.CloudCude.Evaluate.Preview.ExerciseEvaluationWindow();
            window.Owner = owner ?? Globals.mainWindowNew;
            window.ShowDialog();
        }
    }
}
