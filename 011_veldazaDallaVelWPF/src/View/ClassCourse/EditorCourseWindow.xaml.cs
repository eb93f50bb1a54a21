/*
 * Course editing dialog that binds an EditorCourseViewModel for the given course. On a background
 * task, it asks the server for the course's QR code URL through the command named
 * GenerateCourseCode. When a non-empty URL comes back, the QR image is built and set on the UI
 * thread. Two buttons switch between the content grid and the QR code grid, and another opens the
 * score-level settings window for the same course id.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;
using veldaza.Communication;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ThoughtWorks.QRCode.Codec;

namespace veldaza.DallaVel.WPF.View.ClassCourse
{
    /// <summary>
    /// EditorCourseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditorCourseWindow : CustomerWindow
    {
        private Model.MyCourseInfo courseInfo = null;

        /// <summary>
        /// 编辑课程构造函数
        /// </summary>
        /// <param name="_courseInfo"></param>
        public EditorCourseWindow(Model.MyCourseInfo _courseInfo)
        {
            this.courseInfo = _courseInfo;
            InitializeComponent();

            this.DataContext = new EditorCourseViewModel(courseInfo);

            //生成二维码
            Task.Factory.StartNew(() =>
            {
                // The command takes the course id and its unique code as string arguments; the
                // configured command is then handed to TerminalPool.Read, which yields the result
                // as a string.
                var cc = TerminalPool.CommandList["GenerateCourseCode"].SetValue(new string[] { courseInfo.Id.ToString(), courseInfo.UniqueCode }, null);

                string qrCodeUrl = TerminalPool.Read<string>(cc);

                // A null or empty result leaves the QR image unset, and no message is shown.
                if (string.IsNullOrEmpty(qrCodeUrl))
                    return;

                // The image control belongs to the UI thread, so the assignment is marshalled
                // there with a synchronous Invoke; setting it directly from the task thread would
                // throw.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    imageQrCode.Source = CommonMethod.GetQrCodeLogo(qrCodeUrl, 8);
                }));
            });
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void ShowQrCode_Click(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the content grid's layout space reserved while
            // the QR code is shown.
            grid_Content.Visibility = System.Windows.Visibility.Hidden;
            grid_QrCode.Visibility = System.Windows.Visibility.Visible;
        }

        private void CustomerButton_Click(object sender, RoutedEventArgs e)
        {
            // Reverses ShowQrCode_Click, returning to the editing content.
            grid_Content.Visibility = System.Windows.Visibility.Visible;
            grid_QrCode.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnSettingScore_Click(object sender, RoutedEventArgs e)
        {
            // Shown modally, so the editor window stays blocked until the score-level window is
            // closed.
            SetCourseScoreLevelWindow setWin = new SetCourseScoreLevelWindow(courseInfo.Id);
            setWin.ShowDialog();
        }
    }
}
