/*
 * Builds an information window with two panels, a success panel and an error panel, both filled
 * with the same title and message. Both panels start hidden and the type argument reveals the
 * matching one, so any other type value leaves both hidden. An empty title or message hides that
 * text in both panels, and imageShow false hides both icons. The close button just closes the
 * window without setting a DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using veldaza.PPTEditor;

namespace veldaza.DallaVel.WPF.View.Dialogs
{
    using veldaza.DallaVel.WPF.Properties;
    using veldaza.UILibrary.Controls;

    /// <summary>
    /// YunMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class YunMessageBox : CustomerWindow
    {
        public YunMessageBox(String caption, string title, String content, YunMessageBoxImageType type,bool imageShow=true)
        {
            InitializeComponent();
            // Hidden rather than Collapsed keeps each panel's layout space reserved while it is
            // invisible.
            this.GridRight.Visibility = Visibility.Hidden;
            this.GridError.Visibility = Visibility.Hidden;
            this.Title = caption;
            this.TbRightTitle.Text = title;
            this.TbErrorTitle.Text = title;
            this.TbRightMsg.Text = content;
            this.TbErrorMsg.Text = content;
            if (string.IsNullOrEmpty(title))
            {
                this.TbRightTitle.Visibility = Visibility.Hidden;
                this.TbErrorTitle.Visibility = Visibility.Hidden;
            }
            if (string.IsNullOrEmpty(content))
            {
                this.TbRightMsg.Visibility = Visibility.Hidden;
                this.TbErrorMsg.Visibility = Visibility.Hidden;
            }
            // The two checks are independent, so at most one panel becomes visible, since type can
            // equal only one value.
            if (type == YunMessageBoxImageType.Right)
            {
                 this.GridRight.Visibility = Visibility.Visible;
            }
            if (type == YunMessageBoxImageType.Error)
            {
                 this.GridError.Visibility = Visibility.Visible;
            }
            if (!imageShow)
            {
                ImageRight.Visibility = Visibility.Hidden;
                ImageError.Visibility = Visibility.Hidden;
            }
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
