/*
 * Base view model for pop-up windows, supplying a bindable title with a default, a title-bar
 * brush, spinner and error flags, and three lazily created window commands. Each command takes the
 * Window as its command parameter and acts on it: minimize, toggle between maximized and normal,
 * or close. Closing always first calls TestAndExerciseWebBrower.CloseWindows. It then either
 * closes the given window or shuts the application down through the virtual OnClose and ShutDown
 * hooks, which subclasses can override and which log failures rather than rethrow them.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.Communication;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;

namespace veldaza.DallaVel.WPF.ViewModel
{
    /// <summary>
    /// 弹出窗体统一基类
    /// </summary>
    public class BaseWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// 标题
        /// </summary>
        private string _windowTitle = "答题详情";
        /// <summary>
        /// Starts with a fixed default caption, so a subclass or caller sets it to relabel the
        /// window; each set raises the change notification.
        /// </summary>
        public string WindowTitle
        {
            get { return _windowTitle; }
            set
            {
                _windowTitle = value;
                this.RaisePropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// 顶部标题栏颜色
        /// </summary>
        private SolidColorBrush _typeHighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4882DA"));
        /// <summary>
        /// The brush is parsed once from a hex color string when the instance is constructed and is
        /// kept until replaced.
        /// </summary>
        public SolidColorBrush TypeHighLightColor
        {
            get
            {
                return _typeHighLightColor;
            }
            set
            {
                _typeHighLightColor = value;
                this.RaisePropertyChanged("TypeHighLightColor");
            }
        }

        /// <summary>
        /// 等待转动
        /// </summary>
        private Visibility _isWaitVisibility = Visibility.Collapsed;
        public Visibility IsWaitVisibility
        {
            get { return _isWaitVisibility; }
            set
            {
                _isWaitVisibility = value;
                this.RaisePropertyChanged("IsWaitVisibility");
            }
        }

        /// <summary>
        /// 加载出错
        /// </summary>
        private Visibility _isErrorRefreshVisibility = Visibility.Collapsed;
        public Visibility IsErrorRefreshVisibility
        {
            get { return _isErrorRefreshVisibility; }
            set
            {
                _isErrorRefreshVisibility = value;
                RaisePropertyChanged("IsErrorRefreshVisibility");
            }
        }


        /// <summary>
        /// 最小化窗体
        /// </summary>
        private ICommand _miniMizedCommand;
        /// <summary>
        /// Built once on first read; the parameter must be the Window itself, and a null or
        /// non-Window parameter does nothing.
        /// </summary>
        public ICommand MiniMizedCommand
        {
            get
            {
                if (_miniMizedCommand == null)
                {
                    _miniMizedCommand = new RelayCommand(new Action<object>(param =>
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
                return _miniMizedCommand;
            }
        }

        /// <summary>
        /// 最大化或还原窗体
        /// </summary>
        private ICommand _maxOrRestoreMizedCommand;
        public ICommand MaxOrRestoreMizedCommand
        {
            get
            {
                if (_maxOrRestoreMizedCommand == null)
                {
                    _maxOrRestoreMizedCommand = new RelayCommand(new Action<object>(param =>
                    {
                        if (param == null)
                        {
                            return;
                        }
                        var win = param as Window;
                        if (win != null)
                        {
                            // Toggles the state: Maximized becomes Normal, and any other state,
                            // including Minimized, becomes Maximized.
                            if (win.WindowState == WindowState.Maximized)
                            {
                                win.WindowState = WindowState.Normal;
                            }
                            else
                            {
                                win.WindowState = WindowState.Maximized;
                            }
                        }
                    }));
                }

                return _maxOrRestoreMizedCommand;
            }
        }

        #region 当前窗体关闭按钮
        /// <summary>
        /// 当前窗体关闭按钮
        /// </summary>
        private ICommand _closeWindowCommand;
        public ICommand CloseWindowCommand
        {
            get
            {

                // Routing depends on the parameter. Null returns early without closing anything,
                // and a Window is closed through OnClose. Any other non-null object, such as a
                // string, shuts the whole application down.
                if (_closeWindowCommand == null)
                    _closeWindowCommand = new RelayCommand(new Action<object>(param =>
                     {
                         if (param == null)
                         {
                             return;
                         }
                         var win = param as Window;
                         if (win != null)
                         {
                             // The browser windows are closed before the target window in both
                             // branches, so they are closed first whichever path follows.
                             TestAndExerciseWebBrower.CloseWindows();
                             this.OnClose(win);
                         }
                         else
                         {
                             TestAndExerciseWebBrower.CloseWindows();
                             this.ShutDown();
                         }
                     }));

                return _closeWindowCommand;
            }
        }

        /// <summary>
        /// Virtual so a subclass can change what closing without a window means; Shutdown failures
        /// are logged to the Error logger and swallowed.
        /// </summary>
        protected virtual void ShutDown()
        {
            try
            {
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                var log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Any exception from Close is logged to the Error logger and not rethrown, so the close
        /// command returns normally.
        /// </summary>
        protected virtual void OnClose(Window window)
        {
            try
            {
                window.Close();
            }
            catch (Exception ex)
            {
                var log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        #endregion
    }
}
