/*
 * Binds the resources view to the shared project view model and lets a button start PowerPoint by
 * its executable name. A failure to start is logged rather than thrown.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// ResourcesControl.xaml 的交互逻辑
    /// </summary>
    public partial class ResourcesControl : UserControl
    {

        public ResourcesControl()
        {
            InitializeComponent();
            this.DataContext = CourseProjectViewModel.Instance;
        }

        private void btPPTplug_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the program cannot be started, Process.Start throws and the catch below logs
                // the error.
                System.Diagnostics.Process.Start("POWERPNT.exe");
            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void NavigateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
