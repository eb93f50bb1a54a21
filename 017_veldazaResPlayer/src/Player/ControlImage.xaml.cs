/*
 * Shows a picture loaded from a file path and prints it on request. The path constructor reads the
 * whole image into memory and keeps the path, which the print handler uses to reopen the file.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using veldaza.ResPlayer.Model;

namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// ControlImage.xaml 的交互逻辑
    /// </summary>
    public partial class ControlImage : UserControl
    {
        public ControlImage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ControlImage_Loaded);
        }

        private void ControlImage_Loaded(object sender, RoutedEventArgs e)
        {
        }
        public static event EndSource endSourceHander;
        /// <summary>
        /// Set only by the path constructor; Print_Click reopens the file from it.
        /// </summary>
        private string path;
        public ControlImage(string path):this()
        {
            this.path = path;
            // OnLoad caching decodes the full image during EndInit, so the stream can be closed
            // when the using block ends; Freeze then makes the bitmap read-only.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                this.image.Source = image;
            }
        }
        /// <summary>
        /// Prints the picture, fitted to the page (PrintService), where the resource may be printed
        /// as a PDF may (SouceLoad.pdfIsPrint: authorised on this machine, no trial).
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            if (!veldaza.ResPlayer.Control.SouceLoad.pdfIsPrint)
                return;
            // A fresh read-only stream is opened for each print and closed once StartPrint
            // returns.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                new Command.PrintService().StartPrint(stream, "image");
            }
        }
        public void playerEncrypt(CurrentSource model)
        {
        }
        public void Disposed()
        {
        }
    }
}
