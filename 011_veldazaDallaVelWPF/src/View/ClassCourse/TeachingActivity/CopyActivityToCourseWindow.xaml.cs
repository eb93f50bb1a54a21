/*
 * Runs a dialog that copies one teaching activity to a course the user picks. The constructor
 * lists the shared courses, skipping Id -1, and shows an empty-state image when none remain.
 * Confirming sends the CopyExercise command off the UI thread and sets DialogResult from the
 * response. isFresh tells the caller that the target is the currently selected course.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    public partial class CopyActivityToCourseWindow
    {
        private int activityID { get; set; }

        /// <summary>
        /// Set before the request is sent, so it stays true even when the copy fails.
        /// </summary>
        public bool isFresh { get; set; }

        public List<MyCourseInfo> MyCourseList = new List<MyCourseInfo>();

        public CopyActivityToCourseWindow(int _activityId)
        {
            activityID = _activityId;
            InitializeComponent();
            foreach (var item in PageMyCourseViewModel.Instance.MyCourseList)
            {

                // Courses with Id -1 are left out. Clearing IsSelected changes the shared course
                // objects, not copies of them.
                if (item.Id != -1)
                {
                    item.IsSelected = false;
                    MyCourseList.Add(item);
                }

            }

            if (MyCourseList.Count() == 0)
            {
                imageDataNull.Visibility = Visibility.Visible;
            }
            courseListBox.ItemsSource = MyCourseList;

        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            if (courseListBox.SelectedItem == null)
            {
                CustomerMssageBox.Info("请选择要复制到的课程!");
                return;
            }

            var courseID = (courseListBox.SelectedItem as MyCourseInfo).Id;

            if (courseID == PageMyCourseViewModel.Instance.SelectedCourseInfo.Id)
            {
                isFresh = true;
            }

            loading.Visibility = Visibility.Visible;
            // The server read runs on a background task. DialogResult is set through the
            // dispatcher because only the UI thread may touch the window. A null or unsuccessful
            // result closes the dialog with false.
            Task.Factory.StartNew(() =>
            {
                                  
                var result = Communication.TerminalPool.Read<ResultResponseModel<object>>(Communication.TerminalPool.CommandList["CopyExercise"].
                        SetValue(obj: new CopyExerciseModel { ExerciseId = activityID, TargetCourseId = courseID }));

                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.DialogResult = result != null && result.Success;
                }));
                
            });
           
        }

        /// <summary>
        /// Request body for CopyExercise, naming the activity and the target course.
        /// </summary>
        public class CopyExerciseModel
        {
            public int ExerciseId { get; set; }
            public int TargetCourseId { get; set; }

        }
         
    }
}
