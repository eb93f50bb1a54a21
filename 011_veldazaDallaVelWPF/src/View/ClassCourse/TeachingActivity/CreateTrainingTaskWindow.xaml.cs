/*
 * Dialog that creates a training task for the course selected in PageMyCourseViewModel from a
 * training-package directory the user picks. The picker dialog hands its choice back through the
 * shared ChoiceTrainingTaskViewModel singleton. The sure button validates the input, sends a
 * CreatePTTask command on a worker thread and moves the result back to the UI thread. The slider
 * splits 100 points between the report score and the process score. After a successful save, the
 * chosen rate is kept in a ReportRate file in the application base directory and read here to
 * preset the slider.
 */
using veldaza.DallaVel.WPF.Model.CloudTrainingPackage;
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
    /// CreateTrainingTaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateTrainingTaskWindow : CustomerWindow
    {
        /// <summary>
        /// Package ID from the last picker result; it is only handed back to the picker and is not
        /// sent in the create request.
        /// </summary>
        private int packageID { get; set; }
        /// <summary>
        /// Directory ID sent as PTPackDirId; it stays 0 until a directory is picked.
        /// </summary>
        private int packageDirID { get; set; }

        /// <summary>
        /// Picked directory, null until the picker returns true, in which case the request carries
        /// a null intro and name.
        /// </summary>
        private TrainingPackagesDirsOutput packageDir { get; set; }

        public CreateTrainingTaskWindow()
        {
            InitializeComponent();
            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "ReportRate"))
            {
                var value = System.IO.File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "ReportRate");
                // Value is set before the window is loaded, so ptSlider_ValueChanged skips its
                // label update and the two labels are filled by hand below; e.g. a stored 70 shows
                // 70% report and 30% process.
                this.ptSlider.Value = Convert.ToDouble(value);
                this.tbReportRate.Text = "工单分数 " + value + "%";
                this.tbProcessRate.Text = "实训过程评分 " + (100 - Convert.ToDouble(value)) + "%";
            }
            var vm = ChoiceTrainingTaskViewModel.Instance;
            // Registered on the window, so Paste is cancelled for every text box in it; pasted
            // text does not pass through PreviewTextInput, so this keeps non-digits out of the
            // count field.
            CommandManager.AddPreviewExecutedHandler(this, PreviewExecuted);
        }

        /// <summary>
        /// Opens the picker with the current IDs and, only if it returns true, copies the chosen
        /// package and directory from the shared view model; the directory name overwrites both the
        /// task name and the label.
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

        /// <summary>
        /// Checks the name and station count, builds the request from the fields and the slider,
        /// and sends it off the UI thread while the loading overlay shows.
        /// </summary>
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

            var createModel = new CompletePTTaskInput();
            createModel.CourseId = PageMyCourseViewModel.Instance.SelectedCourseInfo.Id;
            createModel.Name = this.textTrainingTaskName.Text;
            createModel.PTPackDirId = packageDirID;
            createModel.PTPackDirIntro = packageDir?.PTPackDirIntro;
            createModel.PTPackDirName = packageDir?.PTPackDirName;
            // Casting truncates, so a slider at 70.6 sends 70 for the report and 30 for the
            // process, keeping the pair summing to 100.
            createModel.PTReportRate = (int)ptSlider.Value;
            createModel.PTProcessRate = (100 - (int)ptSlider.Value);
            createModel.GroupLimitCount = Convert.ToInt32(this.textGroupLimitCount.Text);
            loading.Visibility = Visibility.Visible;
            // TerminalPool.Read waits for the reply, so it runs on a pool thread; controls are
            // touched only inside Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {
                var result = TerminalPool.Read<Model.ResultResponseModel<int>>(TerminalPool.CommandList["CreatePTTask"].SetValue(obj: createModel).SetLogArgs(operationSystem: Globals.OperationSystem, softVersion: Globals.SoftVersion, 
                    sourceClassify: "我的课群", logContent: createModel.Name));
                this.Dispatcher.Invoke(() =>
                {
                    loading.Visibility = Visibility.Hidden;
                    // Success means a non-null reply with a positive result; setting DialogResult
                    // closes the dialog and returns true to the caller, and then the rate is
                    // stored for the next window.
                    if (result != null && result.Result > 0)
                    {
                        this.DialogResult = true;

                        System.IO.File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "ReportRate", createModel.PTReportRate.ToString());
                    }
                    else
                    {
                        CustomerMssageBox.Error("创建任务失败");
                    }

                });
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //禁用粘贴操作
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Tests the text as it would look after the input: any selection at the caret is removed
        /// and the typed text is inserted there, and the input is cancelled unless the whole result
        /// is one or more digits. E.g. with "12", the caret at 1 and nothing selected, typing "a"
        /// gives "1a2" and is rejected, while typing "3" gives "132" and is allowed.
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
        /// The IsLoaded check skips changes raised before the window is loaded, such as the one set
        /// in the constructor.
        /// </summary>
        private void ptSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.IsLoaded)
            {
                if (this.IsLoaded)
                {
                    this.tbReportRate.Text = "工单分数 " + ((int)e.NewValue).ToString() + "%";
                    this.tbProcessRate.Text = "实训过程评分 " + (100 - (int)e.NewValue).ToString() + "%";
                }
            }
        }

        /// <summary>
        /// Space does not reach PreviewTextInput in a WPF TextBox, so it is blocked on key down
        /// instead.
        /// </summary>
        private void textGroupLimitCount_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

       
        /// <summary>
        /// Puts 1 back into an emptied count field, so the sure button has a number to parse.
        /// </summary>
        private void textGroupLimitCount_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt.Text.Trim() == "")
            {
                txt.Text = "1";
            }
        }

        private void ptSlider_MouseWheel(object sender, MouseWheelEventArgs e)
        {

            
        }
        private void ptSlider_MouseMove(object sender, MouseEventArgs e)
        {
        }
    }
}
