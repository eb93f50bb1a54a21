/*
 * Shows the scoring summary of one training task and its per-student scores. IniLoad fetches the
 * task result on a background task, stores the reply in PTTaskStu, and on the UI thread fills the
 * status, progress counts, days left, score formula and student list. Scoring a student or a group
 * opens a modal window, and IniLoad runs again when that window reports a change, so the page is
 * rebuilt from the server. Changing the end date only updates PTTaskStu and the label. Export
 * passes PTTaskStu to a Word exporter.
 */
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.TrainingTask;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using veldaza.UILibrary.Controls.Loading;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// TrainingScoreWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingScoreWindow : CustomerWindow
    {
        int ptTaskId { get; set; }
        string ptTaskName { get; set; }
        /// <summary>
        /// The last successful reply. It stays null until the first load succeeds and keeps its old
        /// value if a reload returns nothing. The click handlers read it.
        /// </summary>
        GetPTTaskStuResultOutput PTTaskStu { get; set; }
        public TrainingScoreWindow(int _ptTaskId,string _ptTaskName)
        {
            this.InitializeComponent();
            this.ptTaskId = _ptTaskId;
            this.ptTaskName = _ptTaskName;
            this.tbTaskName.Text = this.ptTaskName;           
            IniLoad();

        }


        void IniLoad()
        {
            this.loading.Visibility = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                ResultResponseModel<GetPTTaskStuResultOutput> result = TerminalPool.Read<ResultResponseModel<GetPTTaskStuResultOutput>>(TerminalPool.CommandList["GetPTTaskStuResult"].SetValue(new string[] { this.ptTaskId.ToString() }));
                base.Dispatcher.Invoke((Action)(() => 
                {
                    this.loading.Visibility = System.Windows.Visibility.Collapsed;
                    // A null reply or a null Result only hides the overlay; every field and the
                    // list keep what they showed before.
                    if (result != null && result.Result != null)
                    {
                        this.PTTaskStu = result.Result;                       
                        this.tBlockStatus.Text = PTTaskStu.CubeStatus.ToString();
                        // The rate is a fraction: 0.4567 becomes "45.67%".
                        this.tRunData.Text = (PTTaskStu.PTTaskResViewRate * 100).ToString("0.00") + "%"; //实训资料
                        // Counts are shown against the student count, so 3 comments among 20
                        // students reads "3/20".
                        this.tRunScoreStatus.Text = PTTaskStu.PTTaskCommentCount.ToString() + "/" + PTTaskStu.StuCount;
                        this.tRunReportSubmit.Text = PTTaskStu.PTTaskReportSubmitCount.ToString() + "/" + PTTaskStu.StuCount;                                          
                        if (PTTaskStu.EndDate != null)
                        {
                            // Days left compare dates only: an end date of today reads "0天" and
                            // tomorrow reads "1天". Any past date reads as ended, and a missing end
                            // date reads as unlimited.
                            if (PTTaskStu.EndDate.Value.Date >= DateTime.Now.Date)
                                this.tRunEndDate.Text = (PTTaskStu.EndDate.Value.Date - DateTime.Now.Date).Days + "天";
                            else
                                this.tRunEndDate.Text = "已结束";
                        }
                        else
                            this.tRunEndDate.Text = "没限制";
                        // An ended status overrides the date text, even when the end date is still
                        // ahead.
                        if (PTTaskStu.CubeStatus == CubeStatusEnum.已结束)
                            this.tRunEndDate.Text = "已结束";

                        this.tBlockScoreStandard.Text = string.Format("实训分数=任务工单分数*{0}%+实训过程分数*{1}%", PTTaskStu.PTReportRate, PTTaskStu.PTProcessRate);
                        // Only UnderLine group tasks show the group scoring button. For other
                        // tasks, the group column in the list template is shrunk to zero width and
                        // each row is flagged as having no group column.
                        if (PTTaskStu.PTGroupType == PTGroupTypeEnum.UnderLine)
                            this.btnGroupScore.Visibility = System.Windows.Visibility.Visible;
                        else
                        {
                            // FindName searches the list box's applied template, so that template
                            // needs an element with this name.
                            ColumnDefinition groupHeadColumns = this.stuScoreViewListBox.Template.FindName("groupHeadCloumn", this.stuScoreViewListBox) as ColumnDefinition;
                            groupHeadColumns.Width = new GridLength(0, GridUnitType.Pixel);
                            PTTaskStu.PTTaskStuDetails.ForEach(g=>g.IsGroupCloumn=false);                                               
                        }                                                           
                        // Binding happens after the group flags are set, so rows are created with
                        // those values already in place.
                        this.stuScoreViewListBox.ItemsSource = PTTaskStu.PTTaskStuDetails;
                    }
                }));
                                                                  
            });
        }

        private void btnTrainingScore_Click(object sender, RoutedEventArgs e)
        {
            CustomerButton btn = sender as CustomerButton;
            // The button sits in a list row, so its DataContext is that row's student detail; a
            // click from any other context does nothing.
            PTTaskStuDetail ptStuscore = btn.DataContext as PTTaskStuDetail;
            if (ptStuscore != null)
            {
                StudentScoreWindow score = new StudentScoreWindow(this.PTTaskStu, (int)ptStuscore.UserId,this.ptTaskName);
                score.ShowDialog();
                // The page reloads only when the score window reports a change through diaResult.
                if (score.diaResult)
                    IniLoad();
            }
        }

        //群组评价
        private void btnGroupScore_Click(object sender, RoutedEventArgs e)
        {
            // Group scoring needs at least one student with a non-null, non-empty group name.
            if (!this.PTTaskStu.PTTaskStuDetails.Any(g=>g.GroupName!="" &&g.GroupName!=null))
            {
                CustomerMssageBox.Info("暂无分组，无法评价");
                return;
            }
            GroupScoreWindow groupScoreWin = new GroupScoreWindow(this.PTTaskStu.PTTaskId, this.ptTaskName);
            groupScoreWin.ShowDialog();
            if (groupScoreWin.diaResult)
                IniLoad();
        }

        //设置任务时间
        private void tRunEndDate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Editing is blocked before data has loaded and once the task has ended.
            if (this.PTTaskStu == null || this.PTTaskStu.CubeStatus == CubeStatusEnum.已结束)
                return;
            TrainingTask.SettingEndDataWindow endDateWindow = new TrainingTask.SettingEndDataWindow(this.ptTaskId,this.PTTaskStu?.EndDate);
            endDateWindow.ShowDialog();
            // On confirm, only the cached end date and the label are updated, with the same day
            // count as IniLoad; no reload is made.
            if (endDateWindow.DialogResult.Value)
            {
                this.PTTaskStu.EndDate = endDateWindow.EndDate.Date;
                // This handler already runs on the UI thread, so Invoke runs the update at once.
                base.Dispatcher.Invoke((Action)(()=> 
                {
                    if (endDateWindow.EndDate.Date >= System.DateTime.Now.Date)
                        this.tRunEndDate.Text = (endDateWindow.EndDate.Date - System.DateTime.Now.Date).Days + "天";
                    else
                        this.tRunEndDate.Text = "已结束";
                }));
            }               
        }

        private void btnExportWord_Click(object sender, RoutedEventArgs e)
        {
            this.loading.Visibility = Visibility.Visible;
            // The exporter returns a nullable result: true and false each show a message, and null
            // shows none.
            bool? res = new ExportWord.TrainingRecordScore().StudentListExportWord(this.PTTaskStu);
            if (res == true)
                CustomerMssageBox.Info("导出成功");
            else if (res == false)
                CustomerMssageBox.Info("导出失败，请检查文件是否被占用");
            this.loading.Visibility = Visibility.Collapsed;
        }
    }
}
