/*
 * Window that binds the logged-in user to this computer. The constructor looks up the user's
 * authorization data. If nothing comes back, it disables the confirm button and leaves the name
 * fields empty. On confirm, a positive count leads to a code request built from machine and user
 * values. The window then closes and a modal message box reports success or failure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using veldaza.ResLibrary;
using veldaza.ResLibrary.Model;
using veldaza.PPTEditor.Common;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.View.Dialogs;
using System.Text;

namespace veldaza.PPTEditor
{
    /// <summary>
    /// Authorization.xaml 的交互逻辑
    /// </summary>
    public partial class Authorization : Window
    {
        /// <summary>
        /// Holds the lookup result. When it is null the confirm button stays disabled, so
        /// btnSure_Click only runs when this is set.
        /// </summary>
        private AuthorizationInfo info;

        public Authorization()
        {
            InitializeComponent();
            this.info = AuthorizationHelper.GetUserAuthorizationNumber((int)veldaza.PPTEditor.Common.Globals.LoginUserInfo.UserId);
            if (this.info == null)
            {
                BtnSure.IsEnabled = false;
                return;
            }
            this.UserId.Text = veldaza.PPTEditor.Common.Globals.LoginUserInfo.UserName;
            this.UserName.Text = veldaza.PPTEditor.Common.Globals.LoginUserInfo.Name;
        }

        /// <summary>
        /// 授权
        /// </summary>
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            string title = string.Empty, info = string.Empty;
            try
            {
                YunMessageBoxImageType result;
                // A positive AuthorizationNumber allows a code request; zero or a negative value
                // goes straight to the device-limit message.
                if (this.info.AuthorizationNumber > 0)
                {
                    // The fields are joined by '÷' in a fixed order, e.g. mac÷code÷user÷id. Base64
                    // of the UTF-8 bytes of that string is what GenerateCode receives.
                    var encrypt = veldaza.ResLibrary.Globals.MacAddress + "÷" + veldaza.ResLibrary.Globals.AuthCode + "÷" + veldaza.ResLibrary.Globals.ComputerUser + "÷" + veldaza.PPTEditor.Common.Globals.LoginUserInfo.UserId;
                    encrypt = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(encrypt));
                    veldaza.ResLibrary.Globals.AuthNumber = AuthorizationHelper.GenerateCode(new GenerateCodeModel { VertifyCode = encrypt });
                    // Validity rests only on getting back a non-empty code; null or empty counts
                    // as failure.
                    veldaza.ResLibrary.Globals.AuthValid = !string.IsNullOrEmpty(veldaza.ResLibrary.Globals.AuthNumber);
                    if (veldaza.ResLibrary.Globals.AuthValid)
                    {
                        title = "授权成功!"; info = "您可以在这台电脑上下载并使用资源了。";
                        result = YunMessageBoxImageType.Right;
                    }
                    else
                    {
                        title = "授权不成功!"; info = "网络异常，请稍后重试。";
                        result = YunMessageBoxImageType.Error;
                    }
                }
                else
                {
                    title = "授权不成功!"; info = "您的授权设备数量已经达到最大。";
                    result = YunMessageBoxImageType.Error;
                }
                var yunMB = new YunMessageBox("", title, info, result, true);
                // The window closes before the modal message box opens, so the result is shown
                // with this window already gone.
                this.Close(); yunMB.ShowDialog();
            }
            catch
            {
                // Any exception thrown in the try block ends in this same network-error message
                // box.
                var yunMB = new YunMessageBox("", "授权不成功!", "网络异常，请稍后重试。", YunMessageBoxImageType.Error, true);
                this.Close(); yunMB.ShowDialog();
            }
        }

        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
