/*
 * A fixed-size, centred dialog that shows the add-in's name and version and is closed by its 确定
 * button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace veldaza.PPTEditor
{
    /// <summary>关于: the add-in's name and version.</summary>
    public class frmAbout : Form
    {
        public frmAbout()
        {
            Text = "关于";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 120);
            // DialogResult OK on the button closes the dialog when clicked, and AcceptButton lets
            // Enter do the same.
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(225, 80) };
            Controls.Add(new Label { Text = "云立方 PPT 插件\r\n版本 " + Common.Globals.SoftVersion, Location = new Point(20, 20), AutoSize = true });
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
