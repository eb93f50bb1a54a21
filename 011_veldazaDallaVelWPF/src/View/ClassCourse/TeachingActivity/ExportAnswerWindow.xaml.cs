/*
 * Asks whether answers should be exported and reports the choice through the public isAnswer flag.
 */
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// ExportAnswerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExportAnswerWindow : CustomerWindow
    {
        public ExportAnswerWindow()
        {
            InitializeComponent();

        }
        /// <summary>
        ///是否要导出答案
        /// </summary>
        public bool isAnswer = false;
        /// <summary>
        /// 确认处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            if (radioAnswer.IsChecked == true)
            {
                isAnswer = true;
            }
            // isAnswer becomes true only when the answer radio button is checked. Setting
            // DialogResult closes a dialog opened with ShowDialog, so the opener can then read the
            // flag.
            this.DialogResult = true;
        }
    }
}
