using System.Windows;
using System.Windows.Media;

namespace veldaza.CloudCude.Evaluate.Control
{
    public static class Common
    {
        /// <summary>
        /// The first element of type T under obj in the visual tree, depth first; null if none.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
