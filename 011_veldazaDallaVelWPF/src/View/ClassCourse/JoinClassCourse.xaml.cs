/*
 * Modal dialog for entering an invitation code; it only checks that something was typed and
 * reports the outcome through DialogResult. The window can be dragged by its top 50 pixels, which
 * act as a title bar.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.UILibrary.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// JoinClassCourse.xaml 的交互逻辑
    /// </summary>
    public partial class JoinClassCourse : CustomerWindow
    {
        public JoinClassCourse()
        {
            InitializeComponent();
        }

        protected override  void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
                //移动窗口
             if (e.ButtonState == MouseButtonState.Pressed && e.GetPosition(this).Y <= 50) 
             {
                 // DragMove throws unless the left button is down, hence the ButtonState check; a
                 // press lower in the window is left to normal handling.
                 DragMove();
                   
             }
            // Base handling still runs after any drag.
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            // Only null or empty text is rejected, so whitespace-only input passes.
            if(string.IsNullOrEmpty(txtCode.Text))
            {
                CustomerMssageBox.Warning("请输入邀请码");
            }
            else
            {
                // This is the only path on which ShowDialog returns true to the caller.
                DialogResult = true;
                this.Close();
            }
        }

   
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            // Makes ShowDialog return false, so the caller can tell a cancel from a confirmed
            // code.
            DialogResult = false;
            this.Close();
        }
    }
}
