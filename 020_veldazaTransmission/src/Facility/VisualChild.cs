using System.Windows;
using System.Windows.Media;

namespace veldaza.Transmission.Facility
{
    /// <summary>Looks up elements of a control's template in the visual tree.</summary>
    public static class VisualChild
    {
        /// <summary>The first element of type T named name below obj, depth first; null when there is none.</summary>
        public static T FindFirstVisualChild<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T element && element.Name == name)
                    return element;
                T found = FindFirstVisualChild<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
