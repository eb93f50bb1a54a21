// Stands in for AxShockwaveFlash, the Windows Forms wrapper of the Flash player's ActiveX control (a
// player, not served): it takes the movie to play and shows its path in its area; it plays nothing.
using System.ComponentModel;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class AxShockwaveFlash : Control, ISupportInitialize
    {
        private string movie;

        /// <summary>The movie played (a path or an address).</summary>
        public string Movie
        {
            get { return movie; }
            set { movie = value; Invalidate(); }
        }

        public void Stop()
        {
            Invalidate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, movie, Font, ClientRectangle, ForeColor);
        }
    }
}
