/*
 * Adds a PowerPoint ribbon tab that lets a signed-in user pick resources in a list dialog and
 * place each one on the current slide as a picture that links, on click, to a copy of the resource
 * saved beside the presentation. On load it fills shared globals with machine-bound authorization
 * values, then tries a sign-in on a background thread using credentials saved in the app cache
 * folder. Sign-in state lives in Common.Globals.LoginUserInfo. Auto-login, the login dialog and
 * logoff all switch between showing the login button and the user's split button. The IsLogining
 * flag keeps the login dialog from opening while auto-login runs.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using Newtonsoft.Json;
using veldaza.Communication;
using veldaza.Communication.Model;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.PPTEditor.Common;
using veldaza.ResLibrary;
using veldaza.ResLibrary.Control;
using veldaza.ResLibrary.Model;
using LoginModel = veldaza.ResLibrary.Control.UserCommand.LoginModel;

namespace veldaza.PPTEditor
{
    public partial class PPTViewer : RibbonBase
    {
        /// <summary>
        /// Filled from the active presentation's folder on the first AddRes call and then kept,
        /// because AddRes only reads the presentation again while this is empty.
        /// </summary>
        private string pptPath = "";

        /// <summary>
        /// Presentation file name without its extension, filled the same way, so "Lesson.pptx"
        /// becomes "Lesson".
        /// </summary>
        private string pptName = "";

        /// <summary>
        /// Created on the first add click and reused afterwards, so the AddResource handler is
        /// subscribed only once.
        /// </summary>
        private frmResList _frmResList;

        /// <summary>
        /// True while AutoLogin runs; Login checks it and shows a wait message instead of the
        /// dialog.
        /// </summary>
        private bool IsLogining = false;
        /// <summary>
        /// Signature of the resource list's AddResource event: the resource file and its preview
        /// picture, returning whether the insert went ahead.
        /// </summary>
        public delegate bool OnAddResource(string resPath, string picturePath);

        private System.ComponentModel.IContainer components = null;

        internal RibbonTab tab1;
        internal RibbonGroup group1;
        internal RibbonGroup group2;
        internal RibbonSeparator separator1;
        internal RibbonSeparator separator2;

        public PPTViewer()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Tag of each add button is the resource type passed to the list dialog; btnAdd has no
        /// Tag, so it opens the list with an empty type.
        /// </summary>
        private void InitializeComponent()
        {
            this.tab1 = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.group2 = this.Factory.CreateRibbonGroup();
            this.separator1 = this.Factory.CreateRibbonSeparator();
            this.separator2 = this.Factory.CreateRibbonSeparator();
            this.btnAdd = this.Factory.CreateRibbonButton();
            this.btnAddImg = this.Factory.CreateRibbonButton();
            this.btnAddVideo = this.Factory.CreateRibbonButton();
            this.btnAddUnity3d = this.Factory.CreateRibbonButton();
            this.btnAddFlash = this.Factory.CreateRibbonButton();
            this.splitButton1 = this.Factory.CreateRibbonSplitButton();
            this.button1 = this.Factory.CreateRibbonButton();
            this.button2 = this.Factory.CreateRibbonButton();
            this.button3 = this.Factory.CreateRibbonButton();
            this.button4 = this.Factory.CreateRibbonButton();
            this.btnLogin = this.Factory.CreateRibbonButton();
            this.splitButtonLogoff = this.Factory.CreateRibbonSplitButton();
            this.btnLogoff = this.Factory.CreateRibbonButton();
            this.button7 = this.Factory.CreateRibbonButton();
            this.button5 = this.Factory.CreateRibbonButton();
            this.tab1.SuspendLayout();
            this.group1.SuspendLayout();
            this.group2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.ControlId.ControlIdType = RibbonControlIdType.Office;
            this.tab1.Groups.Add(this.group1);
            this.tab1.Groups.Add(this.group2);
            this.tab1.Label = "云立方";
            this.tab1.Name = "tab1";
            // 
            // group1
            // 
            this.group1.Items.Add(this.btnAdd);
            this.group1.Items.Add(this.btnAddImg);
            this.group1.Items.Add(this.btnAddVideo);
            this.group1.Items.Add(this.btnAddUnity3d);
            this.group1.Items.Add(this.btnAddFlash);
            this.group1.Items.Add(this.splitButton1);
            this.group1.Label = "资源";
            this.group1.Name = "group1";
            // 
            // group2
            // 
            this.group2.Items.Add(this.btnLogin);
            this.group2.Items.Add(this.splitButtonLogoff);
            this.group2.Items.Add(this.separator1);
            this.group2.Items.Add(this.button7);
            this.group2.Items.Add(this.separator2);
            this.group2.Items.Add(this.button5);
            this.group2.Name = "group2";
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            // 
            // separator2
            // 
            this.separator2.Name = "separator2";
            // 
            // btnAdd
            // 
            this.btnAdd.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.btnAdd.Description = "添加";
            this.btnAdd.Image = veldaza.PPTEditor.Properties.Resources.add_icon_30px;
            this.btnAdd.Label = "添加素材";
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.ShowImage = true;
            this.btnAdd.SuperTip = "添加素材";
            this.btnAdd.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // btnAddImg
            // 
            this.btnAddImg.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.btnAddImg.Image = veldaza.PPTEditor.Properties.Resources.add_image_icon_30px;
            this.btnAddImg.Label = "添加图片";
            this.btnAddImg.Name = "btnAddImg";
            this.btnAddImg.ShowImage = true;
            this.btnAddImg.Tag = "img";
            this.btnAddImg.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // btnAddVideo
            // 
            this.btnAddVideo.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.btnAddVideo.Image = veldaza.PPTEditor.Properties.Resources.add_video_icon_30px;
            this.btnAddVideo.Label = "添加视频";
            this.btnAddVideo.Name = "btnAddVideo";
            this.btnAddVideo.ShowImage = true;
            this.btnAddVideo.SuperTip = "添加视频";
            this.btnAddVideo.Tag = "video";
            this.btnAddVideo.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // btnAddUnity3d
            // 
            this.btnAddUnity3d.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.btnAddUnity3d.Image = veldaza.PPTEditor.Properties.Resources.add_unity3d_icon_30px;
            this.btnAddUnity3d.Label = "Unity3D";
            this.btnAddUnity3d.Name = "btnAddUnity3d";
            this.btnAddUnity3d.ShowImage = true;
            this.btnAddUnity3d.SuperTip = "添加Unity3D";
            this.btnAddUnity3d.Tag = "unity3d";
            this.btnAddUnity3d.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // btnAddFlash
            // 
            this.btnAddFlash.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.btnAddFlash.Image = veldaza.PPTEditor.Properties.Resources.add_flash_icon_30px;
            this.btnAddFlash.Label = "Flash";
            this.btnAddFlash.Name = "btnAddFlash";
            this.btnAddFlash.ShowImage = true;
            this.btnAddFlash.SuperTip = "添加Flash";
            this.btnAddFlash.Tag = "flash";
            this.btnAddFlash.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // splitButton1
            // 
            this.splitButton1.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.splitButton1.Image = veldaza.PPTEditor.Properties.Resources.add_more_icon_30px;
            this.splitButton1.Items.Add(this.button1);
            this.splitButton1.Items.Add(this.button2);
            this.splitButton1.Items.Add(this.button3);
            this.splitButton1.Items.Add(this.button4);
            this.splitButton1.Label = "更多";
            this.splitButton1.Name = "splitButton1";
            this.splitButton1.SuperTip = "更多";
            this.splitButton1.Click += new RibbonControlEventHandler(this.splitButton1_Click);
            // 
            // button1
            // 
            this.button1.Label = "word";
            this.button1.Name = "button1";
            this.button1.ShowImage = true;
            this.button1.Tag = "word";
            this.button1.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // button2
            // 
            this.button2.Label = "excel";
            this.button2.Name = "button2";
            this.button2.ShowImage = true;
            this.button2.Tag = "excel";
            this.button2.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // button3
            // 
            this.button3.Label = "ppt";
            this.button3.Name = "button3";
            this.button3.ShowImage = true;
            this.button3.Tag = "ppt";
            this.button3.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // button4
            // 
            this.button4.Label = "pdf";
            this.button4.Name = "button4";
            this.button4.ShowImage = true;
            this.button4.Tag = "pdf";
            this.button4.Click += new RibbonControlEventHandler(this.btnAddRes_Click);
            // 
            // btnLogin
            // 
            this.btnLogin.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.btnLogin.Image = veldaza.PPTEditor.Properties.Resources.login_icon_30px;
            this.btnLogin.Label = "登录帐号";
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.ShowImage = true;
            this.btnLogin.SuperTip = "登录帐号";
            this.btnLogin.Click += new RibbonControlEventHandler(this.btnLogin_Click);
            // 
            // splitButtonLogoff
            // 
            this.splitButtonLogoff.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.splitButtonLogoff.Image = veldaza.PPTEditor.Properties.Resources.login_icon_30px;
            this.splitButtonLogoff.Items.Add(this.btnLogoff);
            this.splitButtonLogoff.Label = " ";
            this.splitButtonLogoff.Name = "splitButtonLogoff";
            this.splitButtonLogoff.Visible = false;
            // 
            // btnLogoff
            // 
            this.btnLogoff.Image = veldaza.PPTEditor.Properties.Resources.logoout;
            this.btnLogoff.Label = "注销";
            this.btnLogoff.Name = "btnLogoff";
            this.btnLogoff.ShowImage = true;
            this.btnLogoff.Click += new RibbonControlEventHandler(this.btnLogoff_Click);
            // 
            // button7
            // 
            this.button7.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.button7.Image = veldaza.PPTEditor.Properties.Resources.download_icon_30px;
            this.button7.Label = "传输列表";
            this.button7.Name = "button7";
            this.button7.ShowImage = true;
            this.button7.SuperTip = "传输列表";
            this.button7.Visible = false;
            this.button7.Click += new RibbonControlEventHandler(this.button7_Click);
            // 
            // button5
            // 
            this.button5.ControlSize = RibbonControlSize.RibbonControlSizeLarge;
            this.button5.Image = veldaza.PPTEditor.Properties.Resources.about;
            this.button5.Label = "关于";
            this.button5.Name = "button5";
            this.button5.ShowImage = true;
            this.button5.SuperTip = "关于";
            this.button5.Click += new RibbonControlEventHandler(this.button5_Click);
            // 
            // PPTViewer
            // 
            this.Name = "PPTViewer";
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.tab1);
            this.Load += new RibbonUIEventHandler(this.PPTViewer_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.group2.ResumeLayout(false);
            this.group2.PerformLayout();
            this.ResumeLayout(false);
        }

        private void PPTViewer_Load(object sender, RibbonUIEventArgs e)
        {
            // Authorization values are computed synchronously before sign-in starts, so the
            // request headers are set before any server call.
            GetAuthMessage();

            // The network sign-in runs on its own thread so the ribbon load does not wait on it.
            Thread thread=new Thread(new ThreadStart(AutoLogin));
            thread.Start();
        }

        /// <summary>
        /// 获取授权信息
        /// </summary>
        private void GetAuthMessage()
        {
            veldaza.ResLibrary.Globals.MacAddress = ssk.Common.Net.GetPhysicsNetworkMac();
            veldaza.ResLibrary.Globals.MotherBoardId = AuthorizationHelper.GetMotherBoardId();
            // AuthCode is the MD5 of the MAC address and the motherboard id joined together. It is
            // tied to this machine and is the value looked up on the next line.
            veldaza.ResLibrary.Globals.AuthCode = AuthorizationHelper.GetMD5Str(veldaza.ResLibrary.Globals.MacAddress + veldaza.ResLibrary.Globals.MotherBoardId);
            veldaza.ResLibrary.Globals.AuthNumber = AuthorizationHelper.CheckUserAuthorizeExist(veldaza.ResLibrary.Globals.AuthCode);
            // Authorization counts as valid only when the lookup returned a non-empty number.
            veldaza.ResLibrary.Globals.AuthValid = !string.IsNullOrEmpty(veldaza.ResLibrary.Globals.AuthNumber);

            //认证头值
            SouceLoad.NEW_SECURITY = System.Text.Encoding.Default.GetBytes(veldaza.ResLibrary.Globals.AuthCode);

            // Version and OS strings are sent as log arguments with the sign-in command.
            Common.Globals.SoftVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Common.Globals.OperationSystem = CommonMethod.GetOsSystem();
        }

        /// <summary>
        /// Every exit path clears IsLogining, including the exception path, which only writes a log
        /// entry. Otherwise Login would keep refusing to open the dialog.
        /// </summary>
        private void AutoLogin()
        {
            try
            {
                IsLogining = true;
                string username = "";
                string password = "";

                string filepath = veldaza.ResLibrary.Globals.appCachePath + "\\" + ControlLogin.AutoLoginFlag;
                if (File.Exists(filepath))
                {
                    // The file's first line is the user name and its second line is the password,
                    // protected for this Windows user (DPAPI). With fewer than two lines, both stay
                    // empty and sign-in is skipped.
                    string[] arr = File.ReadAllLines(filepath);
                    if (arr.Length >= 2)
                    {
                        username = arr[0];
                        password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(arr[1]), null, DataProtectionScope.CurrentUser));
                    }
                }
                else
                {
                    // No saved credentials file, so there is nothing to sign in with.
                    IsLogining = false;
                    return;
                }

                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    IsLogining = false;
                    return;
                }

                LoginModel loginModel = new LoginModel()
                {
                    UsernameOrEmailAddress = username,
                    Password = password,
                    TenancyName = "Default"
                };

                // Sends the Authenticate2 command with the login model and log arguments. A null
                // result is a failed sign-in and leaves the ribbon as it is.
                Authenticate2Result result = TerminalPool.Read<Authenticate2Result>(TerminalPool.CommandList["Authenticate2"].SetValue(null, loginModel).SetLogArgs(Common.Globals.OperationSystem, Common.Globals.SoftVersion, "登录", username, "", ""));

                if (result != null)
                {
                    Common.Globals.LoginUserInfo = result;

                    // The encryption setting of the user's enterprise is copied into the
                    // communication layer for later transfers.
                    veldaza.Communication.EncryGlobals.GetInstance().IsEncryption = veldaza.PPTEditor.Common.Globals.LoginUserInfo.EnterpriseIsEncryption;

                    btnLogin.Visible = false;
                    splitButtonLogoff.Label = Common.Globals.LoginUserInfo.UserName;
                    splitButtonLogoff.Visible = true;

                    // The avatar download runs on a separate thread so sign-in finishes without
                    // waiting for it.
                    Thread thread = new Thread(new ParameterizedThreadStart(DownloadPhoto));
                    thread.Start(Common.Globals.LoginUserInfo.UserImg);
                }

                IsLogining = false;
            }
            catch (Exception ex)
            {
                IsLogining = false;
                veldaza.ResLibrary.Control.Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 添加素材
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddRes_Click(object sender, RibbonControlEventArgs e)
        {
            // When nobody is signed in, the click only starts sign-in. The user must click again
            // to open the list.
            if (Common.Globals.LoginUserInfo == null)
            {
                Login();
                return;
            }

            // An empty Path means the presentation has never been saved, and AddRes needs that
            // folder to copy resources into.
            if (string.IsNullOrEmpty(ThisAddIn.app.ActivePresentation.Path))
            {
                System.Windows.MessageBox.Show("插入素材前，请先保存PPT课件。", veldaza.ResLibrary.Globals.SHOW_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            try
            {
                // The default image is written to the cache only when missing. A failure is logged
                // and the insert flow continues.
                if (!File.Exists(veldaza.ResLibrary.Globals.appCachePath + "\\" + "defaultImage.png"))
                {
                    veldaza.PPTEditor.Properties.Resources.defaultImage.Save(veldaza.ResLibrary.Globals.appCachePath + "\\" + "defaultImage.png");
                }
            }
            catch (Exception ex)
            {
                veldaza.ResLibrary.Control.Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace));
            }

            RibbonButton btn = sender as RibbonButton;
            if (btn == null) return;
            string resType = "";
            if (btn.Tag != null)
            {
                resType = btn.Tag.ToString();
            }

            if (_frmResList == null)
            {
                _frmResList = frmResList.Create();
                // Choices made in the dialog come back through this event into AddRes.
                _frmResList.controlResList.AddResource += new OnAddResource(_controlResList_AddResource);
            }
            // The type is preselected on every click, because the same dialog instance is reused.
            _frmResList.controlResList.SetResTypeChecked(resType);
            _frmResList.ShowDialog();
        }

        private bool _controlResList_AddResource(string resPath, string picturePath)
        {
            return AddRes(resPath, picturePath);
        }

        private void button7_Click(object sender, RibbonControlEventArgs e)
        {

        }

        /// <summary>
        /// Forwards to AddRes in the same way as _controlResList_AddResource.
        /// </summary>
        private bool controlDownload_AddResource(string resPath, string picturePath)
        {
            return AddRes(resPath, picturePath);
        }

        /// <summary>
        /// Copies the resource beside the presentation and inserts its preview picture on the
        /// current slide, with a click hyperlink to the copied file name. It returns false only
        /// when nobody is signed in. Any other failure is logged and still returns true.
        /// </summary>
        private bool AddRes(string resPath, string picturePath)
        {
            // Used as the picture size when the preview cannot be read as an image.
            int picHeight = 100;
            int picWith = 100;

            try
            {
                if (string.IsNullOrEmpty(pptPath))
                {
                    pptPath = ThisAddIn.app.ActivePresentation.Path;
                }
                if (string.IsNullOrEmpty(pptName))
                {
                    pptName = ThisAddIn.app.ActivePresentation.Name.Substring(0, ThisAddIn.app.ActivePresentation.Name.LastIndexOf("."));
                }

                // Takes the text after the last backslash, so "C:\cache\a.mp4" gives "a.mp4".
                // Without a backslash, LastIndexOf gives -1, the start becomes 0, and the whole
                // string is kept.
                string filename = resPath.Substring(resPath.LastIndexOf("\\") + 1);

                if (Common.Globals.LoginUserInfo == null)
                {
                    System.Windows.MessageBox.Show("未登录用户不允许插入资源，请先登录。");
                    return false;
                }

                // An existing file with the same name is removed first, because File.Copy without
                // overwrite throws when the target exists.
                if (File.Exists(pptPath + "\\" + filename))
                {
                    File.Delete(pptPath + "\\" + filename);
                }

                File.Copy(resPath, pptPath + "\\" + filename);

                try
                {
                    // Opens the preview read-only only to learn its pixel size. Errors are
                    // swallowed so the 100 by 100 default applies.
                    using (var fs = new FileStream(picturePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        Bitmap bitmap = new Bitmap(fs);
                        picHeight = bitmap.Height;
                        picWith = bitmap.Width;
                        bitmap.Dispose();
                    }
                }
                catch
                {
                }

                // PointF.Empty is (0,0), so the picture's top-left corner lands at (10,10) with
                // the measured width and height.
                Shape shp = Globals.ThisAddIn.Application.ActiveWindow.Selection.SlideRange.Shapes.AddPicture(picturePath, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoTriState.msoTrue, PointF.Empty.X + 10, PointF.Empty.Y + 10, picWith, picHeight);
                // The bare file name points to the copy placed in the presentation's folder.
                shp.ActionSettings[PpMouseActivation.ppMouseClick].Hyperlink.Address = filename;
                shp.ActionSettings[PpMouseActivation.ppMouseClick].Hyperlink.SubAddress = "";
                shp.ActionSettings[PpMouseActivation.ppMouseClick].Hyperlink.ScreenTip = filename;
                shp.ActionSettings[PpMouseActivation.ppMouseClick].Hyperlink.TextToDisplay = "";
            }
            catch (Exception ex)
            {
                veldaza.ResLibrary.Control.Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace));
            }

            return true;
        }

        private void btnLogin_Click(object sender, RibbonControlEventArgs e)
        {
            Login();
        }

        /// <summary>
        /// Saves the avatar in the cache under the last URL segment, so ".../u/42.png" becomes
        /// appCachePath\42.png, then shows it on the user's split button.
        /// </summary>
        private void DownloadPhoto(object url)
        {
            try
            {
                string file = veldaza.ResLibrary.Globals.appCachePath + "\\" + url.ToString().Substring(url.ToString().LastIndexOf("/") + 1);
                veldaza.ResLibrary.Control.DownloadThumbnail.Download(url.ToString(), file);

                if (File.Exists(file))
                {
                    using (FileStream fs = new FileStream(file, FileMode.Open))
                    {
                        System.Windows.Media.Imaging.BitmapImage userImage = new System.Windows.Media.Imaging.BitmapImage();
                        userImage.BeginInit();
                        userImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        userImage.StreamSource = fs;
                        userImage.EndInit();
                        userImage.Freeze();
                        // Rewinds the stream because the BitmapImage load has already read it to
                        // the end.
                        fs.Position = 0;
                        using (Bitmap source = new Bitmap(fs))
                        {
                            // A copy is made because a GDI+ Bitmap built from a stream needs that
                            // stream open, and this one closes when the using block ends.
                            splitButtonLogoff.Image = new Bitmap(source);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                veldaza.ResLibrary.Control.Common.SaveLog(string.Format("Message:{0}\r\nStackTrace:{1}", ex.Message, ex.StackTrace));
            }
        }

        private void btnLogoff_Click(object sender, RibbonControlEventArgs e)
        {
            // Clears only the in-memory user. The saved auto-login file is left in place.
            Common.Globals.LoginUserInfo = null;
            splitButtonLogoff.Visible = false;
            btnLogin.Visible = true;
        }

        private void splitButton1_Click(object sender, RibbonControlEventArgs e)
        {

        }

        private void button5_Click(object sender, RibbonControlEventArgs e)
        {
            frmAbout frm = new frmAbout();
            frm.ShowDialog();
        }

        /// <summary>
        /// Shows the modal login form and treats a non-null Common.Globals.LoginUserInfo after it
        /// closes as a successful sign-in.
        /// </summary>
        private void Login()
        {
            if (!IsLogining)
            {
                frmLogin frm = new frmLogin();
                frm.ShowDialog();
                if (Common.Globals.LoginUserInfo != null)
                {
                    btnLogin.Visible = false;
                    splitButtonLogoff.Label = Common.Globals.LoginUserInfo.UserName;
                    splitButtonLogoff.Visible = true;
                    Thread thread = new Thread(new ParameterizedThreadStart(DownloadPhoto));
                    thread.Start(Common.Globals.LoginUserInfo.UserImg);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("自动登录中请等待。",veldaza.ResLibrary.Globals.SHOW_TITLE,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
            }
        }
    }
}
