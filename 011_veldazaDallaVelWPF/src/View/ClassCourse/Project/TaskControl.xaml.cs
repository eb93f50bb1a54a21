/*
 * Binds the task view to the shared project view model. An editor button starts an external
 * evaluation program or, if Globals.RunningInstance finds one already running, passes that process
 * to Globals.HandleRunningInstance; errors are logged.
 */
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project
{
    /// <summary>
    /// TaskControl.xaml 的交互逻辑
    /// </summary>
    public partial class TaskControl : UserControl
    {
        public TaskControl()
        {
            InitializeComponent();
            this.DataContext = CourseProjectViewModel.Instance;
        }

        private void btEditor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process instance = Globals.RunningInstance("veldaza.CloudCude.Evaluate");
                if (instance == null)
                {
                    // The executable is expected next to this application, in the current domain's
                    // base directory.
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "veldaza.CloudCude.Evaluate.exe");
                }
                else
                {
                    Globals.HandleRunningInstance(instance);
                }

            }
            catch (Exception ex)
            {
                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
    }
}
