using System.Drawing;
using System.Windows.Forms;
using APlayer;

namespace veldaza.Transmission
{
    /// <summary>The video window: one for the program, playing an address in the APlayer control.</summary>
    public class APlayerVideo : Form
    {
        private static APlayerVideo instance;
        private readonly Player player = new Player { Dock = DockStyle.Fill, BackColor = Color.Black, ForeColor = Color.White };

        private APlayerVideo()
        {
            Size = new Size(960, 600);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(player);
            FormClosed += (sender, e) => player.Close();
        }

        /// <summary>The video window, made anew after the last one was closed.</summary>
        public static APlayerVideo CreateInstrance()
        {
            if (instance == null || instance.IsDisposed)
                instance = new APlayerVideo();
            return instance;
        }

        public void Play(string url, string name)
        {
            Text = name;
            player.Open(url);
        }
    }
}
