using System.Drawing;
using System.Windows.Forms;

namespace veldaza.PPTEditor
{
    /// <summary>添加素材: the library's resources (controlResList); it closes once one is added.</summary>
    public class frmResList : Form
    {
        public controlResList controlResList = new controlResList { Dock = DockStyle.Fill };

        private frmResList()
        {
            Text = "添加素材";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(720, 480);
            Controls.Add(controlResList);
        }

        /// <summary>The window, with the library's majors loaded (after a login).</summary>
        public static frmResList Create()
        {
            frmResList form = new frmResList();
            form.controlResList.LoadMajors();
            return form;
        }
    }
}
