using System;
using System.Runtime.InteropServices;

namespace InkCanvasControls
{
    /// <summary>
    /// The taskbar's place on the screen, from the shell's app-bar messages.
    /// </summary>
    public static class MyBehavior
    {
        /// <summary>
        /// The edge of the screen that an app bar is docked to (APPBARDATA.uEdge).
        /// </summary>
        public enum ABEdge
        {
            ABE_LEFT = 0,
            ABE_TOP = 1,
            ABE_RIGHT = 2,
            ABE_BOTTOM = 3
        }

        [DllImport("shell32.dll")]
        public static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);
    }
}
