using System;
using System.Runtime.InteropServices;

namespace veldaza.DallaVel.Core.Helper
{
    /// <summary>
    /// Windows messages and show commands passed to Win32Helper.
    /// </summary>
    public static class APICode
    {
        public const int WM_CLOSE = 0x0010;
        public const int SW_RESTORE = 9;
    }

    /// <summary>
    /// The user32 calls that act on other windows.
    /// </summary>
    public static class Win32Helper
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, int lParam);
    }
}
