using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using veldaza.ResPlayer.Model;

namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// The video player. The hot key pauses and plays on; the end of the video stops the player.
    /// </summary>
    public partial class ControlVideo : UserControl, IPlayer
    {
        const int SPI_SETWORKAREA = 0x002F;
        const int SPI_GETWORKAREA = 0x0030;
        const int SPIF_UPDATEINIFILE = 1;
        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        static extern bool SystemParametersInfo(int uAction, int uParam, ref Rectangle lpvParam, int fuWinIni);

        public string _path;
        private PlayStatus status;

        public event EventHandler Stoped;

        public ControlVideo(string path)
        {
            InitializeComponent();
            _path = path;
            media.Source = new Uri(path);
            media.Play();
            status = PlayStatus.Play;
        }

        /// <summary>The hot key: pauses a playing video, plays a paused one.</summary>
        public void Onkey()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (status == PlayStatus.Play)
                {
                    media.Pause();
                    status = PlayStatus.Pause;
                }
                else
                {
                    media.Play();
                    status = PlayStatus.Play;
                }
            }));
        }

        /// <summary>The window closes: keeps where the video was (Globals.Current_One) and lets go of it.</summary>
        public void OnCloseHander()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Globals.Current_One = new CurrentSource { file = _path, mt = MediaType.Video, pos = media.Position.TotalSeconds };
                Disposed();
            }));
        }

        private void Media_MediaEnded(object sender, System.Windows.RoutedEventArgs e)
        {
            status = PlayStatus.Stop;
            Stoped?.Invoke(this, EventArgs.Empty);
        }

        public void playerEncrypt(CurrentSource model)
        {
        }

        public void Disposed()
        {
            media.Stop();
            media.Close();
            status = PlayStatus.Stop;
        }

        /// <summary>
        /// Full screen over the taskbar: hides it and makes the whole screen the work area, keeping the
        /// work area it had in rectOld; false shows the taskbar and puts the work area kept back.
        /// </summary>
        public static void SetFullScreen(bool fullscreen, ref Rectangle rectOld)
        {
            IntPtr taskbar = FindWindow("Shell_TrayWnd", null);
            if (fullscreen)
            {
                ShowWindow(taskbar, 0);
                SystemParametersInfo(SPI_GETWORKAREA, 0, ref rectOld, SPIF_UPDATEINIFILE);
                Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                SystemParametersInfo(SPI_SETWORKAREA, 0, ref screen, SPIF_UPDATEINIFILE);
            }
            else
            {
                ShowWindow(taskbar, 5);
                if (!rectOld.IsEmpty)
                    SystemParametersInfo(SPI_SETWORKAREA, 0, ref rectOld, SPIF_UPDATEINIFILE);
            }
        }
    }
}
