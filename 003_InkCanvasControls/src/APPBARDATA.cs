/*
 * Sequential-layout struct holding a size, window handle, callback message, edge, RECT and lParam
 * for native interop.
 */
using System;
using System.Runtime.InteropServices;

namespace InkCanvasControls
{
    [StructLayout(LayoutKind.Sequential)]
    public struct APPBARDATA
    {
        public int cbSize;
        public IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public RECT rc;
        public IntPtr lParam;
    }
}
