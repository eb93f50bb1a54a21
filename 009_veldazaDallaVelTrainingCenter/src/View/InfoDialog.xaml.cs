/*
 * Confirmation window returning true from its confirm button and false from its leave button. The
 * button text, message and caption are optional and default to fixed texts. When mainShadow is
 * set, it shows the main shadow on Loaded and hides it on Closing.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// InfoDialog.xaml 的交互逻辑
    /// </summary>
    public partial class InfoDialog : Window
    {
        private bool mainShadow;

        public InfoDialog(bool mainShadow, string fButton = null, string message = null, string caption = null)
        {
            InitializeComponent();
            this.Loaded += InfoDialog_Loaded;
            this.Closing += InfoDialog_Closing;

            // A null argument selects the default text; an empty string is kept as given.
            if (fButton == null)
                fButton = "确定";
            if (message == null)
                message = "是否确认发布本次练习？";
            if (caption == null)
                caption = "确认提示";

            this.mainShadow = mainShadow;
            this.End.Content = fButton;
            this.message.Text = message;
            this.caption.Text = caption;
        }

        private void End_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult also closes the window, and WPF throws if the window was not
            // opened with ShowDialog.
            DialogResult = true;
            this.Close();
        }

        private void InfoDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing fires for any route, including the title bar, so the shadow is hidden
            // however the dialog ends.
            if (this.mainShadow)
                Messenger.Default.Send(MessengerMsg.HideShadowMessage, MessengerMsg.MagicControl);
        }

        private void InfoDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.mainShadow)
                Messenger.Default.Send(MessengerMsg.ShowShadowMessage, MessengerMsg.MagicControl);
        }

        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
