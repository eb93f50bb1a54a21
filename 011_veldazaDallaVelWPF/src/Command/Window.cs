/*
 * Win32 interop for a borderless window. Functions.moveForm hands a mouse drag to the system move
 * loop as if the title bar were held. Win32 declares the user32 and gdi32 calls used for that, for
 * window parenting and for rounded window regions. Position only carries a window's top, left,
 * width and height.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace veldaza.DallaVel.WPF.Command
{
    /// <summary>
    /// 用户自定义结构
    /// 窗口位置与大小
    /// </summary>
    internal class Position
    {
        public int Top;
        public int Left;
        public int Width;
        public int Height;
    }

    /// <summary>
    /// 系统方法类
    /// </summary>
    internal class Functions
    {
        /// <summary>
        /// 模拟鼠标的自然移动,非代码控制
        /// </summary>
        /// <param name="formHandle">窗口的句柄</param>
        public static void moveForm(IntPtr formHandle)
        {
            // Capture is released first so that the drag passes to the system move started by the
            // next message.
            Win32.ReleaseCapture();//释放鼠标捕获
            //WM_SYSCOMMAND, SC_MOVE | HTCAPTION：相当于按住了窗口标题栏
            Win32.SendMessage(formHandle, 0x0112, 0xF010 | 0x0002, 0);

        }

    }

    /// <summary>
    /// 相关Windows API
    /// </summary>
    internal class Win32
    {
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll")]
        public static extern int GetWindow(int hwnd, int wCmd);

        [DllImport("user32.dll")]
        public static extern int SetParent(int hWndChild, int hWndNewParent);

        /// <summary>
        /// The last two arguments are the width and height of the corner ellipse. A region given to
        /// SetWindowRgn belongs to the system afterwards and must not be passed to DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int CreateRoundRectRgn(int x1, int y1, int x2, int y2, int x3, int y3);

        [DllImport("user32.dll")]
        public static extern int SetWindowRgn(int hwnd, int hRgn, bool bRedraw);

        [DllImport("gdi32.dll")]
        public static extern int DeleteObject(int hdc);
    }
}
