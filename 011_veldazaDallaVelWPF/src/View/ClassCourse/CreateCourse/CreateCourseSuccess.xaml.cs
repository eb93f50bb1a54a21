/*
 * Loads a user control's layout and, when a left mouse press reaches the element wired to the
 * handler, opens a fixed web address through Process.Start, logging any failure to the Error
 * logger instead of letting it escape the handler.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse
{
    /// <summary>
    /// CreateCourseSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class CreateCourseSuccess : UserControl
    {
        public CreateCourseSuccess()
        {
            InitializeComponent();

        }

        private void Run_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("http://www.download.example/down.html");
            }
            catch (Exception ex)
            {
                var log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
    }
}
