/*
 * Gives page view models a shared loading-state scheme: four Visibility flags that a view binds to
 * for a spinner, the content form, an empty-data panel and an error panel with a refresh button.
 * GetDataList wraps one synchronous TerminalPool.Read call. It shows the spinner first, then
 * either the content or the error panel, depending on whether a result came back or an exception
 * was thrown. RefreshCommand routes to the virtual Refresh, so a subclass override that reloads
 * data is what the refresh button runs.
 */
using veldaza.DallaVel.Model.WebModel2;
using veldaza.DallaVel.WPF.Control;
using veldaza.Communication;
using veldaza.Transmission;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel
{
    /// <summary>
    /// The loading flags start idle: spinner, no-data and error panels are Collapsed and content is
    /// Hidden. The content therefore keeps its layout space but stays invisible until GetDataList
    /// succeeds.
    /// </summary>
    public class BaseViewModel : ViewModelBase
    {
        /// <summary>
        /// 菜单小图标（当前应用程序的LOGog）
        /// </summary>
        private Uri _icon = new Uri("pack://application:,,,/veldaza.DallaVel.Use.Course;component/Resources/login_logo.png");

        /// <summary>
        /// 当前页面小图标
        /// </summary>
        public Uri Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                RaisePropertyChanged("Icon");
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
                RaisePropertyChanged("IsWaitVisibility");
            }
        }

        /// <summary>
        ///  表单
        /// </summary>
        private Visibility _isContentVisibility = Visibility.Hidden;
        public Visibility IsContentVisibility
        {
            get { return _isContentVisibility; }
            set
            {
                _isContentVisibility = value;
                RaisePropertyChanged("IsContentVisibility");
            }
        }

        /// <summary>
        /// 未查询到数据时的界面
        /// </summary>
        private Visibility _isNoDataVisibility = Visibility.Collapsed;
        /// <summary>
        /// GetDataList never changes this flag, so deciding when the empty-data panel appears is
        /// left to callers or subclasses.
        /// </summary>
        public Visibility IsNoDataVisibility
        {
            get { return _isNoDataVisibility; }
            set
            {
                _isNoDataVisibility = value;
                RaisePropertyChanged("IsNoDataVisibility");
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
        /// 刷新
        /// </summary>
        private ICommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                // The RelayCommand is built on first read and cached, so every binding gets the
                // same instance, and it always dispatches to the virtual Refresh.
                if (_refreshCommand == null)
                    _refreshCommand = new RelayCommand(new Action<object>(param => { this.Refresh(); }));
                return _refreshCommand;
            }
        }

        public BaseViewModel()
        {
        }

        /// <summary>
        /// 获取指令数据集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="apiName">指令名称</param>
        /// <param name="strLen">变量值</param>
        /// <param name="model">使用指令时的默认html内容model</param>
        /// <returns></returns>
        public T GetDataList<T>(string apiName, string[] strLen = null, object model = null) 
        {
            var t = default(T);
            try
            {
                IsWaitVisibility = Visibility.Visible;
                IsErrorRefreshVisibility = Visibility.Collapsed;
                // The command entry named apiName is filled with the argument values and the model
                // through SetValue, and the result is read synchronously as T. Any exception,
                // including one from the lookup, lands in the catch below.
                t = TerminalPool.Read<T>(TerminalPool.CommandList[apiName].SetValue(strLen, model)); 

                IsWaitVisibility = Visibility.Collapsed;
                // For a reference type, a null result means nothing came back and the error panel
                // replaces the content. For a value type T the result is never null, so only an
                // exception reaches the error state.
                if (t == null)
                {
                    IsContentVisibility = Visibility.Collapsed;
                    IsErrorRefreshVisibility = Visibility.Visible;
                }
                else
                {
                    IsContentVisibility = Visibility.Visible;
                }
            }
            catch (Exception ex) {
                // The spinner is reset and the error panel is shown in place of the content.
                var log = log4net.LogManager.GetLogger("Error");
                log.Error(ex.Message,ex);
                IsWaitVisibility = Visibility.Collapsed;
                IsContentVisibility = Visibility.Collapsed;
                IsErrorRefreshVisibility = Visibility.Visible;
            }
            // On failure the caller gets default(T), for example null for a list type, so callers
            // check the result themselves.
            return t;
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        protected virtual void Refresh() {
            // The base version only hides the error panel; a subclass that overrides it to reload
            // data should keep that step or call the base.
            IsErrorRefreshVisibility = Visibility.Collapsed;
        }
    }
}
