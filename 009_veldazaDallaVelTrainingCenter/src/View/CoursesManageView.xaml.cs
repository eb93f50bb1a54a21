/*
 * Window that edits one course item's name. Opening broadcasts ShowShadowMessage and closing
 * broadcasts HideShadowMessage under MessengerMsg.MagicControl. Update writes the text back into
 * the passed item and sends it under MessengerMsg.UpdateCourse. Delete sends a fresh item with Id
 * -1 under the same token instead.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// CoursesManageView.xaml 的交互逻辑
    /// </summary>
    public partial class CoursesManageView : Window
    {
        CourseItemModel courseItem;

        public CoursesManageView(CourseItemModel selectedItem)
        {
            InitializeComponent();
            // The caller's object is kept by reference, so Update changes the caller's instance
            // directly.
            courseItem = selectedItem;
            item.Text = courseItem.Name;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            Messenger.Default.Send(MessengerMsg.HideShadowMessage, MessengerMsg.MagicControl);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Messenger.Default.Send(MessengerMsg.ShowShadowMessage, MessengerMsg.MagicControl);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Receivers of UpdateCourse must tell this placeholder from a real edit by its Id of
            // -1.
            Messenger.Default.Send(new CourseItemModel() { Id = -1 }, MessengerMsg.UpdateCourse);
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the text box; the model keeps its name until Update.
            item.Text = "";
        }

        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // Empty or whitespace-only names are rejected and the window stays open.
            if (string.IsNullOrWhiteSpace(item.Text))
            {
                JMessageBox.Show(false, "项目名称不能为空。");
                return;
            }

            courseItem.Name = item.Text;
            this.Close();
            Messenger.Default.Send(courseItem, MessengerMsg.UpdateCourse);
        }
    }
}
