/*
 * Asks a yes/no question in a dialog whose button text, message and caption are optional, each
 * falling back to a fixed Chinese default when null. The confirm button sets DialogResult to true
 * and the other sets it to false before closing, so a ShowDialog caller reads the answer from its
 * return value. When constructed with mainShadow true, loading sends 91 and closing sends 92 on
 * the "MagicControl" token; otherwise no messages are sent.
 */
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Effects;
namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Interaction logic for WarningDialog.xaml
    /// </summary>

    public partial class WarningDialog : Window
    {
        bool mainShadow;
        public WarningDialog(bool mainShadow, string fButton = null, string message = null, string caption = null)
        {
            InitializeComponent();
            this.Loaded += WarningDialog_Loaded;
            Closing += WarningDialog_Closing;
            // Only null triggers a default; an empty string is shown as given.
            if (fButton == null)
            {
                fButton = "确定";
            }
            if (message == null)
            {
                message = "是否确认结束本次练习？";
            }
            if (caption == null)
            {
                caption = "结束提示";
            }

            this.mainShadow = mainShadow;
            End.Content = fButton;
            this.message.Text = message;
            this.caption.Text = caption;
        }

        private void End_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void WarningDialog_Closing(object sender, CancelEventArgs e)
        {
            if (mainShadow)
            {
                Messenger.Default.Send<int>(92, "MagicControl");
            }
        }

        private void WarningDialog_Loaded(object sender, RoutedEventArgs e)
        {
            if (mainShadow)
            {
                Messenger.Default.Send<int>(91, "MagicControl");
            }
        }
    }
}
