/*
 * Crops a photo by a rectangle given as ratios and saves it as a fixed-size PNG. The view supplies
 * the crop rectangle as fractions of the source image. SaveUserHeadPhoto turns these into pixels
 * in CutPhoto, scales the result to 120 by 160 with Resize, and writes it to the given path.
 * EditingCoverPath is the only state and names the source file that each save reads.
 */
using System;
using System.Windows;
using System.Drawing;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    public class ImageCuttingViewModel : ViewModelBase
    {
        /// <summary>
        /// 编辑中的路径
        /// </summary>
        private string _editingCoverPath;

        /// <summary>
        /// 编辑中的路径
        /// </summary>
        public string EditingCoverPath
        {
            get { return _editingCoverPath; }
            set 
            { 
                _editingCoverPath = value;
                this.RaisePropertyChanged("EditingCoverPath");
            }
        }

        public ImageCuttingViewModel(string imagePath)
        {
            EditingCoverPath = imagePath;
        }

        /// <summary>
        /// 保存头像
        /// </summary>
        public void SaveUserHeadPhoto(string savePath, double xRatio, double yRatio, double widthRatio, double heightRatio)
        {
            // Any failure, such as an unreadable source or an unwritable path, is logged to the
            // Error logger and swallowed. The caller gets no exception and cannot tell whether the
            // file was written.
            try
            {
                Bitmap cutedBitmap = this.CutPhoto(EditingCoverPath, xRatio, yRatio, widthRatio, heightRatio);
                Bitmap scaledBitmap = this.Resize(cutedBitmap, 120, 160);
                scaledBitmap.Save(savePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch(Exception e)
            {
                log4net.LogManager.GetLogger("Error").Error(e);
            }
        }

        /// <summary>
        /// 裁剪图片
        /// </summary>
        /// <param name="srcPhotoPath">要裁剪图片的原始路径</param>
        /// <param name="xRatio">裁剪原点的横坐标占原图宽度的比例</param>
        /// <param name="yRatio">裁剪原点的纵坐标占原图高度的比例</param>
        /// <param name="widthRatio">要裁剪的宽度占原图宽度的比例</param>
        /// <param name="heightRatio">要裁剪的高度占原图高度的比例</param>
        /// <returns>裁剪后的图片</returns>
        private Bitmap CutPhoto(string srcPhotoPath, double xRatio, double yRatio, double widthRatio, double heightRatio)
        {
            Bitmap srcBitmap = new Bitmap(Image.FromFile(srcPhotoPath));
            // Ratios become pixels by multiplying and truncating. In an 800 by 600 image, xRatio
            // 0.25 and widthRatio 0.5 give x = 200 and w = 400.
            int x = (int)(srcBitmap.Width * xRatio);
            int y = (int)(srcBitmap.Height * yRatio);
            int w = (int)(srcBitmap.Width * widthRatio);
            int h = (int)(srcBitmap.Height * heightRatio);

            // The output bitmap is w by h. A w or h of 0 makes the Bitmap constructor throw, and
            // SaveUserHeadPhoto catches that.
            Bitmap bitmap = new Bitmap(w, h);
            //这里遍历的是我们需要的截取的图像上的像素点
            int h1 = 1;
            // The loop ends are clamped to the source width and height, so a rectangle that runs
            // over the right or bottom edge does not make GetPixel read beyond those edges.
            int max_j = w + x;
            if (max_j > srcBitmap.Width)
            {
                max_j = srcBitmap.Width;
            }

            int max_i = h + y;
            if (max_i > srcBitmap.Height)
            {
                max_i = srcBitmap.Height;
            }
            // Pixels are copied one at a time with GetPixel and SetPixel. The outer loop walks
            // source columns (j) and the inner loop walks rows (i), both starting one past x and
            // y, while h1 and w1 count the destination position from 1.
            for (int j = x + 1; j < max_j; j++)
            {
                int w1 = 1;
                for (int i = y + 1; i < max_i; i++)
                {
                    //GetPixel()获取图片上指定点的像素点颜色
                    Color c = srcBitmap.GetPixel(j, i);
                    //SetPixel(2个int参数，Color类型) 按照我们自定义的大小，设定像素点颜色  
                    bitmap.SetPixel(h1, w1, c);
                    //设置完一个像素点的颜色即加1 然后继续设置其他像素点的颜色
                    w1++;
                }
                h1++;
            }
            return bitmap;
        }

        #region 缩放图片

        /// <summary>
        /// 缩放图片
        /// </summary>
        private Bitmap Resize(Bitmap image, int width, int height)
        {
            // An image already at the target size is returned as is, without a copy.
            if (image.Width == width && image.Height == height)
            {
                return image;
            }
            // Otherwise the image is drawn into a new 32-bit ARGB bitmap with the source
            // resolution, using high-quality bicubic interpolation. The aspect ratio is not kept:
            // the image is stretched to fill width by height.
            Bitmap resizeImage = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            resizeImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics g = Graphics.FromImage(resizeImage))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.DrawImage(image, new Rectangle(0, 0, width, height));
            }

            return resizeImage;
        }
        #endregion

    }
}
