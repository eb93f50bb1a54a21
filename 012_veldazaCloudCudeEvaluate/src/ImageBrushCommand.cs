/*
 * Loads pictures into BitmapImage objects: from a local file, from a file picked in a dialog, or
 * downloaded from a URL. ImageUploadExecute returns the picture and its path in a SourceClass,
 * which IAnswer.AddImage stores. Failures become null or a bundled placeholder image instead of
 * exceptions.
 */
using System;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.IO;
using System.Windows;

namespace veldaza.CloudCude.Evaluate
{
    public class ImageBrushCommand
    {
        /// <summary>
        /// 获取图片资源文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static BitmapImage getBitmapImage(string fileName)
        {
            BitmapImage btmap = new BitmapImage();
            btmap.BeginInit();
            // OnLoad decodes the whole file during EndInit. The using block can therefore close
            // the stream right after, and the file is not kept open.
            btmap.CacheOption = BitmapCacheOption.OnLoad;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                btmap.StreamSource = fs;
                btmap.EndInit();
                // Freezing makes the image read-only, so threads other than the one that loaded it
                // can use it.
                btmap.Freeze();

                return btmap;
            }
        }
        /// <summary>
        /// 执行图片上传
        /// </summary>
        /// <returns></returns>
        public static SourceClass ImageUploadExecute()
        {
            SourceClass model = null;
            BitmapImage bitmap = null;
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            // Offers only png, jpg and jpeg, which matches IAnswer's IsLocalImageFile check.
            openFileDialog.Filter = "所有图片(*.png;*.jpg;*.jpeg;)|*.png;*.jpg;*.jpeg;|PNG(*.png)|*.png|jpg(*.jpg)|*.jpg|jpeg(*.jpeg)|*.jpeg";
            // A cancelled dialog, or a chosen path that no longer exists, returns null.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && File.Exists(openFileDialog.FileName))
            {
                try
                {

                    // A file that cannot be read or decoded is swallowed and also yields null.
                    bitmap = getBitmapImage(openFileDialog.FileName);
                    model = new SourceClass { image=bitmap,Path="" };
                    model.image = bitmap;
                    // The full path of the chosen file is returned with the image.
                    model.Path = openFileDialog.FileName;

                }
                catch (Exception)
                {
                    
                }
                
            }
            return model;
        }

        /// <summary>
        /// 获取网络图片
        /// </summary>
        /// <param name="url">图片地址</param>
        /// <returns></returns>
        public static BitmapImage GetHttpBitmapImage(string url)
        {
            BitmapImage btmap = new BitmapImage();
            try
            {
                // A null or empty url skips the download and returns the placeholder image.
                if (url != null && !string.IsNullOrEmpty(url.ToString()))
                {
                    string filePath = "";
                    if (File.Exists(filePath))
                    {
                        btmap = getBitmapImage(filePath);
                        return btmap;
                    }


                    // The response is read in 100-byte chunks into memory, and also into a file
                    // when filePath is not empty.
                    int StreamSize = 100;
                    System.Net.WebRequest m_WebRequest = System.Net.WebRequest.Create(new Uri(url, UriKind.Absolute));
                    // Infinite timeout, so the call waits as long as the server takes.
                    m_WebRequest.Timeout = System.Threading.Timeout.Infinite;//超时时间
                    BinaryReader m_Ber = new BinaryReader(m_WebRequest.GetResponse().GetResponseStream());
                    MemoryStream mstream = new MemoryStream();
                    FileStream objfilestream = string.IsNullOrEmpty(filePath) ? null : new FileStream(filePath, System.IO.FileMode.OpenOrCreate);
                    byte[] buffer = new byte[StreamSize];
                    int i = m_Ber.Read(buffer, 0, StreamSize);
                    while (i > 0)
                    {
                        mstream.Write(buffer, 0, i);
                        if (objfilestream != null)
                        {
                            objfilestream.Write(buffer, 0, i);
                        }
                        i = m_Ber.Read(buffer, 0, StreamSize);
                    }
                    if (objfilestream != null)
                    {
                        objfilestream.Close();
                    }
                    btmap.BeginInit();
                    // Rewinds the memory stream so the decoder starts at the first byte.
                    mstream.Seek(0, System.IO.SeekOrigin.Begin);
                    btmap.StreamSource = mstream;
                    btmap.EndInit();
                }
                else
                {

                    btmap.BeginInit();
                    // Pack URI of a placeholder image inside the veldaza.DallaVel.WPF assembly.
                    btmap.UriSource = new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/NullImage.jpg");
                    btmap.EndInit();
                    btmap.DecodePixelWidth = 50;
                }
            }
            catch (Exception)
            {

                // Any failure, such as a malformed URI or a network error, returns a new
                // placeholder image.
                BitmapImage NullBtmap = new BitmapImage();
                NullBtmap.BeginInit();
                NullBtmap.UriSource = new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/NullImage.jpg");
                NullBtmap.EndInit();
                NullBtmap.DecodePixelWidth = 50;
                return NullBtmap;

            }
            return btmap;
        }
    }


    /// <summary>
    /// Pairs a loaded image with the file path it came from.
    /// </summary>
    public class SourceClass
    {
        public BitmapImage  image;
        public string Path;
    }

}
