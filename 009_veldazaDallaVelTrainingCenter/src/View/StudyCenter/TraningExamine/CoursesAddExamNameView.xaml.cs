/*
 * Modal dialog that collects a task name, a course picked from the virtual course list and a time
 * length in minutes. The constructor loads the courses once from CourseCore and lists their titles
 * in listCourse in the same order, so a list index also indexes courses. Confirm checks the inputs
 * and copies them to TaskName and TimeLong, and the leave button sets IsCancel. The caller reads
 * these public members, plus CourseId, after the window closes.
 */
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;


namespace veldaza.DallaVel.TrainingCenter.View.StudyCenter.TraningExamine
{
    /// <summary>
    /// CoursesAddExamNameView.xaml 的交互逻辑
    /// </summary>
    public partial class CoursesAddExamNameView : Window
    {
        /// <summary>
        /// Set only by the leave button; closing through Confirm, or in any other way, leaves it
        /// false.
        /// </summary>
        public bool IsCancel { get; set; }
        public string TaskName;
        public int TimeLong;
        public byte TaskOrExam { get; set; }
        /// <summary>
        /// 初始化窗口并加载课程列表
        /// </summary>
        public CoursesAddExamNameView()
        {
            InitializeComponent();
            // Starts empty, so a caller reading it after a cancelled dialog gets an empty string
            // rather than null.
            TaskName = string.Empty;
            //初始化课程列表框
            gridCourseList.Visibility = Visibility.Collapsed;

            // The course list is loaded and the error texts are hidden only outside the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                listCourse.Items.Clear();
                //获取虚拟班级列表
                CourseCore core = new CourseCore();
                // Courses are fetched once here and kept in courses so that
                // ListCourse_SelectionChanged can map a selected index back to a course.
                courses = core.GetVirCourses();
                //加载数据
                foreach (CourseHeader c in courses)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Content = c.Title;
                    listCourse.Items.Add(item);
                }

                //设置提示信息是隐藏状态
                tbCourseError.Visibility = tbNameError.Visibility = tbTimeLongError.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 点击确认时，判断时间长度、任务名是为空——如果是；返回提示符，反一返回；
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private List<CourseHeader> courses;
        /// <summary>
        /// Stays 0 until a course is picked in the list.
        /// </summary>
        public int CourseId=0;
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in the order name, course, time, and the first that fails shows its error
            // text and returns with the window still open. The name uses IsNullOrEmpty, so a name
            // of only spaces passes; the course uses IsNullOrWhiteSpace.
            if (string.IsNullOrEmpty(tbTask.Text))
            {
                tbNameError.Visibility = Visibility.Visible;
                return;
            }
            else if (string.IsNullOrWhiteSpace(tbCourse.Text))
            {
                tbCourseError.Visibility = Visibility.Visible;
                return;
            }
            else if (string.IsNullOrWhiteSpace(tbTimeLong.Value.ToString()))
            {
                tbTimeLongError.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                TaskName = tbTask.Text;
                // The cast drops any fractional minutes, so 45.9 becomes 45.
                TimeLong = (int)tbTimeLong.Value;
                this.Close();
            }
        }
        /// <summary>
        /// 清除任务名文本框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
           tbTask.Text ="";
        }


        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            IsCancel = true;
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            // Preset buttons carry text such as "30分钟"; removing that suffix leaves the number,
            // here 30, which is parsed into tbTimeLong.
            tbTimeLong.Value = Decimal.Parse(bt.Content.ToString().Replace("分钟", ""));
        }
        /// <summary>
        /// 用户选择课程列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MyTextBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            gridCourseList.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 用户选择课程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListCourse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hides the picker, then uses the selected index directly on courses, since the items
            // were added in the same order. The title goes to tbCourse, where Confirm checks it,
            // and the Id goes to CourseId.
            this.gridCourseList.Visibility = Visibility.Collapsed;
            if (this.courses != null)
            {
                this.tbCourse.Text= courses[this.listCourse.SelectedIndex].Title;
                this.CourseId = courses[this.listCourse.SelectedIndex].Id;
            }

        }
    }
}
