/*
 * Feedback form. The contact must match either the phone or the mail pattern, and both fields must
 * be non-empty. The call to LoginCore.FeedBack then runs on a background task while the button is
 * disabled. After the call plus a two-second pause, the form is reset on the UI thread. The
 * constructor announces itself under "InitHelperImage".
 */
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// HelperView.xaml 的交互逻辑
    /// </summary>
    public partial class HelperView : UserControl
    {

        /// <summary>
        /// 手机号码正则表达式
        /// </summary>
        public const string PHONE_NUMBER_REG = @"^(13[0-9]|14[579]|15[0-3,5-9]|16[6]|17[0135678]|18[0-9]|19[89])\d{8}$";
        /// <summary>
        /// 邮箱正则表达式
        /// </summary>
        public const string MAIL_ADDRESS_REG = @"^[a-zA-Z0-9_.-]+@[a-zA-Z0-9-]+(\.[a-zA-Z0-9-]+)*\.[a-zA-Z0-9]{2,6}$";

        public HelperView()
        {
            InitializeComponent();
            this.DataContext = new HelperViewModel();
            // The control sends itself as the payload, so any "InitHelperImage" recipient receives
            // this instance.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(this, "InitHelperImage");
        }

        private void Comfirm_Click(object sender, RoutedEventArgs e)
        {
            // Text is read on the UI thread before the task starts; the task only uses these
            // copies.
            string contact = mail.Text;
            string content = message.Text;

            if (string.IsNullOrEmpty(contact) || string.IsNullOrEmpty(content))
            {
                JMessageBox.Show(true, "请填写您的联系方式，及问题或意见。");
                return;
            }

            if (!(Regex.IsMatch(contact, PHONE_NUMBER_REG) || Regex.IsMatch(contact, MAIL_ADDRESS_REG)))
            {
                JMessageBox.Show(true, "请填写有效的联系方式");
                return;
            }

            confirmFlag.Visibility = Visibility.Visible;
            Comfirm.IsEnabled = false;

            Task.Factory.StartNew(() => {

                var core = new LoginCore();
                core.FeedBack(contact, content);

                // Keeps the confirmation flag visible for two seconds after FeedBack returns.
                Thread.Sleep(2000);
                // Controls may only be touched on their own thread, so the reset is marshalled
                // through the Dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    Comfirm.IsEnabled = true;
                    confirmFlag.Visibility = Visibility.Hidden;
                    this.mail.Text = string.Empty;
                    this.message.Text = string.Empty;
                });
            });
        }
    }
}
