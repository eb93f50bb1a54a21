/*
 * A dialog window that joins the student to a course by the code typed in. Join_Click turns away a
 * blank code, asks StudentCore to join with the trimmed code, maps the returned header to a model,
 * raises accept and closes. If the join throws, its message is shown and the window stays open for
 * another try.
 */
using System;
using System.Windows;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Joins the student to the course of the code entered; accept tells of the course joined.
    /// </summary>
    public partial class StuCourseAddView : Window
    {
        public StuCourseAddView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised only after Header and HeaderModel are both set, so handlers can read them.
        /// </summary>
        public event EventHandler accept;

        /// <summary>The course joined.</summary>
        public CourseHeader Header { get; private set; }

        public CourseHeaderModel HeaderModel { get; private set; }

        private void Join_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(courseCode.Text))
            {
                JMessageBox.Show(false, "请输入课程码。");
                return;
            }
            try
            {
                Header = new StudentCore().JoinCourse_Stu(courseCode.Text.Trim());
            }
            catch (Exception ex)
            {
                JMessageBox.Show(false, ex.Message);
                return;
            }
            HeaderModel = ItemMapper.CourseHeader2CourseHeaderModel(Header);
            accept?.Invoke(this, EventArgs.Empty);
            Close();
        }
    }
}
