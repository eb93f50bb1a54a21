/*
 * Drives a login window that offers password login and QR-code scan login. Both paths store the
 * signed-in user in Globals.LoginUser, record the user in the shared UserCache, and then broadcast
 * Messenger notifications through LoginChanged. Bindable properties hold the form state. Network
 * calls run on background tasks, and their UI updates are marshalled back through
 * DispatcherHelper. Choosing tab index 1 starts two tasks side by side: one fetches a QR token and
 * renders it as an image, and the other polls once a second with that token until a user comes
 * back or the tab changes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ThoughtWorks.QRCode.Codec;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Core.Helper;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// 导航标签集
        /// </summary>
        ObservableCollection<Model.CodeNamePair> navigationItems;
        /// <summary>
        /// Filled by the constructor with four fixed code/name pairs for the navigation tabs.
        /// </summary>
        public ObservableCollection<Model.CodeNamePair> NavigationItems
        {
            get
            {
                return navigationItems;
            }
            set 
            {
                navigationItems = value;
                RaisePropertyChanged(() => NavigationItems);
            }
        }

        /// <summary>
        /// 标签项目
        /// </summary>
        Model.CodeNamePair navigationItem;
        /// <summary>
        /// 标签项目
        /// </summary>
        public Model.CodeNamePair NavigationItem
        {
            get
            {
                return navigationItem;
            }
            set 
            {
                navigationItem = value;
                RaisePropertyChanged(() => NavigationItem);
            }
        }

        #region 主窗口相关属性

        /// <summary>
        /// 标签日志
        /// </summary>
        private Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 窗口是否可用。
        /// </summary>
        bool isMainEnabled = true;
        /// <summary>
        /// 窗口是否可用属性<c>IsMainEnabled</c>。
        /// </summary>
        public bool IsMainEnabled
        {
            get { return isMainEnabled; }
            set
            {
                isMainEnabled = value;
                RaisePropertyChanged("IsMainEnabled");
            }
        }

        /// <summary>
        /// 登录后的用户名
        /// </summary>
        private string mainUserName = "未登录";
        // 用户姓名绑定
        public string MainUserName
        {
            get {return mainUserName; }
            set 
            {
                mainUserName = value;
                RaisePropertyChanged("MainUserName");
            }
        }

        private bool isLoginButtonEnabled = true;
        /// <summary>
        /// Drives the logging-in indicator as well: setting false shows LoginingVisibility and
        /// setting true collapses it, so the view never needs a separate busy flag.
        /// </summary>
        public bool IsLoginButtonEnabled
        {
            get { return isLoginButtonEnabled; }
            set
            {
                isLoginButtonEnabled = value;
                RaisePropertyChanged(() => IsLoginButtonEnabled);
                if (isLoginButtonEnabled)
                    LoginingVisibility = Visibility.Collapsed;
                else
                    LoginingVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 正在登录是否显示
        /// </summary>
        private Visibility loginingVisibility = Visibility.Collapsed;
        /// <summary>
        /// 正在登录提示是否显示
        /// </summary>
        public Visibility LoginingVisibility
        {
            get { return loginingVisibility; }
            set
            {
                loginingVisibility = value;
                RaisePropertyChanged(() => LoginingVisibility);
            }
        }

        /// <summary>
        /// 二维码图片
        /// </summary>
        private BitmapImage _loginQrCode;
        /// <summary>
        /// 二维码图片绑定<c>LoginQrCode</c>。
        /// </summary>
        public BitmapImage LoginQrCode
        {
            get
            {
                // Until BuildTwoCode assigns a real image, the getter lazily falls back to a
                // placeholder image packed in the assembly. That first assignment raises no change
                // notification.
                if (_loginQrCode == null)
                {
                    _loginQrCode = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.TrainingCenter;component/Resources/Images/NullImage.jpg"));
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
        /// 等待进度条是否可视。
        /// </summary>
        private Visibility loadingVisibility;
        /// <summary>
        /// 等待进度条是否可视绑定<c>LoadingVisibility</c>。
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return loadingVisibility; }
            set
            {
                // Notifies only on a real change. The field starts at the enum default, which is
                // Visibility.Visible.
                if (loadingVisibility != value)
                {
                    loadingVisibility = value;
                    RaisePropertyChanged("LoadingVisibility");
                }
            }
        }

        /// <summary>
        /// 是否登录选项选中索引
        /// </summary>
        private int tbSelectedIndex;
        /// <summary>
        /// 是否登录选项选中索引绑定<c>TbSelectedIndex</c>。
        /// </summary>
        public int TbSelectedIndex
        {
            get { return tbSelectedIndex; }
            set
            {
                tbSelectedIndex = value;
                RaisePropertyChanged(() => TbSelectedIndex);
                // There is no equality check, so every assignment of 1 fetches a fresh token and
                // image. A second polling loop is not started while the first is still running,
                // and moving to any other index makes the running loop exit on its next pass.
                if (tbSelectedIndex == 1)
                {
                    GetQrcodeUrl();
                    QrCodeLogin();
                }
            }
        }
        /// <summary>
        /// 帐号
        /// </summary>
        private string userName;

        public string UserName
        {
            get { return userName; }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// 用户密码
        /// </summary>
        private string userPasswd;

        public string UserPasswd
        {
            get { return userPasswd; }
            set
            {
                if (userPasswd != value)
                {
                    userPasswd = value;
                    RaisePropertyChanged("UserPasswd");
                }
            }
        }

        /// <summary>
        /// 登录状态消息
        /// </summary>
        private string loginMessage;

        public string LoginMessage
        {
            get { return loginMessage; }
            set
            {
                if (loginMessage != value)
                {
                    loginMessage = value;
                    RaisePropertyChanged("LoginMessage");
                }
            }
        }

        public ObservableCollection<UserCacheModel> UcModels
        {
            // Has no field of its own and reads and writes the UserCache singleton's collection,
            // so edits here are seen by every other user of UserCache.Instance.
            get { return UserCache.Instance.Users; }
            set
            {
                if (UserCache.Instance.Users != value)
                {
                    UserCache.Instance.Users = value;
                    RaisePropertyChanged("UcModels");
                }
            }
        }

        /// <summary>
        /// 登录操作按钮Command属性
        /// </summary>
        private RelayCommand _loginButtonCommand;

        /// <summary>
        /// 登录按钮操作按钮Command属性<c>LoginButtonCommand</c>。
        /// </summary>
        public RelayCommand LoginButtonCommand
        {
            get
            {
                // The ?? result is never stored, so each read builds a new RelayCommand unless the
                // setter has assigned one. Executing it clears the message, re-enables the button
                // and sends this view model on the "LoginButton" token.
                return _loginButtonCommand
                    ?? (new RelayCommand(
                    () =>
                    {
                        LoginMessage = string.Empty; // 消息清空
                        IsLoginButtonEnabled = true;
                        Messenger.Default.Send<object>(this, "LoginButton");
                    },
                false));
            }
            set
            {
                _loginButtonCommand = value;
            }
        }



        /// <summary>
        /// 最小化窗口Command属性
        /// </summary>
        RelayCommand _minWindowCommand;

        /// <summary>
        /// 最小化窗口Command属性<c>MinWindowCommand</c>。
        /// </summary>
        public RelayCommand MinWindowCommand
        {
            get
            {
                return _minWindowCommand
                    ?? (new RelayCommand(
                    MinWindow,
                false));
            }
            set
            {
                _minWindowCommand = value;
            }
        }

        /// <summary>
        /// 关闭窗口Command属性
        /// </summary>
        RelayCommand _closeWindowCommand;

        /// <summary>
        /// 关闭窗口Command属性<c>CloseWindowCommand</c>。
        /// </summary>
        public RelayCommand CloseWindowCommand
        {
            get
            {
                return _closeWindowCommand
                    ?? (new RelayCommand(
                    CloseWindow,
                false));
            }
            set
            {
                _closeWindowCommand = value;
            }
        }

        /// <summary>
        /// 删除账户记录
        /// </summary>
        RelayCommand<UserCacheModel> _deleteItemCommand;
        /// <summary>
        /// 删除账户记录
        /// </summary>
        public RelayCommand<UserCacheModel> DeleteItemCommand
        {
            get {
                // Removes the given cache entry from the shared UserCache collection. A parameter
                // not found in the collection leaves it unchanged.
                return _deleteItemCommand ?? (new RelayCommand<UserCacheModel>((param) =>
                {
                    if(UcModels != null && UcModels.Count >= 0)
                    {
                        UcModels.Remove(param);
                    }
                }, false));
            }
            set 
            {
                _deleteItemCommand = value;
            }
        }
        #endregion

        /// <summary>
        /// 登录操作Command属性
        /// </summary>
        RelayCommand _loginCommand;

        public RelayCommand LoginCommand
        {
            get
            {
                return _loginCommand
                    ?? (new RelayCommand(
                    NormalLogin,
                false));
            }
            set
            {
                _loginCommand = value;
            }
        }

        /// <summary>
        /// Both URLs are copied from Globals when the view model is built; later changes to Globals
        /// are not picked up.
        /// </summary>
        public string ForgetPwdUrl { get; set; } = Globals.ForgetPwdUrl;

        public string RegisterUrl { get; set; } = Globals.RegisterUrl;

        public MainViewModel()
        {
            // DispatcherHelper.Initialize captures the dispatcher of the constructing thread.
            // Every CheckBeginInvokeOnUI call in the background tasks below depends on it, so the
            // view model has to be constructed on the UI thread.
            loginCore = new LoginCore();
            DispatcherHelper.Initialize();
            IsLoginButtonEnabled = true;
            // In a new instance NavigationItems is still null, so the else branch creates the
            // collection before the four tabs are added.
            if (NavigationItems != null && NavigationItems.Count > 0)
            {
                NavigationItems.Clear();
            }
            else
            {
                NavigationItems = new ObservableCollection<Model.CodeNamePair>();
            }
            NavigationItems.Add(new Model.CodeNamePair() { Code = "31", Name = "我的商城" });
            NavigationItems.Add(new Model.CodeNamePair() { Code = "32", Name = "下载管理" });
            NavigationItems.Add(new Model.CodeNamePair() { Code = "33", Name = "帮助中心" });
            NavigationItems.Add(new Model.CodeNamePair() { Code = "34", Name = "关于我们" });
        }

        /// <summary>
        /// 通知任务
        /// </summary>
        private Task task { get; set; }

        /// <summary>
        /// Shared by NormalLogin and the QR polling loop. GetQrcodeUrl builds its own LoginCore
        /// instead.
        /// </summary>
        private LoginCore loginCore;

        /// <summary>
        /// 普通登录。
        /// </summary>
        private void NormalLogin()
        {
            // Validation runs on the calling thread. For example, a filled account with an empty
            // password sets the message and starts no task.
            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(UserPasswd))
            {
                LoginMessage = "帐号和密码不可为空。";
                return;
            }
            // The UI reset is queued with BeginInvoke, so the server call below may start before
            // the button is actually disabled.
            Task.Factory.StartNew(() =>
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        LoginMessage = "";
                        IsLoginButtonEnabled = false;
                    });

                    try
                    {
                        // The result goes straight into Globals.LoginUser. If the call throws, the
                        // button is re-enabled and the exception text is shown.
                        Globals.LoginUser = loginCore.NormalLogin(UserName, UserPasswd);
                    }
                    catch(Exception ex)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            IsLoginButtonEnabled = true;
                            LoginMessage = "登录异常：" + ex.Message;
                        });
                        return;
                    }
                    // Success needs a non-null user with a non-empty Name. The role maps
                    // case-insensitively: "Teacher" becomes 1 and any other value becomes 2.
                    if (Globals.LoginUser != null && !string.IsNullOrEmpty(Globals.LoginUser.Name))
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            LoginMessage = "登录成功。";
                            Globals.RoleType = Globals.LoginUser.Roles.ToLower() == "teacher" ? 1 : 2;
                            // Caching runs before LoginChanged, so a restored unfinished course is
                            // already on Globals.LoginUser when the other view models are
                            // notified.
                            CacheLoginUser();
                            LoginChanged();
                        });
                    }
                    else
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            IsLoginButtonEnabled = true;
                            LoginMessage = "登录失败。";
                        });
                    }
                });
        }

        /// <summary>
        /// 获取登录URL
        /// </summary>
        public void GetQrcodeUrl()
        {
            try
            {
                // The token request and the image build both run on this background task, so the
                // method returns at once and the polling loop may start before _qrcodeToken is
                // set.
                Task.Factory.StartNew(() =>
                    {
                        LoginCore core = new LoginCore();
                        string currJson = core.QRCodeToken();

                        if (currJson == null)
                            return;
                        // The whole response text, including anything before the first brace, is
                        // encoded into the QR image.
                        this.BuildTwoCode(currJson);

                        // Only the text from the first '{' onward is parsed. For example,
                        // "abc{...}" is cut at index 3. Setting _qrcodeToken is what lets the
                        // polling loop start calling the server.
                        string currJson2 = currJson.Substring(currJson.IndexOf('{'));
                        _qrcodeToken = JsonConvert.DeserializeObject<QrcodeToken>(currJson2);

                    });
            }
            catch(Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex.Message);
            }
        }

        /// <summary>
        /// 构建指定url的二维码
        /// </summary>
        /// <param name="url">二维码指向的url</param>
        private void BuildTwoCode(string url)
        {
            // Byte mode with four pixels per module and error-correction level M, which in the QR
            // standard recovers about 15% of damaged codewords.
            QRCodeEncoder encoder = new QRCodeEncoder();
            encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            encoder.QRCodeScale = 4;
            encoder.QRCodeVersion = 0;
            encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            // The encoder returns a bitmap, so the image goes through a temporary PNG named by a
            // GUID hash under the user data cache folder. It is loaded through ImageHelper and
            // then deleted.
            var filePath = Globals.UserDataPath + "\\Data\\Cache\\" + Guid.NewGuid().GetHashCode() + ".png";
            var edImage = encoder.Encode(url);
            edImage.Save(filePath);
            LoginQrCode = ImageHelper.GetBitmapImage(filePath);
            if (System.IO.File.Exists(filePath))
                System.IO.File.Delete(filePath);
        }

        /// <summary>
        /// 缓存登录用户
        /// </summary>
        private void CacheLoginUser()
        {
            // Matches on UserId. A first-time user gets a new entry stamped with the current time.
            // A known user has the time refreshed, and the course stored in the cache is reloaded
            // and copied onto Globals.LoginUser only if it exists and IsEnd is 0. Any exception is
            // logged and does not stop the login.
            try
            {
                if (UcModels == null) UcModels = new ObservableCollection<UserCacheModel>();
                UserCacheModel ucm = UcModels.FirstOrDefault(x => x.Id == Globals.LoginUser.UserId);
                if(ucm == null)
                {
                    var model = new UserCacheModel
                    {
                        Id = Globals.LoginUser.UserId,
                        UserName = Globals.LoginUser.UserName,
                        Name = Globals.LoginUser.Name,
                        LoginTime = DateTime.Now,
                        UserRole = Globals.LoginUser.Roles,
                    };
                    UcModels.Add(model);
                }
                else
                {
                    ucm.LoginTime = DateTime.Now;
                    CourseCore courseCore = new CourseCore();
                    var currCourse = courseCore.GetVirCourseById(ucm.CourseId);
                    if (currCourse != null && currCourse.IsEnd == 0)
                    {
                        Globals.LoginUser.CourseId = currCourse.Id;
                        Globals.LoginUser.CourseName = currCourse.Title;
                        Globals.LoginUser.CourseEnd = currCourse.IsEnd;
                    }
                 }
  
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// 二维码扫描登录
        /// </summary>
        private void QrCodeLogin()
        {
            // Stops a second loop from starting while the previous one is still polling, for
            // example when tab 1 is selected again.
            if (task != null && !task.IsCompleted)
            {
                return;
            }
            task = new Task(() =>
            {
                // The tab index is read again on every pass, so leaving tab 1 ends the loop within
                // about a second. While the token is still null, a pass only sleeps.
                while (TbSelectedIndex == 1)
                {
                    if (_qrcodeToken != null)
                    {
                        try
                        {
                            // A null user, an empty name or an exception all count as the scan not
                            // yet being confirmed. The loop sleeps one second and tries again.
                            var qrUser = loginCore.QRCodeLogin(_qrcodeToken.connectionid);
                            if (qrUser == null || string.IsNullOrEmpty(qrUser.Name))
                            {
                                Thread.Sleep(1000);
                                continue;
                            }
                            Globals.LoginUser = qrUser;
                        }
                        catch (Exception)
                        {
                            Thread.Sleep(1000);
                            continue;
                        }
                        if (Globals.LoginUser != null && !string.IsNullOrEmpty(Globals.LoginUser.Name))
                        {
                            // Unlike the password path, the message, the role and CacheLoginUser
                            // run here on the polling thread. Only LoginChanged is dispatched to
                            // the UI.
                            LoginMessage = "登录成功。";
                            Globals.RoleType = Globals.LoginUser.Roles.ToLower() == "teacher" ? 1 : 2;
                            CacheLoginUser();
                            DispatcherHelper.CheckBeginInvokeOnUI(() => LoginChanged());
                            break;
                        }
                    }
                    Thread.Sleep(1000);
                }
            });
            task.Start();
        }

        /// <summary>
        /// 二维码Token
        /// </summary>
        QrcodeToken _qrcodeToken = null;

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {
            // Closing is signalled only through the IsMainEnabled binding. The view decides what
            // to do when it turns false.
            IsMainEnabled = false;
        }

        /// <summary>
        /// 登录成功
        /// </summary>
        private void LoginChanged()
        {
            // Sends 61 on the "MagicControl" token, then asks other view models to clear the
            // previous user's study and collection data before the new name is shown.
            Messenger.Default.Send<int>(61, "MagicControl");
            Messenger.Default.Send<object>(this, "SwitchUserClearStudy");
            Messenger.Default.Send<object>(this, "SwitchUserClearCollection");
            MainUserName = Globals.LoginUser.Name;

            // Resets the form so that returning to the login view shows empty fields and an
            // enabled button, which also hides the logging-in indicator.
            UserName = string.Empty;
            UserPasswd = string.Empty;
            LoginMessage = string.Empty;
            IsLoginButtonEnabled = true;
            LoginMessage = "";
            VirtualRealiaViewModel vm = VirtualRealiaViewModel.Instance;
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        private void MinWindow()
        {
            // Minimizing is left to whichever listener is registered on the "Min" token; the view
            // model is sent as the message content.
            Messenger.Default.Send<object>(this, "Min");
        }
    }

    /// <summary>
    /// Deserialized by Json.NET from the text after the first brace, matching the fields by JSON
    /// property name. Only connectionid is used here, by the polling loop.
    /// </summary>
    public class QrcodeToken
    {
        public string uuid;
        public int isvalid;
        public string connectionid;
    }
}
