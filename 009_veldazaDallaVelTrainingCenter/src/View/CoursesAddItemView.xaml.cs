/*
 * Collects a course item name and broadcasts it over the MVVM Light messenger. Confirm rejects a
 * blank or whitespace name with a message box; otherwise it copies the name into a CourseItemModel
 * made with the window, closes, and sends that model on the "UpdateCourse" token, while Leave
 * closes without sending it. Opening and closing also send 91 and 92 on the "MagicControl" token.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Model;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Effects;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Interaction logic for CoursesAddItemView.xaml
    /// </summary>
    public partial class CoursesAddItemView : Window
    {
        private CourseItemModel itemNewItem;
        public CoursesAddItemView()
        {
            InitializeComponent();
            itemNewItem = new CourseItemModel();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            Messenger.Default.Send<int>(92, "MagicControl");
        }
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            Messenger.Default.Send<int>(91, "MagicControl");
        }
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(item.Text))
            {
                JMessageBox.Show(false, "项目名称不能为空。");
                return;
            }
            itemNewItem.Name = item.Text;
            // Close runs OnClosing first, so the 92 message goes out before the course message
            // below.
            this.Close();
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CourseItemModel>(itemNewItem, "UpdateCourse");
        }

        private void deleteButton_Click(object sender, RoutedEventArgs e)
        {
            item.Text = "";
        }

        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
