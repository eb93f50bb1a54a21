/*
 * Adds an attached bool property that makes an element scroll its inner ScrollViewer while
 * something is dragged near the top or bottom edge. Setting it to true hooks PreviewDragOver. The
 * handler is throttled by one shared timestamp and finds the first ScrollViewer below the element.
 * It then scrolls by a step that grows the deeper the pointer sits in the edge band.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace veldaza.DallaVel.TrainingCenter.Controls
{
    public static class DragDropExtension
    {
        /// <summary>
        /// Depth-first, pre-order search: each child is tested before its descendants, so a match
        /// deep in the first branch beats a shallower one in a later branch. Returns null for a
        /// null root or when nothing matches.
        /// </summary>
        public static T GetFirstVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childItem = GetFirstVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }
        public static readonly DependencyProperty ScrollOnDragDropProperty =
            DependencyProperty.RegisterAttached("ScrollOnDragDrop", typeof(bool), typeof(DragDropExtension), new PropertyMetadata(false, HandleScrollOnDragDropChanged));

        public static bool GetScrollOnDragDrop(DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            return (bool)element.GetValue(ScrollOnDragDropProperty);
        }

        public static void SetScrollOnDragDrop(DependencyObject element, bool value)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            element.SetValue(ScrollOnDragDropProperty, value);
        }

        private static void HandleScrollOnDragDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = d as FrameworkElement;
            if (fe == null)
                return;

            // Removing first means at most one handler stays attached. A false value simply leaves
            // it removed.
            Unsubscribe(fe);
            if (true.Equals(e.NewValue))
            {
                Subscribe(fe);
            }
        }

        /// <summary>
        /// Static, so drag-over events from every subscribed element share one throttle.
        /// </summary>
        private static DateTime s_lastTime = DateTime.MinValue;

        private static void OnContainerPreviewDragOver(object sender, DragEventArgs e)
        {
            FrameworkElement container = sender as FrameworkElement;
            if (container == null)
                return;

            bool canScrollSmoothly = (bool)container.GetValue(System.Windows.Controls.ScrollViewer.CanContentScrollProperty);
            var timeSpan = DateTime.UtcNow - s_lastTime;
            // When CanContentScroll is true (item-based scrolling), at most one scroll happens per
            // 300 ms; otherwise one per 20 ms.
            if (timeSpan.TotalMilliseconds < (canScrollSmoothly ? 300 : 20))
                return;

            s_lastTime = DateTime.UtcNow;

            var scrollViewer = GetFirstVisualChild<System.Windows.Controls.ScrollViewer>(container);
            if (scrollViewer == null)
                return;

            // The edge band is 25% of the viewer height, capped at 40 px. For example, height 100
            // gives a 25 px band and height 400 gives 40.
            var actualHeight = scrollViewer.ActualHeight;
            // less sensitive scrolling
            var y = Math.Min(40, actualHeight * 0.25);
            var ptScrollerPos = e.GetPosition(scrollViewer);
            var deltaScrolling = canScrollSmoothly ? 3.35 : 30;
            if (ptScrollerPos.Y < y)
            {
                // The step scales with how deep the pointer is in the band: with y = 40 and Y =
                // 10, (40-10)/40 = 0.75, so a 30 px step becomes 22.5 px upward.
                deltaScrolling *= (y - ptScrollerPos.Y) / y;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - deltaScrolling);
            }
            else if (ptScrollerPos.Y > actualHeight - y)
            {
                // Mirrors the top case but measures from the bottom edge: with height 400 and Y =
                // 390, the factor is 0.75 and the scroll goes downward.
                deltaScrolling *= (y - (actualHeight - ptScrollerPos.Y)) / y;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + deltaScrolling);
            }
        }

        private static void Subscribe(FrameworkElement container)
        {
            container.PreviewDragOver += new DragEventHandler(OnContainerPreviewDragOver);
        }

        private static void Unsubscribe(FrameworkElement container)
        {
            container.PreviewDragOver -= new DragEventHandler(OnContainerPreviewDragOver);
        }
    }
}
