/*
 * Opens the homework editor bound to a CreateHomeworkViewModel for the given course and id, and
 * sets the window title once it has loaded.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// CreateHomeWorkWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateHomeworkWindow : CustomerWindow
    {
        public CreateHomeworkWindow(int courseId, int id=0)
        {
            InitializeComponent();
            this.courseId = courseId;
            this.id = id;
            this.Loaded += new RoutedEventHandler(CreateHomeworkWindow_Loaded);
            this.DataContext = new CreateHomeworkViewModel(courseId, id);
        }

        private void CreateHomeworkWindow_Loaded(object sender, RoutedEventArgs e)
        {
             this.Title = "创建课外作业";
             // An id of 0, the default, means a new homework; any other id switches the title to
             // the edit wording.
             if (id != 0)
             {
                 this.Title = "编辑课外作业";
             }
        }
        private int courseId;
        private int id;
    }
}
