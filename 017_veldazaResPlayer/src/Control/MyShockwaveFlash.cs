using System.Windows.Forms;

namespace veldaza.ResPlayer.Control
{
    /// <summary>
    /// The Flash player of ControlFlash: a right click opens the player's menu (ContextMenuStrip)
    /// instead of the Flash player's own.
    /// </summary>
    public class MyShockwaveFlash : AxShockwaveFlashObjects.AxShockwaveFlash
    {
        const int WM_RBUTTONDOWN = 0x0204;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_RBUTTONDOWN)
            {
                ContextMenuStrip?.Show(Cursor.Position);
                return;
            }
            base.WndProc(ref m);
        }
    }
}
