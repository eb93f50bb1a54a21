using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using veldaza.Communication;
using veldaza.Communication.Model;
using LoginModel = veldaza.ResLibrary.Control.UserCommand.LoginModel;

namespace veldaza.PPTEditor
{
    /// <summary>
    /// The add-in's login (in frmLogin) against the platform, as the ribbon's auto-login makes it.
    /// With 自动登录 ticked it keeps the user name and the protected password, a line each, in the cache
    /// folder's AutoLoginFlag file, which the ribbon's load reads to log in by itself; unticked, it
    /// removes that file.
    /// </summary>
    public class ControlLogin : UserControl
    {
        public static readonly string AutoLoginFlag = "AutoLogin.dat";

        private readonly TextBox txtUserName = new TextBox { Name = "txtUserName", Location = new Point(90, 20), Width = 180 };
        private readonly TextBox txtPassword = new TextBox { Name = "txtPassword", Location = new Point(90, 55), Width = 180, PasswordChar = '*' };
        private readonly CheckBox chkAutoLogin = new CheckBox { Name = "chkAutoLogin", Text = "自动登录", Location = new Point(90, 88), AutoSize = true };
        private readonly Button btnLogin = new Button { Name = "btnLogin", Text = "登录", Location = new Point(195, 85) };
        private readonly Label lblMessage = new Label { Name = "lblMessage", Location = new Point(20, 122), Size = new Size(260, 20), ForeColor = Color.Red };

        /// <summary>Raised once the user is logged in.</summary>
        public event EventHandler LoggedIn;

        public ControlLogin()
        {
            Controls.Add(new Label { Text = "账号：", Location = new Point(20, 23), AutoSize = true });
            Controls.Add(new Label { Text = "密码：", Location = new Point(20, 58), AutoSize = true });
            Controls.AddRange(new Control[] { txtUserName, txtPassword, chkAutoLogin, btnLogin, lblMessage });
            btnLogin.Click += btnLogin_Click;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            string username = txtUserName.Text.Trim();
            string password = txtPassword.Text;
            if (username == "" || password == "")
            {
                lblMessage.Text = "请输入账号和密码。";
                return;
            }

            LoginModel loginModel = new LoginModel() { UsernameOrEmailAddress = username, Password = password, TenancyName = "Default" };
            Authenticate2Result result = TerminalPool.Read<Authenticate2Result>(TerminalPool.CommandList["Authenticate2"].SetValue(null, loginModel).SetLogArgs(Common.Globals.OperationSystem, Common.Globals.SoftVersion, "登录", username, "", ""));
            if (result == null)
            {
                // The platform's own reason (the text of its refusal), when the request reached it.
                lblMessage.Text = ErrorModelException.listException.Select(ex => ex.Message).FirstOrDefault() ?? "登录失败，请检查账号和密码。";
                return;
            }

            Common.Globals.LoginUserInfo = result;
            EncryGlobals.GetInstance().IsEncryption = result.EnterpriseIsEncryption;

            string file = veldaza.ResLibrary.Globals.appCachePath + "\\" + AutoLoginFlag;
            if (chkAutoLogin.Checked)
            {
                Directory.CreateDirectory(veldaza.ResLibrary.Globals.appCachePath);
                // The password is kept protected for this Windows user (DPAPI), not in plain text.
                File.WriteAllLines(file, new[] { username, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser)) });
            }
            else if (File.Exists(file))
            {
                File.Delete(file);
            }
            LoggedIn?.Invoke(this, EventArgs.Empty);
        }
    }
}
