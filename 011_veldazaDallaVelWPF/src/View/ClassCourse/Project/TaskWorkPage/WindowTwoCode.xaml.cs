/*
 * Shows a QR code image built by CommonMethod.GetQrCodeLogo. Its URL can come from a delegate run
 * on a background task, from a ready string, or from a GenerateScanCode request read from
 * TerminalPool for a task ID and type. The task-ID path also picks the prompt by task type and,
 * when no URL comes back, closes the window as soon as it loads. The save button writes the image
 * held in bitmapImage to a PNG file the user chooses.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// WindowTwoCode.xaml 的交互逻辑
    /// </summary>
    public partial class WindowTwoCode : CustomerWindow
    {
        private BitmapImage bitmapImage = null;

        public WindowTwoCode()
        {
            InitializeComponent();
        }

        public WindowTwoCode(Func<string> funt, string strText)
        {
            InitializeComponent();

            this.tbPrompt.Text = strText;

            uiLoading.Visibility = System.Windows.Visibility.Visible;
            // funt runs on a separate task so a slow URL lookup does not block the constructor.
            // The image is assigned through the application dispatcher because WPF controls may
            // only be changed on their own thread, and uiLoading stays visible until then.
            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
            {
                string url = funt();
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    imgTwoCode.Source = bitmapImage = CommonMethod.GetQrCodeLogo(url);
                    uiLoading.Visibility = System.Windows.Visibility.Collapsed;
                }));
            });
            task.Start();
        }

        public WindowTwoCode(string url)
        {
            InitializeComponent();
            imgTwoCode.Source = CommonMethod.GetQrCodeLogo(url);
        }

        public WindowTwoCode(int taskId, int taskType)
        {
            InitializeComponent();

            // The constructor waits for this read, so the window is not ready until TerminalPool
            // returns.
            string url = TerminalPool.Read<string>(TerminalPool.CommandList["GenerateScanCode"].SetValue(taskId.ToString(),taskType.ToString()));
            if (url == null)
            {
                // Closed once loaded, as a window closed before ShowDialog makes ShowDialog throw.
                this.Loaded += (s, e) => this.Close();
                return;
            }

            imgTwoCode.Source = bitmapImage = CommonMethod.GetQrCodeLogo(url);
            
            // Task types 1 to 4 each get their own prompt; any other type keeps the prompt text
            // set in XAML.
            switch (taskType)
            {
                case 1:

                    tbPrompt.Text = "（使用云立方E课APP扫描二维码即可参加练习）";

                    break;
                case 3:

                    tbPrompt.Text = "（扫描二维码即可参加课堂互动）";

                    break;
                case 4:

                    tbPrompt.Text = "（使用云立方E课APP扫描二维码即可参加测试）";

                    break;
                case 2:
                    tbPrompt.Text = "（使用云立方E课APP扫描二维码即可参加小组测评）";
                    break;
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Filter = "保存类型(*.png)|*.png";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = string.Empty;
                try
                {
                    path = dialog.FileName;
                    // If the write fails, for example on a denied path, the exception skips the
                    // success tip and is logged to the Error logger.
                    SaveBitmapImageIntoFile(bitmapImage, path);
                    myTip.Show(this, "保存成功");
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);                     
                }
            }
        }

        private void SaveBitmapImageIntoFile(BitmapImage bitmapImage, string filePath)
        {
            // A null image returns without creating or touching any file.
            if (bitmapImage == null)
            {
                return;
            }
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            // FileMode.Create overwrites an existing file of the same name; the using block closes
            // the stream even if encoding fails.
            using (var filestream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
            {
                encoder.Save(filestream);
            }
        }


        protected override void OnClosed(EventArgs e)
        {
            try
            { 
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);               
            }
            base.OnClosed(e);
        }
    }
}
