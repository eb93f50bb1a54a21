/*
 * Code-behind for a dialog built on the CustomerWindow base; its constructor only loads the layout
 * declared in XAML and sets up nothing else.
 */
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// 复制课程
    /// </summary>
    public partial class CopyCourseWindow : CustomerWindow
    {
        public CopyCourseWindow(Model.MyCourseInfo courseInfo)
        {
            InitializeComponent();
        }
    }
}
