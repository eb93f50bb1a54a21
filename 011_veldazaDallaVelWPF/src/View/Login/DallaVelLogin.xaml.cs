/*
 * Login window. It applies an extra style dictionary on one OS version and sets the window icon,
 * then binds to the shared DallaVelLoginViewModel. Supplied credentials start a login straight
 * away; otherwise the login form is initialised. Dragging works only near the top edge, and two
 * icons clear the name and password boxes.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel;
using veldaza.DallaVel.WPF.ViewModel.Login;
using veldaza.UILibrary;
using veldaza.UILibrary.Common;
using log4net;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.View.Login
{
    /// <summary>
    /// DallaVelLogin.xaml 的交互逻辑
    /// </summary>
    public partial class DallaVelLogin : UILibrary.Controls.CustomerWindow
    {

        public DallaVelLogin()
        {
            // Runs before InitializeComponent, so a merged style dictionary is already in
            // application resources when the XAML elements are built.
            this.IsXPStyle();
            InitializeComponent();
            this.Closing += DallaVelLogin_Closing;
            DataContext = DallaVelLoginViewModel.Instance;
            // The view model is a shared instance, so a message left from an earlier window would
            // otherwise still show.
            DallaVelLoginViewModel.Instance.LoginMessageError = "";

        }

        /// <summary>
        /// Any exception in the style or icon setup goes to the "Error" logger, and the window
        /// still opens.
        /// </summary>
        private void IsXPStyle()
        {
            try
            {
                // Only Win32NT with major version 5 and minor version 1 sets
                // GlobalVariable.IsXpSystem and may merge the extra dictionary.
                if (System.Environment.OSVersion.Platform == PlatformID.Win32NT && System.Environment.OSVersion.Version.Major == 5 && System.Environment.OSVersion.Version.Minor == 1)
                {
                    GlobalVariable.IsXpSystem = true;
                    bool isAddOrNot = false;
                    // Scans the merged dictionaries so that reopening the login window does not
                    // add the same dictionary twice.
                    foreach (ResourceDictionary item in System.Windows.Application.Current.Resources.MergedDictionaries)
                    {
                        if (item.Source.ToString().Contains("Style/XpDefaultStyle.xaml"))
                        {
                            isAddOrNot = true;
                        }
                    }
                    if (!isAddOrNot)
                    {
                        ResourceDictionary skinDict = new ResourceDictionary();
                        skinDict.Source = new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Style/XpDefaultStyle.xaml", UriKind.Absolute);
                        System.Windows.Application.Current.Resources.MergedDictionaries.Add(skinDict);
                    }
                }
                this.Icon = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/e-jiao.ico"));
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        private void DallaVelLogin_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Both strings must be null or empty to take the InitializeLogin path. For example,
        /// userName "a" with an empty password still logs in. That path sets IsRememberPwd and
        /// calls EcourseLogin.
        /// </summary>
        public DallaVelLogin(string userName, string passWord)
        {
            this.IsXPStyle();
            InitializeComponent();
            this.Closing += DallaVelLogin_Closing;
            DataContext = DallaVelLoginViewModel.Instance;
            DallaVelLoginViewModel.Instance.LoginMessageError = "";
            if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(passWord))
            {
                DallaVelLoginViewModel.Instance.InitializeLogin();
            }
            else
            {
                DallaVelLoginViewModel.Instance.UserName = userName;
                DallaVelLoginViewModel.Instance.PassWord = passWord;
                DallaVelLoginViewModel.Instance.IsRememberPwd = true;
                DallaVelLoginViewModel.Instance.EcourseLogin();
            }
        }
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Drags the window only when the press is within 50 device-independent pixels of the
            // top, which acts as a title bar. The base handler runs either way.
            if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed && e.GetPosition(this).Y <= 50)
            {
                DragMove();
            }
            base.OnMouseLeftButtonDown(e);
        }

        private void PackIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UserName.Text = "";
        }

        private void packIconPwd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.PassWord.Password = "";
        }
    }
}
