/*
 * Edits an existing sign-in record of a course. The constructor loads the record by course and
 * sign id on a background task, then on the UI thread fills title, date, hour and minute and binds
 * the student entries. The confirm button checks the title and date and joins date, hour and
 * minute into one DateTime. It then sends the title, the time and every loaded entry, with its id
 * and status, as an update. A reply of 1 closes the window with DialogResult true; otherwise the
 * window stays open with a message.
 */
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.Sign;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// UpdateSignRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSignRecordWindow : CustomerWindow
    {
        int CourseID { get; set; }
        /// <summary>
        /// Identifies the record being edited and is sent back as SignId on save.
        /// </summary>
        int SignID { get; set; }

        /// <summary>
        /// The loaded record; its CourseUserSignRecords is both the list's source and the set of
        /// entries sent on save.
        /// </summary>
        GetCourseSignRecordById GetCourseSignRecordById { get; set; }


        public UpdateSignRecordWindow(int _courseID, int _signID)
        {
            this.SignID = _signID;
            this.CourseID = _courseID;
            this.InitializeComponent();
            this.loadding.Visibility = System.Windows.Visibility.Visible;

            Task.Factory.StartNew(() => 
            {
                // Both ids are passed as strings, with the course id first.
                GetCourseSignRecordById result = TerminalPool.Read<GetCourseSignRecordById>(TerminalPool.CommandList["GetCourseSignRecordById"].SetValue(new string[] {this.CourseID.ToString(),this.SignID.ToString() }));
                base.Dispatcher.Invoke((Action)(() =>
                {
                    this.loadding.Visibility = System.Windows.Visibility.Collapsed;
                    this.GetCourseSignRecordById = result;
                    this.txtSignName.Text = result.SignName;
                    // The date box gets the date part of SignTime, and the picker gets hour and
                    // minute separately. On save all three are joined again.
                    this.txtSignDate.Text = result.SignTime.ToShortDateString();
                    // Hour and minute are written without padding, so 9:05 shows as "9" and "5".
                    this.dataTimePicker.txtHour.Text = result.SignTime.Hour.ToString();
                    this.dataTimePicker.txtMinute.Text = result.SignTime.Minute.ToString();

                    this.listBox.ItemsSource = this.GetCourseSignRecordById.CourseUserSignRecords;
                    // With no entries the no-data panel shows, and saving then sends an empty
                    // list.
                    if (this.GetCourseSignRecordById.CourseUserSignRecords.Count == 0)
                    {
                        this.stack_DataNull.Visibility = System.Windows.Visibility.Visible;
                    }
                }));

            });

        }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtSignName.Text.Trim()))
            {
                CustomerMssageBox.Info("请输入标题");
                return;
            }
            DateTime signDate;
            if (string.IsNullOrEmpty(this.txtSignDate.Text.Trim()) || !DateTime.TryParse(this.txtSignDate.Text.Trim(), out signDate))
            {
                CustomerMssageBox.Info("签到时间不能为空");
                return;
            }
            UpdateSignRecordModel updateSign = new UpdateSignRecordModel();
            updateSign.SignId = this.SignID;
            updateSign.SignName = this.txtSignName.Text.Trim();
            // Unlike the create window, SignTime here is a DateTime: the date text, a space and
            // hour:minute are parsed together, so "9" and "5" give 09:05 on that date.
            updateSign.SignTime = Convert.ToDateTime(this.txtSignDate.Text.Trim() + " " + this.dataTimePicker.txtHour.Text.Trim() + ":" + this.dataTimePicker.txtMinute.Text.Trim());
            updateSign.models = new List<SignRecordModel>();
            foreach (var item in GetCourseSignRecordById.CourseUserSignRecords)
            {               
                // Each entry carries its loaded Id along with user and status; unlike the create
                // request, no per-entry time is set.
                updateSign.models.Add(
                    new SignRecordModel()
                    {
                        CourseId = this.CourseID,
                        Id = item.Id,
                        UserId = item.UserId,
                        SignStatue = item.SignStatue
                    }

                    );
            }
            this.loadding.Visibility = Visibility.Visible;
            Task.Factory.StartNew(() => {
                int result = TerminalPool.Read<int>(TerminalPool.CommandList["UpdateCourseSignRecord"]
                    .SetValue(null, updateSign)
                    .SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", "更新签到考勤_" + updateSign.SignName, "", ""));

                this.Dispatcher.Invoke((Action)(()=> 
                {
                    this.loadding.Visibility = Visibility.Collapsed;
                    // Only a reply of exactly 1 counts as saved.
                    if (result == 1)
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        CustomerMssageBox.Info("保存失败");
                    }
                }));

            });

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, and no update is
            // sent.
            this.Close();
        }
    }
}
