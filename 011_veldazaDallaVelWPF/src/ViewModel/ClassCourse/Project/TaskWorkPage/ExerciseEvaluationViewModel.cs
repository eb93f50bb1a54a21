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
