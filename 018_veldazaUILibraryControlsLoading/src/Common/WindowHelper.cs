using System.Linq;
using System.Windows;

namespace veldaza.UILibrary.Common
{
    public static class WindowHelper
    {
        /// <summary>
        /// The application's last opened window that is still visible (the top of a dialog stack), or
        /// null when none is.
        /// </summary>
        public static Window GetTopWindow()
        {
            return Application.Current.Windows.OfType<Window>().LastOrDefault(w => w.IsVisible);
        }
    }
}
