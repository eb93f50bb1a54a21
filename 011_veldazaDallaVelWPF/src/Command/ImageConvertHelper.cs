/*
 * Converts GDI+ bitmaps into WPF image sources, either by re-encoding through PNG in memory or by
 * copying pixels from a GDI bitmap handle.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace veldaza.DallaVel.WPF.Command
{
    public class ImageConvertHelper
    {
        /// <summary>
        /// 将Bitmap转成BitmapImage
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();
            
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad reads the whole stream during EndInit, which lets the using block dispose
                // the stream afterwards. Freeze then makes the image usable from threads other
                // than the one that built it.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            return bitmapImage;
        }

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public static BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap creates a new GDI bitmap that the caller owns. The finally block deletes
            // it after WPF has copied the pixels, even when the conversion throws.
            System.IntPtr intPtr = bitmap.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    intPtr, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(intPtr);
            }
        }
    }
}
