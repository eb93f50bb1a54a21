/*
 * Page for the user's course list. It binds the shared PageMyCourseViewModel instance as its data
 * context when the page loads rather than in the constructor, and skips that binding in the
 * designer.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// PageMyCourse.xaml 的交互逻辑
    /// </summary>
    public partial class PageMyCourse : System.Windows.Controls.Page
    {
      

        public PageMyCourse()
        {
            InitializeComponent();

            // Loaded can fire each time the page enters the visual tree, so the data context is
            // reassigned on every load.
            this.Loaded += PageMyCourse_Loaded;
        }

        void PageMyCourse_Loaded(object sender, RoutedEventArgs e)
        {
            //界面刷新的时候更新一下我的课程列表
            if(!Globals.IsInDesignMode(Window.GetWindow(this)))
            this.DataContext = PageMyCourseViewModel.Instance;
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
    }
}
