/*
 * Loads a chosen resource file into the player area and swaps this control's content for the
 * viewer that fits its media type. Play reads a tail marker and checks it, then resolves the type
 * from the extension and the shared current-source state in Globals. It unpacks .jgr packages
 * through ZIP_u, disposes the old viewer through Abort, and builds the new one on the UI thread.
 * cv_Stoped brings back the idle border and open button. The static key and close events are
 * rewired to the newest ControlVideo, so savePos and startKey reach only that video. Files handed
 * to SouceLoad for playing are passed back to SouceLoad.Encrypt once they are replaced or loaded.
 */
using System;
using veldaza.Utility.Control;
using Microsoft.Win32.SafeHandles;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using veldaza.ResPlayer.Control;
using veldaza.ResPlayer.Model;
using veldaza.ResLibrary.Environment;
using MessageBox = System.Windows.Forms.MessageBox;

namespace veldaza.ResPlayer.Player
{
    /// <summary>
    /// ControlPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPlayer : UserControl
    {
        /// <summary>
        /// Idle content: a border holding the open button. It is built once and reused, so
        /// cv_Stoped can restore the same instance.
        /// </summary>
        Border border;
        public Button button;
        /// <summary>
        /// Shared across instances, so the handlers of the previous video can be removed from the
        /// static events before a new video is subscribed.
        /// </summary>
        private static ControlVideo lastVideo;
        public ControlPlayer()
        {
            // The styles are looked up with FindResource, so InitializeComponent must run first to
            // load the XAML resources.
            InitializeComponent();
            border = new Border();
            border.Style = FindResource("borderStyle") as Style;
            button = new Button();
            button.Style = FindResource("buttonStyle") as Style;
            
            button.Click += button_Click;
            border.Child = button;
            // Showing the border right away puts the control in its idle state until Play replaces
            // Content.
            Content = border;
        }

        void button_Click(object sender, RoutedEventArgs e)
        {

            // The dialog is the WinForms one, so the result is compared with
            // System.Windows.Forms.DialogResult and not a WPF bool. Cancelling does nothing.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "*.jgr(素材文件)|*.jgr";//设置文件类型

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Play(ofd.FileName);
            }
        }

        /// <summary>
        /// Static events, so every ControlPlayer instance raises the same subscribers. Play keeps
        /// at most one ControlVideo attached through lastVideo.
        /// </summary>
        public static event OnKey onKeyHander;
        public static event Close onCloseHander;
        //保存小窗口位置
        public void savePos()
        {
            // When no video has subscribed, the event is null and the call is skipped.
            if (onCloseHander != null)
            {
                onCloseHander();
            }
        }

        /// <summary>
        /// Opens path and chooses a viewer. Any exception is logged and never thrown, so callers
        /// cannot tell a failed load apart from a successful one.
        /// </summary>
        public void Play(string path)
        {
            try
            {
                // WindowMark may belong to another dispatcher, so it is hidden on its own thread.
                // The button is hidden in the same call so the idle UI vanishes before loading
                // starts.
                Globals.WindowMark.Dispatcher.Invoke(new Action(() =>
                {
                    Globals.WindowMark.Hide();
                    button.Visibility = Visibility.Hidden;
                }));
                string temppath = "";
                // A null or empty path goes to cv_Stoped, which restores the idle state.
                if (path != null && path != "")
                {
                    // A file left decrypted by the last Video, U3d or Pdf load is handed back to
                    // SouceLoad.Encrypt before anything new is opened, and the marker is then
                    // cleared so it happens only once.
                    if (!string.IsNullOrEmpty(Globals.VideoFileEncrypt)) { SouceLoad.Encrypt(Globals.VideoFileEncrypt); Globals.VideoFileEncrypt = ""; }
                    if (!File.Exists(path))
                    {
                        cv_Stoped(null, null);
                        return;
                    }
                    // Only a tail marker is read here. For a 100-byte file, bytes 92 to 99 are
                    // compared with the SouceLoad buffers, and if they match, bytes 83 to 91 hold
                    // the nine-character mark.
                    using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
                    {
                        fs.Position = fs.Length - 8;
                        byte[] bytes = new byte[8];
                        fs.Read(bytes, 0, 8);
                        // Both sides are decoded as UTF-16, so the 8 bytes become 4 characters.
                        // The comparison is effectively a byte match against either known trailer.
                        if (Encoding.Unicode.GetString(bytes) == Encoding.Unicode.GetString(SouceLoad.BUFFER_NE) || Encoding.Unicode.GetString(bytes) == Encoding.Unicode.GetString(SouceLoad.BUFFER_ND))
                        {
                            fs.Position = fs.Length - 17;
                            byte[] bytes2 = new byte[9];
                            fs.Read(bytes2, 0, 9);
                            string mark = Encoding.Default.GetString(bytes2);
                            if (mark.StartsWith("@"))
                            {
                                // An ordinal comparison of strings of equal form, "@" plus an
                                // 8-character time stamp. It acts as a date comparison only while
                                // both stamps have the same fixed width. A mark that sorts lower
                                // than the current stamp blocks playback with the dialog.
                                if (string.Compare(mark, "@" + TimeHelper.GetTimeStamp(8), StringComparison.Ordinal) < 0)
                                {
                                    var aerr = new AuthorizationError("该资源试用期已过，请重新下载后使用。");
                                    aerr.Owner = Globals.MainWindow;
                                    aerr.ShowDialog();
                                    return;
                                }
                            }
                        }
                    }
                    // Runs only after the trailer check passes, so a blocked file is not recorded.
                    XmlClass.AddXml(path);
                    FileInfo fi = new FileInfo(path);
                    // An empty file stops here with the button still hidden, and cv_Stoped is not
                    // called.
                    if (fi.Length == 0) return;
                    string spath = "";
                    string Extension = System.IO.Path.GetExtension(path);
                    // The extension lookup is case-sensitive. An extension missing from
                    // MediaElementType gives the enum default for pl, which then falls through to
                    // the default branch below.
                    MediaType pl = Globals.MediaElementType.FirstOrDefault(p => p.Value == Extension).Key;
                    MediaType pl2 = pl;
                    // Packaged resources carry extra state in Globals.Current_s. The file recorded
                    // there is the source that was opened for playing before, and it must be
                    // re-encrypted after the switch.
                    if (Extension == ".jgr" || Extension == ".zip")
                    {

                        if (Globals.Current_s != null)
                        {
                            // Opening a different package remembers the old file in spath, so the
                            // switch below can encrypt it once the new viewer is in place.
                            if (path.ToLower() != Globals.Current_s.file.ToLower())
                            {
                                pl2 = Globals.MediaElementType.Find(model => model.Value == Extension).Key;
                                spath = Globals.Current_s.file;
                                if (Extension == ".jgr")
                                {
                                    pl2 = SouceLoad.GetType(path).Stype;
                                }
                            }
                            else { pl2 = Globals.Current_s.mt; spath = ""; }
                        }
                        else
                        {
                            Globals.Current_s = new CurrentSource();
                            pl2 = Globals.MediaElementType.Find(model => model.Value == Extension).Key;
                            if (Extension == ".jgr")
                            {
                                pl2 = SouceLoad.GetType(path).Stype;
                                if (Globals.Current_One != null)
                                {
                                    // A new .jgr session keeps the position of
                                    // Globals.Current_One, if one exists.
                                    Globals.Current_s.pos = Globals.Current_One.pos;
                                }
                            }
                        }

                        {
                            // AuthFlag is read after SouceLoad.GetType may have run for a .jgr.
                            // Values 2 and 3 abort with a dialog, reshow the open button, and drop
                            // Current_s so the next Play starts fresh.
                            if (SouceLoad.AuthFlag == 2)
                            {
                                var aerr = new AuthorizationError("该资源由于版权保护不能播放，只能播放在这台电脑上授权的资源。请尝试重新下载资源。");
                                aerr.Owner = Globals.MainWindow;
                                aerr.ShowDialog();
                                Globals.ControlPlayer.button.Visibility = Visibility.Visible;
                                Globals.Current_s = null;
                                return;
                            }
                            if (SouceLoad.AuthFlag == 3)
                            {
                                var aerr = new AuthorizationError("该资源出现异常，请尝试重新下载播放。");
                                aerr.Owner = Globals.MainWindow;
                                aerr.ShowDialog();
                                Globals.ControlPlayer.button.Visibility = Visibility.Visible;
                                Globals.Current_s = null;
                                return;
                            }
                        }
                        // Takes the text from the last dot. For "D:\res\lesson.jgr" end is ".jgr".
                        // The test is case-sensitive, like the extension checks above.
                        string end = path.Substring(path.LastIndexOf("."));
                        if (end == ".jgr")
                        {
                            // ZIP_u returns "" when extraction fails or finds no .unity3d or .html
                            // file. In that case pl2 keeps the type from SouceLoad.GetType.
                            temppath = ZIP_u(path);
                            if (temppath != "")
                            {
                                bool isH5 = false;
                                // Any extracted path containing "index.html" is treated as an
                                // HTML5 package. Every other non-empty result, including a
                                // .unity3d file, is played as U3d.
                                if (temppath.Contains("index.html"))
                                {
                                    isH5 = true;
                                }
                                if (isH5)
                                {
                                    pl2 = MediaType.H5;
                                }
                                else
                                {
                                    pl2 = MediaType.U3d;
                                }
                            }
                        }
                        // Clears the stored file after spath has taken its old value, and stores
                        // the final type so a reopen of the same package can skip detection.
                        Globals.Current_s.file = "";
                        Globals.Current_s.mt = pl2;
                    }
                    switch (pl2)
                    {
                        case MediaType.Video:
                            Globals.MainWindow.SelectItem(MainItem.Player);
                            // Every viewer branch first switches the main window to the player
                            // page and disposes the current IPlayer content. The old viewer is
                            // released before the new one is created.
                            Abort();
                            // Dispatcher.Invoke is synchronous, so SouceLoad.Encrypt(spath) after
                            // it runs only once the new viewer has been constructed.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    bool isnew = true;
                                    var ct = Globals.ControlPlayer.Content as ControlVideo;
                                    if (ct != null)
                                    {
                                        if (ct._path != path) { isnew = true; }
                                    }
                                    if (isnew)
                                    {
                                        // The video file is marked for re-encryption on the next
                                        // Play or PlaySwf call, not now, because the player still
                                        // reads it.
                                        Globals.VideoFileEncrypt = path;
                                        ControlVideo cv = new ControlVideo(path);
                                        Globals.ControlPlayer.Content = cv;
                                        // Unsubscribes the previous video first, so the static
                                        // events never call into a discarded ControlVideo.
                                        // Removing cv before adding it again guards against a
                                        // double subscription.
                                        if (lastVideo != null) { onKeyHander -= lastVideo.Onkey; onCloseHander -= lastVideo.OnCloseHander; }
                                        lastVideo = cv;
                                        onKeyHander -= cv.Onkey;
                                        onCloseHander -= cv.OnCloseHander;
                                        onCloseHander += new Close(cv.OnCloseHander);

                                        onKeyHander += new OnKey(cv.Onkey);
                                        // When the video stops, cv_Stoped swaps the idle border
                                        // back in.
                                        cv.Stoped += new EventHandler(cv_Stoped);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                                }
                            }));
                            SouceLoad.Encrypt(spath);
                            break;
                        case MediaType.Picture:
                            Globals.MainWindow.SelectItem(MainItem.Player);
                            Abort();
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    Globals.ControlPlayer.Content = new ControlImage(path);
                                }
                                catch (Exception ex)
                                {
                                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                                }
                            }));
                            SouceLoad.Encrypt(spath);
                            break;
                        case MediaType.U3d:
                            // path is replaced with the extracted file, and the lambda reads the
                            // same captured variable. If extraction gave "", the original package
                            // path is restored inside the UI call.
                            string tempPathU3d = path;
                            path = temppath;
                            Globals.MainWindow.SelectItem(MainItem.Player);
                            Abort();
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    if (path == "") { path = tempPathU3d; }
                                    // Marked for re-encryption on the next load, like video.
                                    Globals.VideoFileEncrypt = path;
                                    Globals.ControlPlayer.Content = ControlU3D.Create().SetPath(path);
                                }
                                catch (Exception ex)
                                {
                                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                                }
                            }));
                            SouceLoad.Encrypt(spath);
                            break;
                        case MediaType.H5:
                            string tempPathH5 = path;
                            path = temppath;
                            Globals.MainWindow.SelectItem(MainItem.Player);
                            Abort();
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    if (path == "") { path = tempPathH5; }
                                    // One browser instance is kept in Globals and navigated again
                                    // on later loads. cv_Stoped closes it and sets it to null, so
                                    // the next H5 load creates a new one.
                                    if (Globals.html5WebBrowser == null)
                                    {
                                        Globals.html5WebBrowser = new ChromeWebBrower.Controls.Html5WebBrowser(path);
                                    }
                                    else
                                    {
                                        Globals.html5WebBrowser.GotoUrl(path);
                                    }
                                    Globals.ControlPlayer.Content = Globals.html5WebBrowser;
                                }
                                catch (Exception ex)
                                {
                                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                                }
                            }));
                            // tempPathH5 is the package path from before extraction, so the
                            // package is re-encrypted right after the page loads.
                            SouceLoad.Encrypt(tempPathH5);
                            break;
                        case MediaType.Flash:
                            Globals.MainWindow.SelectItem(MainItem.Player);
                            Abort();
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    Globals.ControlPlayer.Content = new ControlFlash(path);
                                }
                                catch (Exception ex)
                                {
                                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                                }
                            }));
                            SouceLoad.Encrypt(path);
                            break;
                        // No Encrypt call here. The PDF path goes to VideoFileEncrypt and is
                        // handled at the start of the next load.
                        case MediaType.Pdf:
                            Globals.MainWindow.SelectItem(MainItem.Player);
                            Abort();
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    Globals.VideoFileEncrypt = path;
                                    Globals.ControlPlayer.Content = new ControlPdf(path, SouceLoad.pdfIsPrint);
                                }
                                catch (Exception ex)
                                {
                                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                                }
                            }));
                            break;
                        default:
                            // Unknown types are opened with the shell's default program after the
                            // current viewer is disposed. Failures such as a missing file
                            // association are only logged.
                            try
                            {
                                Abort();
                                System.Diagnostics.Process.Start(path);
                            }
                            catch (Exception ex)
                            {
                                veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                            }
                            break;
                    }

                }
                else
                {
                    cv_Stoped(null, null);
                }
            }
            catch (Exception ex)
            {
                veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
            }
        }
        /// <summary>
        /// A shorter .swf-only path with no trailer, authorization or package handling. The
        /// extension test ignores case, and any other extension returns quietly with the button
        /// still hidden.
        /// </summary>
        public void PlaySwf(string path)
        {
            try
            {
                Globals.WindowMark.Dispatcher.Invoke(new Action(() =>
                {
                    Globals.WindowMark.Hide();
                    button.Visibility = Visibility.Hidden;
                }));
                if (string.IsNullOrEmpty(path)) { return; }
                // Like Play, it re-encrypts a file left pending by the last Video, U3d or Pdf load
                // before it loads anything else.
                if (!string.IsNullOrEmpty(Globals.VideoFileEncrypt)) { SouceLoad.Encrypt(Globals.VideoFileEncrypt); Globals.VideoFileEncrypt = ""; }
                FileInfo fi = new FileInfo(path);
                if (fi.Length == 0) return;
                string Extension = System.IO.Path.GetExtension(path);
                if (Extension.ToLower() == ".swf")
                {
                    Globals.MainWindow.SelectItem(MainItem.Player);
                    Abort();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            Globals.ControlPlayer.Content = new ControlFlash(path);
                        }
                        catch (Exception ex)
                        {
                            veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
            }
        }
        /// <summary>
        /// Matches EventHandler so it can be attached to ControlVideo.Stoped. Play also calls it
        /// with nulls to reset the UI.
        /// </summary>
        public void cv_Stoped(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Globals.WindowMark.Hide();
                    // The stored border is put back, so the open button returns without being
                    // rebuilt.
                    Globals.ControlPlayer.Content = border;
                    button.Visibility = Visibility.Visible;
                    if (Globals.html5WebBrowser != null)
                    {
                        // Closing and dropping the browser keeps it from living on after playback
                        // ends.
                        Globals.html5WebBrowser.Close();
                        Globals.html5WebBrowser = null;
                    }
                }
                catch (Exception ex)
                {
                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                }
            }));
        }

        /// <summary>
        /// Disposes this control's Content only when it implements IPlayer. The idle border and
        /// viewers without IPlayer are left alone.
        /// </summary>
        public void Abort()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    var dispose = Content as IPlayer;
                    if (dispose != null) { dispose.Disposed(); }
                }
                catch (Exception ex)
                {
                    veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
                }
            }));

        }
        /// <summary>
        /// Forwards a key press to the subscribed video, if any. Handler errors are logged.
        /// </summary>
        public void startKey()
        {
            try
            {
                if (onKeyHander != null)
                {
                    onKeyHander();
                }
            }
            catch (Exception ex)
            {
                veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
            }
        }

        #region 文件打开

        /// <summary>
        /// Flag values and the -1 error handle for the kernel32 _lopen call declared below. _lopen
        /// returns HFILE_ERROR when it cannot open the file.
        /// </summary>
        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x40;
        public readonly IntPtr HFILE_ERROR = new IntPtr(-1);

        [DllImport("kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);


        #endregion

        /// <summary>
        /// Extracts the package into a folder named after the file under Globals.appDataPathTemp.
        /// For "lesson.jgr" that is appDataPathTemp + "lesson\". It returns the first top-level
        /// .unity3d file, or else the first .html file.
        /// </summary>
        public string ZIP_u(string path)
        {
            string newPath = "";
            try
            {
                if (path != null && path != "")
                {
                    ZipHelper zh = new ZipHelper();
                    string name = System.IO.Path.GetFileName(path);
                    // LastIndexOf(".") is -1 for a name without a dot, which makes Substring
                    // throw. The catch below then turns that into a "" result.
                    string tempPath = Globals.appDataPathTemp + name.Substring(0, name.LastIndexOf(".")) + @"\";
                    string getname = "";
                    zh.UnZip(path, tempPath, null, true);
                    //查找文件加取出内置文件名
                    foreach (var f in System.IO.Directory.GetFiles(tempPath))
                    {
                        if (System.IO.Path.GetExtension(f) == ".unity3d")
                        {
                            getname = System.IO.Path.GetFileName(f);
                            newPath = Globals.appDataPathTemp + name.Substring(0, name.LastIndexOf(".")) + @"\" + getname;
                            return newPath;
                        }
                    }
                    foreach (var f in System.IO.Directory.GetFiles(tempPath))
                    {
                        if (System.IO.Path.GetExtension(f) == ".html")
                        {
                            getname = System.IO.Path.GetFileName(f);
                            newPath = Globals.appDataPathTemp + name.Substring(0, name.LastIndexOf(".")) + @"\" + getname;
                            return newPath;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                veldaza.ResPlayer.Control.Common.SaveLog(ex.Message + "\r\n" + ex.InnerException);
            }
            // Reached on failure or when nothing matched, and callers treat "" as no playable
            // entry.
            return newPath;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the view hides the mark window, which is separate from this control.
            Globals.WindowMark.Dispatcher.Invoke(new Action(() =>
            {
                Globals.WindowMark.Hide();
            }));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Globals.WindowMark.Dispatcher.Invoke(new Action(() =>
            {
                Globals.WindowMark.Hide();
                // Content other than the idle border means a resource is loaded, so the mark
                // window is shown again when the control comes back into view.
                if (Globals.ControlPlayer.Content != null)
                {
                    var b = Globals.ControlPlayer.Content as Border;
                    if (b == null)
                    {
                        Globals.WindowMark.Show();
                    }
                }
            }));
        }
    }
}
