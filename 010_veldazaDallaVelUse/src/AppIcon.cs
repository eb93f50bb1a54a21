using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.Use
{
    /// <summary>
    /// 程序图标
    /// </summary>
    public static class AppIcon
    {
        /// <summary>
        /// The icon that the shell shows for the file.
        /// </summary>
        public static ImageSource GetIcon(string path)
        {
            using (Icon icon = Icon.ExtractAssociatedIcon(path))
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
