using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// 拖动时跟随鼠标的应用项影像
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        private readonly Brush brush;
        private readonly double width;
        private readonly double height;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        // The mouse is captured by the drag, so its place is asked of the system.
        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT lpPoint);

        public DragDropAdorner(UIElement element, double width, double height)
            : base(element)
        {
            brush = new VisualBrush(element) { Opacity = 0.7 };
            this.width = width;
            this.height = height;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Drawn again on each AdornerLayer.Update, centred on the mouse.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            POINT cursor;
            GetCursorPos(out cursor);
            Point point = AdornedElement.PointFromScreen(new Point(cursor.X, cursor.Y));
            drawingContext.DrawRectangle(brush, null, new Rect(point.X - width / 2, point.Y - height / 2, width, height));
        }
    }
}
