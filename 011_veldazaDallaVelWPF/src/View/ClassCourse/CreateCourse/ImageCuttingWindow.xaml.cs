/*
 * Lets the user pan and zoom a picture against a fixed 200 by 200 circular cut area, then passes
 * the chosen region to ImageCuttingViewModel. The mouse handlers drag the image through the
 * translate transform tlt, and the wheel changes the scale transform sfr, which always pivots at
 * (100, 100). Drag and zoom-out steps are checked so the image keeps covering the area, while
 * zoom-in is not checked. Saving turns the current scale and offset into a rectangle and exposes
 * the new temp file path through ImgCutSavaPath.
 */
using veldaza.UILibrary.Controls;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System;

namespace veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse
{
    /// <summary>
    /// ImageCuttingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageCuttingWindow : CustomerWindow
    {
        #region
        //圆心坐标宽度
        private const int center_width_diameter = 200;
        private const int center_width_radius = 100;
        //圆心坐标高度
        private const int center_height_diameter = 200;
        private const int center_height_radius = 100;
        //图片放大步长
        private const double zoom_step = 0.02;
        #endregion
        #region 属性
        /// <summary>
        /// Set on a left press and cleared on release or when the pointer leaves imageCover, so
        /// leaving the image ends a drag even while the button stays held.
        /// </summary>
        private bool isMouseLeftButtonDown { get; set; }
        private Point previousMousePoint { get; set; }
        private ImageCuttingViewModel imgCuttingViewModel { get; set; }
        #endregion
        #region 构造函数
        public ImageCuttingWindow(string imagePath)
        {
            InitializeComponent();
            imgCuttingViewModel = new ImageCuttingViewModel(imagePath);
            this.DataContext = imgCuttingViewModel;
        }


        #endregion
        #region 事件处理方法
        /// <summary>
        /// 鼠标左键按下事件
        /// </summary>
        private void imageCover_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMouseLeftButtonDown = true;
            previousMousePoint = e.GetPosition(imageCover);
        }

        /// <summary>
        /// 鼠标左键抬起事件
        /// </summary>
        private void imageCover_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseLeftButtonDown = false;
        }

        /// <summary>
        /// 鼠标离开图片事件
        /// </summary>
        private void imageCover_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseLeftButtonDown = false;
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        private void imageCover_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseLeftButtonDown)
            {
                // The candidate offset is the current tlt offset plus the pointer movement since
                // the last event, and each axis is tested on its own, so a drag can slide along
                // one axis while it is blocked on the other.
                Point pp1 = e.GetPosition(imageCover);
                var tf = tlt;
                double pp1_tf_x = tf.X + (pp1.X - previousMousePoint.X);
                double pp1_tf_y = tf.Y + (pp1.Y - previousMousePoint.Y);
                double scale_x = sfr.ScaleX;
                double scale_y = sfr.ScaleY;
                //X方向的判断标准
                if (center_width_radius * scale_x - pp1_tf_x < center_width_radius ||
                    ((imageCover.ActualWidth - center_width_radius) * scale_x + pp1_tf_x) < center_width_radius)
                {
                }
                else
                {
                    // Accepted only if 100*scale - offset >= 100 and (width - 100)*scale + offset
                    // >= 100. For example, with scale 1.5, offset 0 and width 300, a move of +40
                    // gives 110 and 340 and is accepted, while +60 gives 90 and is refused.
                    tf.X = pp1_tf_x;
                }
                //Y方向的判断标准
                if (center_height_diameter * scale_y / 2 - pp1_tf_y < center_height_radius ||
                    ((imageCover.ActualHeight - center_height_radius) * scale_y + pp1_tf_y) < center_height_radius)
                {
                }
                else
                {
                    // center_height_diameter*scale/2 equals 100*scale, so this is the X rule with
                    // ActualHeight in place of ActualWidth.
                    tf.Y = pp1_tf_y;
                }
                // Updated even when both axes were refused, so blocked motion is dropped rather
                // than added to later moves.
                previousMousePoint = pp1;
            }
        }
        /// <summary>
        /// 鼠标滚轮事件，[处理缩放效果]
        /// </summary>
        private void imageCover_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative delta shrinks by one 0.02 step through ZoomOutImage, which enforces
            // coverage. Growing goes through ZoomInImage and has no upper limit.
            if (e.Delta < 0)//缩小图片
            {
                double newScaleValue = sfr.ScaleX - zoom_step;
                ZoomOutImage(newScaleValue);
            }
            else//放大图片
            {
                // A Delta of exactly zero also lands here and zooms in.
                double newScaleValue = sfr.ScaleX + zoom_step;
                ZoomInImage(newScaleValue);
            }
        }

        /// <summary>图片缩小效果</summary>
        private void ZoomOutImage(double newScaleValue)
        {
            //计算新位置【X坐标和Y坐标】
            if (newScaleValue <= 1)
            {
                // A step to 1 or below is ignored; for example, 1.01 - 0.02 = 0.99 returns with
                // nothing changed.
                return;
            }
            double new_x = tlt.X;
            double new_y = tlt.Y;
            //原始图片一直在缩小，当缩小到无法遮挡圆形的4个坐标点时不执行操作
            if ((newScaleValue * imageCover.ActualWidth + tlt.X) < center_width_diameter ||
                (newScaleValue * imageCover.ActualHeight + tlt.Y) < center_height_diameter)
            {
                // For example, width 150, scale 1.1 and offset -40 give 165 - 40 = 125, which is
                // below 200, so this zoom-out is refused.
                return;
            }
            //X方向左边临界点判断
            if (center_width_radius * newScaleValue - new_x < center_width_radius)
            {
                //X方向右边临界点判断
                if (((imageCover.Width - center_width_radius) * newScaleValue + new_x) < center_width_radius)
                {
                    //出现留白
                    return;
                }
                // Snaps the offset to where the left check holds exactly: with scale 1.5 the
                // offset becomes 50, and 150 - 50 = 100.
                new_x = center_width_radius * (newScaleValue - 1);
            }
            else
            {
                //X方向右边临界点判断
                if (((imageCover.ActualWidth - center_width_radius) * newScaleValue + new_x) < center_width_radius)
                {
                    //出现留白
                    new_x = -1 * ((imageCover.ActualWidth - center_width_radius) * newScaleValue - center_width_radius);
                }
                else
                {
                    //为正常情况下的移位
                }
            }
            //Y方向上边临界点判断
            if ((center_height_diameter * newScaleValue / 2 - new_y) < center_height_radius)
            {
                //Y方向下边临界点判断
                if (((imageCover.ActualHeight - center_height_radius) * newScaleValue + new_y) < center_height_radius)
                {
                    //出现留白
                    return;
                }
                // Same snap on Y, which places the top edge exactly on the limit.
                new_y = center_height_radius * (newScaleValue - 1);
            }
            else
            {
                //Y方向下边临界点判断
                if (((imageCover.ActualHeight - center_height_radius) * newScaleValue + new_y) < center_height_radius)
                {
                    //出现留白
                    new_y = -1 * ((imageCover.ActualHeight - center_height_radius) * newScaleValue - center_height_radius);
                }
                else
                {
                    //为正常情况下的移位
                }
            }
            // The transforms are written only here, after every early return, so a refused step
            // leaves both the scale and the offset untouched.
            sfr.CenterX = center_width_radius;
            sfr.CenterY = center_height_radius;
            sfr.ScaleX = newScaleValue;
            sfr.ScaleY = newScaleValue;
            tlt.X = new_x;
            tlt.Y = new_y;
        }
        /// <summary> 图片放大效果 </summary>
        private void ZoomInImage(double newScaleValue)
        {
            // Uses the same pivot and uniform scale as ZoomOutImage, but leaves tlt alone and sets
            // no upper limit.
            sfr.CenterX = center_width_radius;
            sfr.CenterY = center_height_radius;
            sfr.ScaleX = newScaleValue;
            sfr.ScaleY = newScaleValue;
        }
        #endregion
        #region 对外公布
        public string ImgCutSavaPath { get; set; }
        #endregion

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            //需要剪切区域在原始图片上的位置
            double tran_x = (center_width_radius * (sfr.ScaleX - 1) - tlt.X) / (imageCover.ActualWidth * sfr.ScaleX);
            // Both corners use (100*(scale - 1) - offset) / (size*scale), and the sizes use 200 /
            // (size*scale). For example, width 400, scale 2 and offset -100 give tran_x = 200 /
            // 800 = 0.25 and rect_width = 0.25.
            double tran_y = (center_height_radius * (sfr.ScaleY - 1) - tlt.Y) / (imageCover.ActualHeight * sfr.ScaleY);
            double rect_width = center_width_diameter / (imageCover.ActualWidth * sfr.ScaleX);
            double rect_height = center_height_diameter / (imageCover.ActualHeight * sfr.ScaleY);
            // A fresh GUID name is used for each save, so repeated crops do not reuse a file name.
            ImgCutSavaPath = Globals.appDataPathTemp + Guid.NewGuid().ToString() + ".png";
            ((ImageCuttingViewModel)this.DataContext).SaveUserHeadPhoto(ImgCutSavaPath, tran_x, tran_y, rect_width, rect_height);
            // DialogResult can be set only on a window opened with ShowDialog, where it makes that
            // call return true so the caller can read ImgCutSavaPath.
            this.DialogResult = true;
            this.Close();
        }

        private void btnChoice_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "图片|*.png;*.jpg;*.jpeg|PNG|*.png|JPG|*.jpg;*.jpeg";


            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (System.IO.File.Exists(dialog.FileName))
                {
                    // Cancelling, or choosing a file that no longer exists, leaves
                    // EditingCoverPath unchanged.
                    imgCuttingViewModel.EditingCoverPath = dialog.FileName;
                }
            }
        }
    }
}
