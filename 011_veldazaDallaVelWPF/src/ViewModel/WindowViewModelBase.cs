/*
 * Base view model for the main application windows, exposing version, title, authorization and
 * login details for binding, plus close, minimize, maximize and open-website commands. Several
 * getters read straight from Globals rather than from their backing fields, so the displayed
 * values follow the global state at the moment a binding reads them. Each command is created once
 * on first access and takes the target Window as its parameter; closing with no parameter ends the
 * entire process.
 */
using veldaza.Communication.Model;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Control;
using veldaza.Communication;

namespace veldaza.DallaVel.WPF.ViewModel
{
    public class WindowViewModelBase : ViewModelBase
    {

        #region 窗体属性常量与私有成员
        private Authenticate2Result _loginUserInfo = null;

        /// <summary>
        /// 云立方软件版本
        /// </summary>
        private string _cloudVerSion;

        /// <summary>
        /// 窗体标题
        /// </summary>
        private string _title;

        /// <summary>
        /// 授权说明
        /// </summary>
        private string _authorizationMessage;

        /// <summary>
        /// 授权编号
        /// </summary>
        private string _authorizationNumber;
        #endregion

        #region 窗体属性绑定

        /// <summary>
        /// The getter always returns Globals.SoftVersion, so a set value is stored but not read
        /// back. The setter's notification only makes bindings re-read the global.
        /// </summary>
        public string CloudVerSion
        {
            get { return Globals.SoftVersion; }
            set
            {
                _cloudVerSion = value;
                RaisePropertyChanged("CloudVerSion");
            }
        }

        public string Title
        {
            get
            {
                // Rebuilt on every read from a fixed product prefix, the letter V and the version,
                // so it has no setter and changes only when Globals.SoftVersion does.
                _title = "云立方智慧教学系统 e教V" + CloudVerSion;
                return _title;
            }
        }

        /// <summary>
        /// 授权说明
        /// </summary>
        public string AuthorizationMessage
        {

            get { return _authorizationMessage; }
            set
            {
                _authorizationMessage = value;
                RaisePropertyChanged("AuthorizationMessage");
            }
        }

        /// <summary>
        /// 授权编号
        /// </summary>
        public string AuthorizationNumber
        {

            get { return _authorizationNumber; }
            set
            {
                _authorizationNumber = value;
                RaisePropertyChanged("AuthorizationNumber");
            }
        }

        public Authenticate2Result LoginUserInfo
        {
            get
            {
                // Each read overwrites the field with Globals.LoginUserInfo, so a value given to
                // the setter lasts only until the next get.
                _loginUserInfo = Globals.LoginUserInfo;

                return _loginUserInfo;
            }
            set
            {
                _loginUserInfo = value;
                RaisePropertyChanged("LoginUserInfo");
            }
        }
        #endregion

        #region 三个常用的command属性
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private RelayCommand _closeComand = null;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeComand == null)
                {
                    _closeComand = new RelayCommand(new Action<object>((param) =>
                    {
                        // A null parameter means the whole application: Shutdown is requested and
                        // the process is then killed outright, so the lines below are not reached.
                        // A non-Window parameter does nothing.
                        if (param == null)
                        {
                            Application.Current.Shutdown();
                            Process.GetCurrentProcess().Kill();
                        }
                        var win = param as Window;
                        win?.Close();
                    }));
                }
                return _closeComand;
            }
        }

        /// <summary>
        /// 最小化窗体
        /// </summary>
        private RelayCommand _minimizedCommand = null;
        public ICommand MinimizedCommand
        {
            get
            {

                if (_minimizedCommand == null)
                {
                    _minimizedCommand = new RelayCommand(new Action<object>((param) =>
                    {
                        if (param == null)
                        {
                            return;
                        }
                        var win = param as Window;
                        if (win != null)
                        {
                            win.WindowState = WindowState.Minimized;
                        }
                    }));
                }
                return _minimizedCommand;
            }
        }

        /// <summary>
        /// 最大化窗体
        /// </summary>
        private RelayCommand _maximizedCommand = null;
        public ICommand MaximizedCommand
        {
            get
            {

                if (_maximizedCommand == null)
                {
                    // Only maximizes; a window that is already maximized stays maximized, and
                    // restoring is not offered here.
                    _maximizedCommand = new RelayCommand(new Action<object>((param) =>
                    {
                        if (param == null)
                        {
                            return;
                        }
                        var win = param as Window;
                        if (win != null)
                        {
                            win.WindowState = WindowState.Maximized;
                        }
                    }));
                }
                return _maximizedCommand;
            }
        }

        /// <summary>
        /// 打开企业官方网站
        /// </summary>
        private RelayCommand _openCompanyWebUrlCommand = null;
        public ICommand OpenCompanyWebUrlCommand
        {
            get
            {
                if (_openCompanyWebUrlCommand == null)
                {
                    _openCompanyWebUrlCommand = new RelayCommand(new Action<object>((param) =>
                    {
                        // Runs only when the login info has a non-empty EnterpriseUrl. The address
                        // actually opened is TerminalPool.WebApiAddress2 plus the client-login
                        // path and the current token, handed to the system by Process.Start.
                        if (!string.IsNullOrEmpty(LoginUserInfo?.EnterpriseUrl))
                        {
                            try
                            {
                                Process.Start(TerminalPool.WebApiAddress2 + "account/ClientLogin?token=" + Globals.LoginUserInfo.Token);
                            }
                            catch (Exception ex)
                            {
                                // A failure to start the process is logged to the Error logger and
                                // swallowed, so the command does not propagate it.
                                log4net.ILog log = log4net.LogManager.GetLogger("Error");
                                log.Error(ex.Message, ex);
                            }
                        }
                    }));
                }
                return _openCompanyWebUrlCommand;
            }
        }
        #endregion
    }
}
