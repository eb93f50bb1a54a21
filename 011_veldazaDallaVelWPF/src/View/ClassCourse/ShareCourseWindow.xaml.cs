/*
 * Resource sharing dialog whose behavior lives in a ShareCourseViewModel built from the
 * ShareCourseInput passed to the constructor; the code-behind itself only handles closing.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel;
using Microsoft.Win32;
using System.Windows.Forms;
using veldaza.DallaVel.Model;
using System.IO.Compression;
using System.Windows.Interop;
using veldaza.DallaVel.WPF.Model;

namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// 分享资源
    /// </summary>
    public partial class ShareCourseWindow : CustomerWindow
    {
        public ShareCourseWindow(ShareCourseInput _shareCourseInput)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings declared in XAML resolve against this
            // view model.
            this.DataContext = new ShareCourseViewModel(_shareCourseInput);
        }


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            this.Close();
        }
    }
}
