/*
 * Binds the project list to the shared project view model and sets the ImageContent image from a
 * resource in the application assembly, using a relative pack URI.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// ProjectListControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectListControl : UserControl
    {
        public ProjectListControl()
        {
            InitializeComponent();
            this.DataContext = CourseProjectViewModel.Instance;
            ImageContent.Source = new BitmapImage(new Uri("/veldaza.DallaVel.WPF;component/Resources/CourseResource/CurrentlyNoContent2.png", System.UriKind.Relative));
        }
    }
}
