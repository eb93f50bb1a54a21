/*
 * Creates a sign-in record for one course. The constructor fills a default title and date, then
 * loads the course's student sign entries on a background task and binds them to the list on the
 * UI thread. The confirm button checks the title and date and copies every loaded entry, with its
 * current status, into a create request. That request is sent on another background task. A reply
 * of 1 closes the window with DialogResult true, and any other reply leaves it open with a
 * message.
 */
using veldaza.DallaVel.WPF.Model;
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
    /// CreateSignRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateSignRecordWindow : CustomerWindow
    {

        /// <summary>
        /// The course whose entries are loaded, and the course that every created record is tagged
        /// with.
        /// </summary>
        int CourseID { get;set; }

        /// <summary>
        /// Reply of the load started in the constructor; its UserCourseSignRecords is both the
        /// list's source and the set of entries submitted on confirm, so the entries shown are the
        /// entries sent.
        /// </summary>
        GetCourseSignRecords GetCourseSignRecords { get; set; }


        public CreateSignRecordWindow(int _courseID) 
        {
            CourseID = _courseID;
            InitializeComponent();

            // The default title is the prefix plus a 14-digit timestamp in yyyyMMddHHmmss form, so
            // windows opened in different seconds get different titles.
            this.txtSignName.Text = "签到" + DateTime.Now.ToString("yyyyMMddHHmmss");
            // The date box is prefilled with the current date, so the empty check only
            // fails if the user clears it.
            this.txtSignDate.Text = DateTime.Now.ToShortDateString();
            this.loadding.Visibility = System.Windows.Visibility.Visible;
            // The read runs off the UI thread, and controls are touched only inside
            // Dispatcher.Invoke; the loading overlay stays visible until that callback runs.
            Task.Factory.StartNew(() => 
            {
                GetCourseSignRecords result = TerminalPool.Read<GetCourseSignRecords>(TerminalPool.CommandList["GetCourseSignRecords"].SetValue(new string[]{ this.CourseID.ToString()}));
                base.Dispatcher.Invoke((Action)(() =>
                {
                    this.loadding.Visibility = System.Windows.Visibility.Collapsed;
                    GetCourseSignRecords = result;
                    this.listBox.ItemsSource = this.GetCourseSignRecords.UserCourseSignRecords;
                    // An empty entry list shows the no-data panel, and a confirm then sends a
                    // request with no records.
                    if (this.GetCourseSignRecords.UserCourseSignRecords.Count == 0) 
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
            // TryParse rejects text that is not a date, so only the date box is checked here; hour
            // and minute are taken as typed.
            if (string.IsNullOrEmpty(this.txtSignDate.Text.Trim()) || !DateTime.TryParse(this.txtSignDate.Text.Trim(), out signDate)) 
            {
                CustomerMssageBox.Info("请输入签到时间");
                return;
            }
            CreateSignRecordModel createSign = new CreateSignRecordModel();
            createSign.CourseId = this.CourseID;
            createSign.SignName = this.txtSignName.Text.Trim();
            // SignTime is built as text, not as a DateTime: the date box, a space, then hour and
            // minute joined by a colon, so hour "8" and minute "5" give the date followed by "
            // 8:5".
            createSign.SignTime = this.txtSignDate.Text.Trim() +" "+ this.dataTimePicker.txtHour.Text.Trim()+":"+this.dataTimePicker.txtMinute.Text.Trim();
            createSign.SignRecords = new List<SignRecordModel>();
            foreach (var item in GetCourseSignRecords.UserCourseSignRecords)
            {
                // Each per-student record takes only the date box's value as its time, which
                // Convert.ToDateTime turns into midnight of that day; the chosen hour and minute
                // go only into SignTime above.
                createSign.SignRecords.Add(
                new SignRecordModel()
                {
                    CourseId = this.CourseID,
                    UserId=item.UserId,
                    SignStatue=item.SignStatue,
                    SignTime=Convert.ToDateTime( this.txtSignDate.Text.Trim()),
                }
                );
            }
            this.loadding.Visibility = System.Windows.Visibility.Visible;
            Task.Factory.StartNew(() => {
                // createSign is passed as the command's value, and SetLogArgs receives the section
                // name and an action label ending in the sign title.
                int result = TerminalPool.Read<int>(TerminalPool.CommandList["CreateSignRecords"]
                    .SetValue(null, createSign)
                    .SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", "创建签到考勤_" + createSign.SignName, "", ""));

                this.Dispatcher.Invoke((Action)(()=> 
                {
                    this.loadding.Visibility = System.Windows.Visibility.Collapsed;
                    // Only a reply of exactly 1 counts as success.
                    if (result == 1)
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        CustomerMssageBox.Info("创建失败");
                    }
                }));

            });
            
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
    }
}
