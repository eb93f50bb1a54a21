using System.Drawing;
using System.Windows.Forms;
using APlayer;

namespace veldaza.DallaVel.WPF.Control
{
    /// <summary>
    /// A video in the APlayer control, for a Windows Forms host: url is the video to open, Play
    /// opens and plays one, Stop closes it.
    /// </summary>
    public class APlayerUserControl : UserControl
    {
        private readonly Player player = new Player { Dock = DockStyle.Fill, BackColor = Color.Black, ForeColor = Color.White };
        private string videoUrl;

        public APlayerUserControl()
        {
            Controls.Add(player);
        }

        /// <summary>The video shown; setting it opens it.</summary>
        public string url
        {
            get { return videoUrl; }
            set { Play(value); }
        }

        public void Play(string videoUrl)
        {
            this.videoUrl = videoUrl;
            player.Open(videoUrl);
        }

        public void Stop()
        {
            player.Close();
        }
    }
}
