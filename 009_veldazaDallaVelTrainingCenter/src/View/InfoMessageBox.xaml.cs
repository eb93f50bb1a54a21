/*
 * Single-button message window with the given text, optionally showing the main shadow while it is
 * open.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// InfoMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class InfoMessageBox : Window
    {
        private bool mainShadow;

        public InfoMessageBox(bool mainShadow, string message)
        {
            InitializeComponent();
            this.Loaded += InfoMessageBox_Loaded;
            this.Closing += InfoMessageBox_Closing;

            this.mainShadow = mainShadow;
            this.message.Text = message;
        }

        private void InfoMessageBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Paired with the Loaded handler, so the same flag decides both showing and hiding the
            // shadow.
            if (this.mainShadow)
                Messenger.Default.Send(MessengerMsg.HideShadowMessage, MessengerMsg.MagicControl);
        }

        private void InfoMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.mainShadow)
                Messenger.Default.Send(MessengerMsg.ShowShadowMessage, MessengerMsg.MagicControl);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
