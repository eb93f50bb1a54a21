/*
 * Shows a window listing students' exercise scores, bound to the shared
 * ExerciseScoreRecordViewModel instance, and re-sorts that list when a sort header is clicked. The
 * constructor looks up two radio buttons inside the list box template. The click handler looks
 * them up again and uses the clicked border's Tag to choose score or submit-time ordering. It
 * flips the matching radio button to choose the direction, then rebuilds the view model's
 * StudentScoreDetailList in place, so the bound list shows the new order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// ExerciseScoreRecordControl.xaml 的交互逻辑
    /// </summary>
    public partial class ExerciseScoreRecordControl : CustomerWindow
    {

        /// <summary>
        /// 按分数的RadioButton
        /// </summary>
        private RadioButton scoreRadioButton { get; set; }

        /// <summary>
        /// 按提交时间的RadioButton
        /// </summary>
        private RadioButton submitTimeRadioButton { get; set; }

        /// <summary>
        /// 作业题成绩记录
        /// </summary>
        public ExerciseScoreRecordControl()
        {
            InitializeComponent();
            this.DataContext = ExerciseScoreRecordViewModel.Instance;
            // FindName searches the list box's control template, so the names shortScore and
            // shortTime must exist there; a missing name leaves the field null.
            scoreRadioButton = listbox.Template.FindName("shortScore", listbox) as RadioButton;
            submitTimeRadioButton = listbox.Template.FindName("shortTime", listbox)as RadioButton;
        }

        /// <summary>
        /// 选择排列学生列表的方式
        /// </summary>
        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The buttons are fetched again on every click, using the template as it stands at
            // that moment.
            scoreRadioButton = listbox.Template.FindName("shortScore", listbox) as RadioButton;
            submitTimeRadioButton = listbox.Template.FindName("shortTime", listbox) as RadioButton;
            Border border = sender as Border;
            // Clicks on a border without a Tag are ignored and leave the list untouched.
            if (border != null && border.Tag != null)
            {
                // The items are copied into a new list first because the next line empties the
                // bound collection, and the copy is what gets ordered and re-added.
                List<StudentScoreInfo> sortQuicList = ExerciseScoreRecordViewModel.Instance.StudentScoreDetailList.ToList();
                ExerciseScoreRecordViewModel.Instance.StudentScoreDetailList.Clear();
                // The Tag text decides the sort key: one value sorts by Score, the other by
                // EndDate; any other Tag leaves the collection empty after the Clear above.
                if (border.Tag.ToString() == "分数")
                {
                    // Each click flips the check state, so repeated clicks alternate the
                    // direction: false becomes true and sorts ascending, true becomes false and
                    // sorts descending, and a null state stays null and sorts descending.
                    scoreRadioButton.IsChecked = !scoreRadioButton.IsChecked;
                    // Only the radio button of the active key is shown as the sort indicator.
                    scoreRadioButton.Visibility = System.Windows.Visibility.Visible;
                    submitTimeRadioButton.Visibility = System.Windows.Visibility.Collapsed;
                    if (scoreRadioButton.IsChecked == true)
                    {
                        // Items are added back one by one into the same collection the view is
                        // bound to; for scores 80, 60 and 90 the new order is 60, 80, 90.
                        foreach (StudentScoreInfo info in sortQuicList.OrderBy(s => s.Score))
                        {
                            ExerciseScoreRecordViewModel.Instance.StudentScoreDetailList.Add(info);
                        }
                    }
                    else
                    {
                        foreach (StudentScoreInfo info in sortQuicList.OrderByDescending(s => s.Score))
                        {
                            ExerciseScoreRecordViewModel.Instance.StudentScoreDetailList.Add(info);
                        }
                    }
                }
                else if (border.Tag.ToString() == "时间")
                {
                    // This is the same toggle as the score branch, applied to the submit-time
                    // button.
                    submitTimeRadioButton.IsChecked = !submitTimeRadioButton.IsChecked;
                    scoreRadioButton.Visibility = System.Windows.Visibility.Collapsed;
                    submitTimeRadioButton.Visibility = System.Windows.Visibility.Visible;
                    if (submitTimeRadioButton.IsChecked == true)
                    {
                        // When checked, the earliest EndDate comes first; otherwise the latest
                        // comes first.
                        foreach (StudentScoreInfo info in sortQuicList.OrderBy(s => s.EndDate))
                        {
                            ExerciseScoreRecordViewModel.Instance.StudentScoreDetailList.Add(info);
                        }
                    }
                    else
                    {
                        foreach (StudentScoreInfo info in sortQuicList.OrderByDescending(s => s.EndDate))
                        {
                            ExerciseScoreRecordViewModel.Instance.StudentScoreDetailList.Add(info);
                        }
                    }
                }
            }
        }
    }
}
