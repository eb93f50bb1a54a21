using System;
using System.Windows;
using System.Windows.Interop;

namespace veldaza.DallaVel.WPF.Common
{
    public class DialogHelper
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// If the handle does not belong to a WPF window in this process, FromHwnd returns null
        /// and this method returns null.
        /// </summary>
        static Window GetWindowFromHwnd(IntPtr hwnd)
        {
            // 通过句柄获取到窗体
            return HwndSource.FromHwnd(hwnd)?.RootVisual as Window;
        }

        static Window GetTopWindow()
        {
            IntPtr hwnd = GetForegroundWindow();

            return GetWindowFromHwnd(hwnd);

        }
      /// <summary>
      /// 显示弹出窗口
      /// </summary>
      /// <param name="win"></param>
        public static void ShowDialog(Window win)
        {
            // The owner is whichever window has focus, and the dialog gets no taskbar button of
            // its own.
            win.Owner = GetTopWindow();
            win.ShowInTaskbar = false;
            win.ShowDialog();
        }
    }
}
