using System;
using System.Windows;
using veldaza.Communication;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity.TrainingTask
{
    /// <summary>
    /// Sets the end date of a training task on the platform (UpdatePTTaskEndDate). DialogResult is
    /// true, and EndDate the new date, once the platform has taken it; false when cancelled.
    /// </summary>
    public partial class SettingEndDataWindow : CustomerWindow
    {
        private readonly int ptTaskId;

        public SettingEndDataWindow(int ptTaskId, DateTime? endDate)
        {
            InitializeComponent();
            this.ptTaskId = ptTaskId;
            datePicker.SelectedDate = endDate ?? DateTime.Now.Date;
        }

        public DateTime EndDate { get; private set; }

        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            if (datePicker.SelectedDate == null)
            {
                Globals.ShowToolTip("请选择结束日期");
                return;
            }
            DateTime date = datePicker.SelectedDate.Value.Date;
            bool saved = TerminalPool.Write<bool>(TerminalPool.CommandList["UpdatePTTaskEndDate"].SetValue(null, new { PTTaskId = ptTaskId, EndDate = date }));
            if (!saved)
            {
                Globals.ShowToolTip("设置失败");
                return;
            }
            EndDate = date;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
