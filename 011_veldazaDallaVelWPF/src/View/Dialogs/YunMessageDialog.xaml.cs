/*
 * Shows a yes/no confirmation window with a given title and message text. The yes button closes it
 * with DialogResult true and the no button with false, and that value becomes the result of
 * ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace veldaza.DallaVel.WPF.View.Dialogs
{
    using veldaza.UILibrary.Controls;

    /// <summary>
    /// YunMessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class YunMessageDialog : CustomerWindow
    {
        public YunMessageDialog(String title,string content)
        {
            InitializeComponent();
            this.Title = title;
            this.TbContent.Text = content;
        }

        private void BtnYes_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void BtnNo_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
