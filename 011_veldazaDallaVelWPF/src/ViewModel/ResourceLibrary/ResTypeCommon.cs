/*
 * Maps a file name's extension to a resource category string and to a thumbnail image. Both
 * methods take the text after the last dot, drop the dot, lowercase it and switch on the same
 * extension groups, so each category from GetResType has a matching thumbnail in
 * GetResCloudThumbnail. Image files get a scaled copy written to the temp folder. Every other type
 * gets a fixed icon packed into the WPF assembly.
 */
using veldaza.DallaVel.Model;
using ssk.Common;
using ssk.IO;
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    public class ResTypeCommon
    {
        #region 文件类型

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="fileName"> 文件名 </param>
        /// <returns></returns>
        public  static string GetResType(string fileName)
        {
            // Path.GetExtension returns the last extension with its dot, so "Photo.JPG" gives
            // "jpg" and lands in the "img" case. A name with no extension gives an empty string
            // and reaches the default branch, while a null name makes Replace throw.
            string filetype = Path.GetExtension(fileName).Replace(".", "").ToLower();
            string strReturn = string.Empty;
            switch (filetype)
            {

                case "png":
                case "jpg":
                case "bmp":
                    strReturn = "img";
                    break;

                case "avi":
                case "mp4":
                    strReturn = "video";
                    break;

                case "unity3d":
                    strReturn = "unity3d";
                    break;

                case "doc":
                case "docx":
                    strReturn = "word";
                    break;

                case "xls":
                case "xlsx":
                    strReturn = "excel";
                    break;

                case "ppt":
                case "pptx":
                    strReturn = "ppt";
                    break;

                case "pdf":
                    strReturn = "pdf";
                    break;
                case "swf":
                    strReturn = "flash";
                    break;

                default:
                    // Unlisted extensions such as "jpeg" or "gif" map to the enum name of
                    // FileTypeEnum.other (by nameof: the value has other names too, and ToString
                    // may give any of them).
                    strReturn = nameof(FileTypeEnum.other);
                    break;
            }
            // Every branch already yields lowercase text, so the result is always one of these
            // lowercase category names.
            return strReturn.ToLower();
        }
        #endregion 文件类型

        #region 文件缩略图

        /// <summary>
        ///获取不同文件类型的缩略图
        /// </summary>
        /// <param name="fileName"> 文件名 </param>
        /// <returns> 资源树形图片 </returns>
        public static BitmapImage GetResCloudThumbnail(string fileName, out string imageNewPath)
        {
            // Every non-image branch sets this to a packed icon. The image branch takes whatever
            // BitmapImageHelper.GetImage returns.
            BitmapImage bitSmall = null;
            string filetype = Path.GetExtension(fileName).Replace(".", "").ToLower();
            // The out path stays null for non-image types, so callers can tell from it whether a
            // temporary thumbnail file was written.
            imageNewPath = null;
            switch (filetype)
            {
                case "png":
                case "jpg":
                case "bmp":
                    // A new Guid makes each thumbnail name unique, so repeated calls on the same
                    // source never overwrite earlier thumbnails, and the original extension is
                    // kept. appDataPathTemp is joined by plain concatenation, so it must already
                    // end with a path separator.
                    String newFileName = Globals.appDataPathTemp + Guid.NewGuid() + Path.GetExtension(fileName);
                    ImageHandler img = new ImageHandler();
                    img.SmallPic(fileName, newFileName, 150);
                    // The bitmap is read back from newFileName, the path given to SmallPic as its
                    // output, not from the source file.
                    bitSmall = BitmapImageHelper.GetImage(newFileName);
                    imageNewPath = newFileName;
                    break;

                case "avi":
                case "mp4":
                    // Pack URIs load images embedded in the veldaza.DallaVel.WPF assembly, so the
                    // file names must match its Resources folder.
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_video.png"));
                    break;

                case "unity3d":
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_3d.png"));
                    break;

                case "doc":
                case "docx":
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_word.png"));
                    break;

                case "xls":
                case "xlsx":
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_excel.png"));
                    break;

                case "ppt":
                case "pptx":
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_ppt.png"));
                    break;

                case "pdf":
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_pdf.png"));
                    break;
                case "swf":
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_flash.png"));
                    break;

                default:
                    // Extensions without their own icon, including other image formats such as
                    // gif, fall back to the generic icon.
                    bitSmall = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_other.png"));
                    break;
            }
            return bitSmall;
        }

        #endregion 文件缩略图
    }
}
