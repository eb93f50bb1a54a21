/*
 * Backs the home window: it shows the authorization status from Globals and turns a module
 * button's parameter into a navigation target. The main window is then replaced with a
 * MainWindowNew opened on that module.
 */
using veldaza.DallaVel.WPF.Control;
using System;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel
{
    public class HomeWindowViewModel : WindowViewModelBase
    {
        private static HomeWindowViewModel _instance = null;
        private RelayCommand _moduleCommand = null;

        #region 单件
        /// <summary>
        /// Created lazily on first read and replaceable through the setter; the public constructor
        /// still allows separate instances.
        /// </summary>
        public static HomeWindowViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HomeWindowViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public HomeWindowViewModel()
        {
            // Authorization text and number are read from Globals once, at construction, and are
            // not refreshed afterward.
            this.AuthorizationMessage = Globals.AuthValid ? "已授权" : "未授权";
            this.AuthorizationNumber = Globals.AuthNumber;
        }

        #endregion

        public ICommand ModuleCommand
        {
            get
            {
                if (_moduleCommand == null)
                {
                    _moduleCommand = new RelayCommand(new Action<object>((param) =>
                    {
                        try
                        {
                            SelectNavigationButtonEnum result;
                            // The parameter's text must match a SelectNavigationButtonEnum name,
                            // otherwise nothing happens. A null parameter throws on ToString and
                            // is only logged.
                            if (!Enum.TryParse(param.ToString(), out result))
                            {
                                return;
                            }
                            // The old main window is hidden, not closed, before the new one takes
                            // its place as Application.Current.MainWindow.
                            Application.Current.MainWindow.Hide();
                            Application.Current.MainWindow = new MainWindowNew(result);
                            Application.Current.MainWindow.Show();
                        }
                        catch (Exception ex)
                        {
                            var log = log4net.LogManager.GetLogger("Error");
                            log.Error(ex.Message, ex);
                        }
                    }));
                }
                return _moduleCommand;
            }
        }
    }
}
