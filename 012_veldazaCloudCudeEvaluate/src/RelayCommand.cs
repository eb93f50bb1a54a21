using System;
using System.Windows.Input;

namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class RelayCommand : ICommand
    {
        #region Members

        /// <summary>
        /// Readonly members to be assigned via constructor.
        /// </summary>
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        #endregion Members

        #region Delegate Execute and CanExecute

        /// <summary>
        /// Delegate depend on constructor calls.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // Without a predicate the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Event to subscribe event handlers.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested lets WPF re-query CanExecute by
            // itself, for example after input or focus changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Set action to be performed from the constructor.
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            // The action runs even if CanExecute would return false; that check is left to the
            // caller.
            _execute(parameter);
        }

        #endregion Delegate Execute and CanExecute

        #region Constructors

        /// <summary>
        /// This constructor takes only one param which is the action to be performed.
        /// </summary>
        /// <param name="execute"></param>
        public RelayCommand(Action<object> execute) : this(execute, null) { }

        /// <summary>
        /// The second constructor takes two params both action and bool.this means action will performed when bool is true.
        /// </summary>
        /// <param name="execute">to perform the given action when param is true or false.</param>
        /// <param name="canExecute">determine when action will be performed.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is rejected here, so Execute never meets a null delegate.
            if (execute == null)
                throw new ArgumentNullException("RelayCommand argument can not be null!");

            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion Constructors
    }
}
