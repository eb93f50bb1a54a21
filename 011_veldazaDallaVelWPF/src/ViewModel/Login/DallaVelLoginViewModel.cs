/*
 * Drives the login window, which offers password login and QR-code scan login. Password login runs
 * CheckData, then calls CommanddOtherFuntion.Login on a background task. Success or failure is
 * then read from Globals.LoginUserInfo and Globals.LoginMessageError rather than from a return
 * value. On success SaveConfig writes or removes the saved login config, and the main window is
 * swapped on the UI thread. QR login fetches a QR payload and shows it as an image. It then polls
 * the server every second while the QR panel is visible; the visibility properties therefore both
 * switch panels and stop the polling.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows;
using veldaza.DallaVel.WPF.Control;
using System.Threading.Tasks;
using veldaza.DallaVel.Model;
using System.IO;
using veldaza.DallaVel.WPF.Command;
using ssk.Serializer;
using veldaza.Communication;
using veldaza.DallaVel.WPF.Common;
using log4net;
using Newtonsoft.Json;
using veldaza.DallaVel.Model.WebModel2;
using System.Threading;
using veldaza.Communication.Model;
using LoginModel = veldaza.ResLibrary.Control.UserCommand.LoginModel;

namespace veldaza.DallaVel.WPF.ViewModel.Login
{
    public class DallaVelLoginViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Shape of the JSON object in the QR response; GetQrcodeUrl fills it, and the polling loop
        /// sends connectionid back to the server.
        /// </summary>
        private class QrcodeToken
        {
            public string connectionid;
            public string uuid;
            public int isvalid;
        }

        private class Token2
        {
            public string Result { get; set; }
            public bool Success { get; set; }
            public bool UnAuthorizedRequest { get; set; }
        }

        private class LoginQrcodeToken
        {
            public string token1 { get; set; }
            public Token2 token2 { get; set; }
        }

        private string _userName;

        private string _passWord;

        private string _loginMessageError;

        private bool _isAutoLogin;

        private bool _isRememberPwd;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// An empty string is stored as null, so the field only ever holds null or a non-empty
        /// password.
        /// </summary>
        public string PassWord
        {
            get
            {
                return _passWord;
            }
            set
            {
                if (value == "")
                {
                    value = null;
                }
                _passWord = value;
                RaisePropertyChanged("PassWord");
            }
        }

        public string LoginMessageError
        {
            get { return _loginMessageError; }
            set
            {
                _loginMessageError = value;
                RaisePropertyChanged("LoginMessageError");
            }
        }

        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                _isAutoLogin = value;
                RaisePropertyChanged("IsAutoLogin");
            }
        }

        public bool IsRememberPwd
        {
            get
            {
                return _isRememberPwd;
            }
            set
            {
                _isRememberPwd = value;
                RaisePropertyChanged("IsRememberPwd");
            }
        }

        /// <summary>
        /// Busy indicator for a login attempt: set to Visible before the login call and back to
        /// Collapsed when it finishes or fails.
        /// </summary>
        public Visibility IsLoginVisibility
        {
            get { return _isLoginVisibility; }
            set
            {
                _isLoginVisibility = value;
                RaisePropertyChanged("IsLoginVisibility");
            }
        }

        public Visibility IsAccountLoginVisibility
        {
            get { return _isAccountLoginVisibility; }
            set
            {
                _isAccountLoginVisibility = value;
                RaisePropertyChanged("IsAccountLoginVisibility");
            }
        }

        public Visibility IsQrCodeLoginVisibility
        {
            get { return _isQrCodeLoginVisibility; }
            set
            {
                _isQrCodeLoginVisibility = value;
                RaisePropertyChanged("IsQrCodeLoginVisibility");
            }
        }

        public BitmapImage LoginQrCode
        {
            // Until BuildTwoCode assigns a generated QR image, the getter lazily returns a
            // placeholder image from the application's resources.
            get
            {
                if (_loginQrCode == null)
                {
                    _loginQrCode = new BitmapImage(new Uri(@"pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/NullImage.jpg"));
                }
                return _loginQrCode;
            }
            set
            {
                _loginQrCode = value;
                RaisePropertyChanged("LoginQrCode");
            }
        }

        /// <summary>
        /// Polling task started by QrCodeLogin; it is kept so that a second start can be skipped
        /// while one is still running.
        /// </summary>
        private Task task { get; set; }

        private Visibility _isLoginVisibility = Visibility.Collapsed;

        private Visibility _isAccountLoginVisibility = Visibility.Visible;

        private Visibility _isQrCodeLoginVisibility = Visibility.Collapsed;

        private BitmapImage _loginQrCode = null;

        /// <summary>
        /// 单例模式
        /// </summary>
        private static DallaVelLoginViewModel _instance = null;

        /// <summary>
        /// 单例模式
        /// </summary>
        public static DallaVelLoginViewModel Instance
        {
            // Lazy singleton: created on first read, and the setter can replace it.
            get
            {
                if (_instance == null)
                {
                    _instance = new DallaVelLoginViewModel();
                }

                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// 当前操作的界面组件
        /// </summary>
        public FrameworkElement Element = new FrameworkElement();

        RelayCommand _loginCommand = null;

        RelayCommand _keyBoardEnterLoginCommand = null;

        RelayCommand _qrCodeLoginCommand = null;

        RelayCommand _returnAccountLoginCommand = null;

        /// <summary>
        /// Subscribes to socket errors so they appear as LoginMessageError; each new instance adds
        /// one more handler to the static event.
        /// </summary>
        public DallaVelLoginViewModel()
        {
            TerminalPool.ErrorChanged += new TerminalPool.Error(TerminalPool_ErrorChanged);

        }

        /// <summary>
        /// 初始化窗口
        /// </summary>
        public void InitializeLogin()
        {
            // Runs on a thread-pool task, so the bound properties below are set off the UI thread.
            // Nothing happens when no saved config is returned. The password is decrypted with the
            // same key that SaveConfig uses to encrypt it.
            Task.Factory.StartNew(() =>
            {
                LoginConfig loginConfig = CommanddOtherFuntion.GetCloudLoginConfig();

                if (loginConfig != null)
                {
                    UserName = loginConfig.UserName;
                    PassWord = AesCommand.DecryptDES(loginConfig.UserPwd, "<aes-key>");
                    // Turns the stored flag into a plain bool; any value other than true becomes
                    // false.
                    IsAutoLogin = loginConfig.IsAutoLogin == true ? true : false;
                    IsRememberPwd = loginConfig.IsSavePwd == true ? true : false;
                    if (IsAutoLogin)
                    {
                        IsLoginVisibility = Visibility.Visible;
                        // AutoLogin runs synchronously inside this task, so Globals.LoginUserInfo
                        // is already updated when it is checked on the next line.
                        AutoLogin();
                        if (Globals.LoginUserInfo != null)
                        {
                            // Window changes must run on the UI thread, so they are marshalled
                            // through Element's dispatcher.
                            Element.Dispatcher.Invoke(new Action(() =>
                            {
                                Application.Current.MainWindow.Hide();
                                Application.Current.MainWindow = new MainWindowNew();
                                Application.Current.MainWindow.Show();
                            }));
                        }
                        else
                        {
                            // Keeps the current message when the global one is empty. Example: if
                            // CheckData failed with "用户名不能为空!", Globals.LoginMessageError stays ""
                            // and that text remains shown.
                            LoginMessageError = Globals.LoginMessageError == "" ? LoginMessageError : Globals.LoginMessageError;
                            Globals.LoginUserInfo = null;
                        }
                        IsLoginVisibility = Visibility.Collapsed;
                    }
                }
            });
        }

        /// <summary>
        /// 登入并保存配置
        /// </summary>
        public void EcourseLogin()
        {
            // Unlike InitializeLogin, this logs in whatever the auto-login flag is and saves the
            // config on success. It uses the credentials already on the view model; the loaded
            // config only has to exist.
            Task.Factory.StartNew(() =>
            {
                LoginConfig loginConfig = CommanddOtherFuntion.GetCloudLoginConfig();

                if (loginConfig != null)
                {
                    IsLoginVisibility = Visibility.Visible;
                    AutoLogin();
                    if (Globals.LoginUserInfo != null)
                    {
                        SaveConfig();
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            Application.Current.MainWindow.Hide();
                            Application.Current.MainWindow = new MainWindowNew();
                            Application.Current.MainWindow.Show();
                        }));
                    }
                    else
                    {
                        LoginMessageError = Globals.LoginMessageError == "" ? LoginMessageError : Globals.LoginMessageError;
                        Globals.LoginUserInfo = null;
                    }
                    IsLoginVisibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Set by GetQrcodeUrl and read on each pass of the polling loop. It is cleared on the UI
        /// thread after a successful QR login, so the loop stops asking the server.
        /// </summary>
        QrcodeToken _qrcodeToken;
        public void GetQrcodeUrl()
        {

            try
            {
                // The client type sent is "1" when GlobalVariable.IsETeacher is set, otherwise
                // "2". The whole response string is what gets encoded into the QR image.
                string json = TerminalPool.Read<string>(TerminalPool.CommandList["GetJsonQRCode"].SetValue(new[] { GlobalVariable.IsETeacher ? "1" : "2" }));
                BuildTwoCode(json);

                // Only the text from the first '{' is parsed as the token. If there is no '{',
                // IndexOf returns -1 and Substring throws; the catch logs it and the previous
                // token is left in place.
                string s = json.Substring(json.IndexOf('{'));
                _qrcodeToken = JsonConvert.DeserializeObject<QrcodeToken>(s);
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 二维码扫码登录
        /// </summary> 
        private void QrCodeLogin()
        {
            // Only one polling task runs at a time. A loop that is still running picks up a new
            // token because it reads _qrcodeToken on every pass.
            if (task != null && !task.IsCompleted)
            {
                return;
            }
            task = new Task(() =>
            {
                // The loop lives only while the QR panel is visible. ReturnAccountLoginCommand or
                // a successful login collapses the panel, and polling then ends within about a
                // second.
                while (IsQrCodeLoginVisibility == Visibility.Visible)
                {
                    if (Globals.LoginUserInfo == null && _qrcodeToken!=null)
                    {
                        LoginModel model = new LoginModel { UsernameOrEmailAddress = UserName, Password = PassWord, TenancyName = "Default" };
                        // Asks the server for the scan result of this connection id; a null result
                        // just waits one second and asks again.
                        Authenticate2Result authenticate2Result = TerminalPool.Read<Authenticate2Result>(TerminalPool.CommandList["GetQRCodeToken2"].SetValue(new[] { _qrcodeToken.connectionid }));

                        if (authenticate2Result != null)
                        {
                            // The account checks run in order, and the first one that fails breaks
                            // out of the loop. Polling then stops while the panel stays open,
                            // until QrCodeLoginCommand is run again.
                            if (!authenticate2Result.EnterpriseAuthClients.Contains("0001"))
                            {
                                LoginMessageError = "未开通云立方客户端权限";
                                break;
                            }
                            if (!authenticate2Result.Permissions.Contains("EJ.Login"))
                            {
                                Globals.LoginMessageError = "非老师角色不能登录";
                                break;
                            }
                            // Builds with IsETeacher set reject UserLevel 0; other builds reject
                            // accounts whose enterprise is inactive.
                            if (GlobalVariable.IsETeacher && authenticate2Result.UserLevel == 0)
                            {
                                Globals.LoginMessageError = "该账号无法登录使用PC客户端";
                                break;
                            }
                            if (!GlobalVariable.IsETeacher && !authenticate2Result.EnterpriseIsActive)
                            {
                                Globals.LoginMessageError = "该账号无法登录使用PC客户端";
                                break;
                            }
                            // On success the config is saved, the panels switch back to account
                            // login, and the global user is set. The account's encryption flag is
                            // then copied into EncryGlobals.
                            LoginMessageError = "";
                            SaveConfig();
                            IsQrCodeLoginVisibility = Visibility.Collapsed;
                            IsAccountLoginVisibility = Visibility.Visible;
                            Globals.LoginUserInfo = authenticate2Result;
                            EncryGlobals.GetInstance().IsEncryption = Globals.LoginUserInfo.EnterpriseIsEncryption;
                            Element.Dispatcher.Invoke(new Action(() =>
                            {
                                _qrcodeToken = null;
                                Application.Current.MainWindow.Hide();
                                Application.Current.MainWindow = new MainWindowNew();
                                Application.Current.MainWindow.Show();
                            }));
                        }
                    }
                    // One-second polling interval.
                    Thread.Sleep(1000);
                }
            });
            task.Start();
        }

        private string qrCodePath { get; set; }

        /// <summary>
        /// 构建二维码
        /// </summary>
        /// <param name="url"></param>
        private void BuildTwoCode(string url)
        {
            // Renders the given text into a bitmap; the setter raises the change notice so the
            // bound image updates.
            LoginQrCode = CommonMethod.GetQrCodeLogo(url, 0);
        }

        public ICommand LoginCommand
        {
            get
            {
                if (_loginCommand == null)
                {
                    // Created once on first read; login runs only when CheckData passes.
                    _loginCommand = new RelayCommand(param =>
                    {
                        if (CheckData())
                        {
                            Login();
                        }
                    });
                }
                return _loginCommand;
            }
        }

        public ICommand KeyBoardEnterLoginCommand
        {
            get
            {
                if (_keyBoardEnterLoginCommand == null)
                {
                    _keyBoardEnterLoginCommand = new RelayCommand(param =>
                    {
                        // Same as LoginCommand, but Enter is ignored while the QR panel is
                        // showing.
                        if (IsAccountLoginVisibility == Visibility.Visible)
                        {
                            if (CheckData())
                            {
                                Login();
                            }
                        }
                    });
                }
                return _keyBoardEnterLoginCommand;
            }
        }

        public ICommand QrCodeLoginCommand
        {
            get
            {
                if (_qrCodeLoginCommand == null)
                {
                    _qrCodeLoginCommand = new RelayCommand(param =>
                    {
                        // The order matters. The token must be fetched before polling starts, and
                        // the QR panel must be visible before QrCodeLogin, because the loop exits
                        // at once when the panel is collapsed.
                        GetQrcodeUrl();
                        IsAccountLoginVisibility = Visibility.Collapsed;
                        IsQrCodeLoginVisibility = Visibility.Visible;
                        QrCodeLogin();
                    });
                }
                return _qrCodeLoginCommand;
            }
        }

        public ICommand ReturnAccountLoginCommand
        {
            get
            {
                if (_returnAccountLoginCommand == null)
                {
                    _returnAccountLoginCommand = new RelayCommand(param =>
                    {
                        // Collapsing the QR panel is also what ends the polling loop.
                        IsAccountLoginVisibility = Visibility.Visible;
                        IsQrCodeLoginVisibility = Visibility.Collapsed;
                    });
                }
                return _returnAccountLoginCommand;
            }
        }

        /// <summary>
        /// 自动登入
        /// </summary>
        private void AutoLogin()
        {
            // Runs on the caller's thread. When validation fails it returns without logging in;
            // exceptions are only logged, and callers judge the result from Globals.LoginUserInfo.
            if (!CheckData())
            {
                return;
            }
            try
            {
                CommanddOtherFuntion.Login(UserName, PassWord);
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 检查数据
        /// </summary>
        /// <returns></returns>
        public bool CheckData()
        {
            // The user name is checked first, so when both fields are empty only the user-name
            // message is shown.
            if (string.IsNullOrEmpty(UserName))
            {
                LoginMessageError = "用户名不能为空!";
                return false;
            }
            else if (string.IsNullOrEmpty(PassWord))
            {
                LoginMessageError = "密码不能为空!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 登入命令
        /// </summary>
        private void Login()
        {
            // The busy indicator is raised on the calling thread; the login itself runs on a
            // background task.
            IsLoginVisibility = Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The global message is cleared first, so a message left by an earlier attempt
                    // is not shown for this one.
                    Globals.LoginMessageError = "";
                    CommanddOtherFuntion.Login(UserName, PassWord);
                    if (Globals.LoginUserInfo != null)
                    {
                        SaveConfig();
                        Element.Dispatcher.Invoke(new Action(() =>
                        {
                            LoginMessageError = "";
                            #region 进入主窗体
                            // Switching to explicit shutdown keeps the application alive while the
                            // login window, the current MainWindow, is closed. The mode is
                            // restored once the new main window is shown.
                            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                            Application.Current.MainWindow.Close();
                            Application.Current.MainWindow = new MainWindowNew();
                            Application.Current.MainWindow.Show();
                            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                            #endregion
                        }));
                    }
                    else
                    {
                        LoginMessageError = Globals.LoginMessageError == "" ? LoginMessageError : Globals.LoginMessageError;
                        Globals.LoginUserInfo = null;
                    }
                    IsLoginVisibility = Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    // The busy indicator is also hidden when the login call throws.
                    IsLoginVisibility = Visibility.Collapsed;
                    ILog log = log4net.LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);
                }
            });
        }

        /// <summary>
        /// 存储数据
        /// </summary>
        private void SaveConfig()
        {
            // The config file is written only when remember-password or auto-login is on; in that
            // case it holds the encrypted password either way. Otherwise any existing file is
            // deleted, so nothing is kept for the next start.
            try
            {
                LoginConfig loginConfig = new LoginConfig()
                {
                    UserName = this.UserName,
                    UserPwd = AesCommand.EncryptDES(this.PassWord, "<aes-key>"),
                    IsAutoLogin = this.IsAutoLogin,
                    IsSavePwd = this.IsRememberPwd
                };
                if (this.IsRememberPwd || this.IsAutoLogin)
                {
                    if (!Directory.Exists(Globals.appCachePath))
                    {
                        Directory.CreateDirectory(Globals.appCachePath);
                    }
                    // FileMode.Create overwrites any earlier config file.
                    Stream stream = new FileStream(Globals.LoginConfigPath, FileMode.Create, FileAccess.ReadWrite);
                    stream.BinarySerialize(loginConfig);
                }
                else
                {
                    if (File.Exists(Globals.LoginConfigPath))
                    {
                        File.Delete(Globals.LoginConfigPath);
                    }
                }
            }
            catch (Exception ex)
            {
                ILog log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 响应Socket事件通知界面
        /// </summary>
        /// <param name="list"></param>
        private void TerminalPool_ErrorChanged(System.Collections.Generic.List<Exception> list)
        {
            // Runs on the UI thread, and only the first exception in the list is inspected. A
            // timeout gives a fixed text, a WebException its own message, and any other non-null
            // exception a credentials hint. A null entry leaves the message unchanged. An empty
            // list makes list[0] throw, which is logged.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                string errorText = "";
                try
                {
                    if (list[0] is System.TimeoutException)
                    {
                        errorText = "连接服务器超时";
                    }
                    else if (list[0] is System.Net.WebException)
                    {
                        errorText = list[0].Message;
                    }
                    else if (list[0] != null)
                    {
                        errorText = "请确认您的密码和用户名是正确的";
                    }
                    // The list is cleared after reading, so the same errors are not reported
                    // again.
                    list.Clear();
                    if (!string.IsNullOrEmpty(errorText))
                    {
                        LoginMessageError = errorText;
                    }
                }
                catch (Exception ex)
                {
                    ILog log = log4net.LogManager.GetLogger("Error");
                    log.Error(ex.Message, ex);
                }

            }));
        }
    }
}
