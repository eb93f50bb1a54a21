// Stand-in for the APlayer media player control (a WinForms player host, not served): it takes the
// address to play and shows it in its area; it decodes and plays no media.
using System.Windows.Forms;

namespace APlayer
{
    public class Player : Control
    {
        private string url;

        /// <summary>Opens the address to play.</summary>
        public void Open(string url)
        {
            this.url = url;
            Invalidate();
        }

        /// <summary>Ends playing.</summary>
        public void Close()
        {
            url = null;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, url, Font, ClientRectangle, ForeColor);
        }
    }
}
