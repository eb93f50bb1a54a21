/*
 * A fixed-size, centred dialog holding the login control; it closes with OK once that control
 * reports a login.
 */
using System.Drawing;
using System.Windows.Forms;

namespace veldaza.PPTEditor
{
    /// <summary>登录帐号: the login (ControlLogin); it closes once the user is logged in.</summary>
    public class frmLogin : Form
    {
        public frmLogin()
        {
            Text = "登录帐号";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 150);
            var controlLogin = new ControlLogin { Dock = DockStyle.Fill };
            // Setting DialogResult closes a form shown with ShowDialog, so a successful login ends
            // the dialog.
            controlLogin.LoggedIn += (sender, e) => DialogResult = DialogResult.OK;
            Controls.Add(controlLogin);
        }
    }
}
