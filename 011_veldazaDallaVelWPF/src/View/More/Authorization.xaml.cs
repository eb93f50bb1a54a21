/*
 * Lets the logged-in user bind this computer to their account. The constructor fetches the user's
 * AuthorizationInfo once and keeps it in info. If none comes back, the confirm button is disabled,
 * so btnSure_Click only runs with a non-null info. The click handler builds a signature for this
 * machine and user and sends it to the server through TerminalPool. It stores the reply in
 * Globals.AuthNumber and Globals.AuthValid, then shows a result box owned by the main window
 * before closing.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.View.Dialogs;
using veldaza.ResLibrary.Model;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using veldaza.PPTEditor;

namespace veldaza.DallaVel.WPF.View.More
{
    /// <summary>
    ///Authorization.xaml 的交互逻辑
    /// </summary>
    public partial class Authorization : CustomerWindow
    {
        /// <summary>
        /// Filled once by the constructor and read by btnSure_Click; null means no authorization
        /// record was returned.
        /// </summary>
        AuthorizationInfo info;
        public Authorization()
        {
            this.InitializeComponent();
            info = AuthorizationHelper.GetUserAuthorizationNumber((int)Globals.LoginUserInfo.UserId);
            if (info == null)
                this.btnSure.IsEnabled = false;
            else
            {
                this.UserId.Text = Globals.LoginUserInfo.UserName;
                this.UserName.Text = Globals.LoginUserInfo.Name;
            }
        }

        /// <summary>
        /// 绑定授权代码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSure_Click(object sender, RoutedEventArgs e)
        {
            YunMessageBoxImageType type;
            string title=string.Empty;
            string content=string.Empty;
            try
            {
                // Only a positive AuthorizationNumber leads to a server request; zero or a
                // negative value goes straight to the limit message in the else branch.
                if (info.AuthorizationNumber > 0)
                {
                    // Joins the MAC address, auth code, computer user and user id with "÷" as
                    // separator, then encodes the UTF-8 bytes as Base64 so the separator and any
                    // non-ASCII text survive the command.
                    string signal = Globals.MacAddress + "÷" + Globals.AuthCode + "÷" + Globals.ComputerUser + "÷" + Globals.LoginUserInfo.UserId;
                    signal = Convert.ToBase64String(Encoding.UTF8.GetBytes(signal));
                    CommandInfo command = TerminalPool.CommandList["GenerateCode"].SetValue(null, new GenerateCodeModel { VertifyCode = signal });
                    Globals.AuthNumber = TerminalPool.Write<string>(command);
                    // Any non-empty reply counts as a valid authorization; a null or empty reply
                    // takes the error branch.
                    Globals.AuthValid = string.IsNullOrEmpty(Globals.AuthNumber) ? false : true;

                    if (Globals.AuthValid)
                    {
                        title = "授权成功!";
                        content = "您可以在这台电脑上下载并使用资源了。";
                        type = YunMessageBoxImageType.Right;
                    }
                    else
                    {
                        title = "授权不成功!";
                        content = "网络异常，请稍后重试。";
                        type = YunMessageBoxImageType.Error;
                    }
                }
                else
                {
                    title = "授权不成功!";
                    content = "您的授权设备数量已经达到最大。";
                    type = YunMessageBoxImageType.Error;
                }
                // The result box is shown modally over the main window; this window closes only
                // after the user dismisses it.
                App.Current.Dispatcher.Invoke(new Action(() =>
                {
                    YunMessageBox yunMessageBox = new YunMessageBox("", title, content, type, true);
                    yunMessageBox.Owner = Globals.mainWindowNew;
                    yunMessageBox.ShowDialog();
                    this.Close();
                }));
            }
            catch (Exception ex)
            {
                YunMessageBox yunMessageBox = new YunMessageBox("", "授权不成功!", "网络异常，请稍后重试。", YunMessageBoxImageType.Error, true);
                this.Close();
                yunMessageBox.Owner = Globals.mainWindowNew;
                yunMessageBox.ShowDialog();
            }

        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
