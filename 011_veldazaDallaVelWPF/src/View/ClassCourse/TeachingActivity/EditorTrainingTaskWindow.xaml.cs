/*
 * Dialog that edits an existing training task. The constructor fetches the task with
 * GetPTTaskForEdit on a worker thread, then fills the name, directory label, station count and
 * slider on the UI thread. The user may pick a new package directory through the shared
 * ChoiceTrainingTaskViewModel. The sure button validates the fields and sends UpdatePTTask in the
 * same way. The directory intro comes from a new pick if one was made, otherwise from the loaded
 * task. On success the report rate is written to the ReportRate file that the create dialog reads.
 */
using veldaza.DallaVel.WPF.Model.TrainingTask;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// EditorTrainingTaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditorTrainingTaskWindow : CustomerWindow
    {
        /// <summary>
        /// ID of the task being edited; the constructor sets it, and it is sent as PTTaskId.
        /// </summary>
        private int ptTaksId { get; set; }
        /// <summary>
        /// Both IDs start from the loaded task and are replaced when the picker returns true;
        /// packageDirID is sent in the update, while packageID only goes back to the picker.
        /// </summary>
        private int packageID { get; set; }
        private int packageDirID { get; set; }

        /// <summary>
        /// Null unless a directory was picked in this dialog; btnSure_Click then falls back to the
        /// loaded task's intro.
        /// </summary>
        private Model.CloudTrainingPackage.TrainingPackagesDirsOutput packageDir { get; set; }

        /// <summary>
        /// Task as loaded from the server; null until the load succeeds, and it stays null if the
        /// load fails.
        /// </summary>
        private GetPTTaskForEditOutput GetEditorOutPut { get; set; }

        public EditorTrainingTaskWindow(int _ptTaksId)
        {
            InitializeComponent();
            CommandManager.AddPreviewExecutedHandler(this, PreviewExecuted);
            ptTaksId = _ptTaksId;
            // The overlay stays up until the load replies; if the reply or its result is null, the
            // overlay is hidden and no field is filled.
            loading.Visibility = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                // Call that waits for the reply, kept off the UI thread; the task ID is passed as
                // a string.
                var result = TerminalPool.Read<Model.ResultResponseModel<GetPTTaskForEditOutput>>(TerminalPool.CommandList["GetPTTaskForEdit"].SetValue(ptTaksId.ToString()));
                this.Dispatcher.Invoke(() =>
                {
                    loading.Visibility = Visibility.Hidden;
                    if (result != null && result.Result != null)
                    {
                        GetEditorOutPut = result.Result;

                        packageID = GetEditorOutPut.PTPackId;
                        packageDirID = GetEditorOutPut.PTPackDirId;

                        this.textTrainingTaskName.Text = GetEditorOutPut.Name;
                        this.textBlockTrainingProName.Text = GetEditorOutPut.PTPackDirName;
                        this.textGroupLimitCount.Text = GetEditorOutPut.GroupLimitCount.ToString();
                        // This can raise ptSlider_ValueChanged, which updates the labels only once
                        // the window is loaded.
                        ptSlider.Value = GetEditorOutPut.PTReportRate;
                    }

                });
            });
        }

        /// <summary>
        /// Same picker flow as in creation: on a true result, the chosen directory replaces both
        /// IDs and overwrites the task name and the label.
        /// </summary>
        private void btnChoicePro_Click(object sender, RoutedEventArgs e)
        {
            ChoiceTrainingTaskWindow window = new ChoiceTrainingTaskWindow(packageID, packageDirID);
            window.ShowDialog();
            if (window.DialogResult ?? false)
            {
                packageID = ChoiceTrainingTaskViewModel.Instance.SelectedPackage.Id; ;
                packageDirID = ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir.PTPackDirId;

                packageDir = ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir;

                this.textTrainingTaskName.Text = ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir.PTPackDirName;
                this.textBlockTrainingProName.Text = ChoiceTrainingTaskViewModel.Instance.SelectedPackageDir.PTPackDirName;
            }
        }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.textTrainingTaskName.Text.Trim()))
            {
                CustomerMssageBox.Warning("实训任务名称不能为空");
                return;
            }

            if (Convert.ToInt32(this.textGroupLimitCount.Text.Trim()) <= 0)
            {
                CustomerMssageBox.Warning("工位容量数必须大于0");
                return;
            }

            var updateModel = new CompleteUpdatePTTaskInput();
            updateModel.CourseId = PageMyCourseViewModel.Instance.SelectedCourseInfo.Id;
            updateModel.PTTaskId = this.ptTaksId;
            updateModel.Name = this.textTrainingTaskName.Text;
            updateModel.PTPackDirId = packageDirID;
            // A newly picked directory wins; otherwise the loaded task's intro is kept, or null if
            // nothing was loaded.
            updateModel.PTPackDirIntro = packageDir == null ? GetEditorOutPut?.PTPackDirIntro : packageDir.PTPackDirIntro;
            // The name is read from the label, which holds either the loaded name or the picked
            // one.
            updateModel.PTPackDirName = this.textBlockTrainingProName.Text;
            updateModel.PTReportRate = (int)ptSlider.Value;
            // Truncation keeps the two rates summing to 100, e.g. 45.9 sends 45 and 55.
            updateModel.PTProcessRate = (100 - (int)ptSlider.Value);
            updateModel.GroupLimitCount = Convert.ToInt32(this.textGroupLimitCount.Text);
            loading.Visibility = Visibility.Visible;
            // Runs UpdatePTTask on a pool thread and returns to the UI thread through
            // Dispatcher.Invoke before touching any control.
            Task.Factory.StartNew(() =>
            {
                var result = TerminalPool.Read<Model.ResultResponseModel<int>>(TerminalPool.CommandList["UpdatePTTask"].SetValue(obj: updateModel).SetLogArgs(operationSystem: Globals.OperationSystem, softVersion: Globals.SoftVersion,
                    sourceClassify: "我的课群", logContent: updateModel.Name));
                this.Dispatcher.Invoke(() =>
                {
                    loading.Visibility = Visibility.Hidden;
                    // A positive result counts as saved; setting DialogResult to true closes the
                    // dialog, and then the rate is stored so the next create dialog starts from
                    // it.
                    if (result != null && result.Result > 0)
                    {
                        this.DialogResult = true;

                        System.IO.File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "ReportRate", updateModel.PTReportRate.ToString());
                    }
                    else
                    {
                        CustomerMssageBox.Error("保存失败");
                    }
                });
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Hooked up in the constructor; it cancels Paste for every text box in the window, since
        /// pasted text bypasses the digit filter below.
        /// </summary>
        void PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //禁用粘贴操作
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds the text as it would be after the input, with any selection at the caret replaced
        /// by the typed text, and cancels the input unless the result is all digits; e.g. with "5"
        /// and the caret at the end, typing "0" gives "50" and passes, while typing "-" gives "5-"
        /// and is rejected.
        /// </summary>
        private void textGroupLimitCount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {

                string patternStr = "^[\\d]+$";
                var txt = sender as TextBox;
                if (!System.Text.RegularExpressions.Regex.IsMatch((txt).Text.Remove(txt.CaretIndex, txt.Text.Length >= txt.CaretIndex + txt.SelectionLength ? txt.SelectionLength : 0).Insert(txt.CaretIndex, e.Text), patternStr))
                    e.Handled = true;

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Space skips PreviewTextInput, so it is blocked on key down.
        /// </summary>
        private void textGroupLimitCount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// An emptied count field reverts to 1, so the parse in btnSure_Click has a number to read.
        /// </summary>
        private void textGroupLimitCount_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt.Text.Trim() == "")
            {
                txt.Text = "1";
            }
        }

        /// <summary>
        /// Relabels the report and process shares as the slider moves, e.g. 60 gives 60% and 40%;
        /// changes raised before the window is loaded are skipped.
        /// </summary>
        private void ptSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.IsLoaded)
            {
                this.tbReportRate.Text = "工单分数 " + ((int)e.NewValue).ToString() + "%";
                this.tbProcessRate.Text = "实训过程评分 " + (100 - (int)e.NewValue).ToString() + "%";
            }
        }      
    }
}
