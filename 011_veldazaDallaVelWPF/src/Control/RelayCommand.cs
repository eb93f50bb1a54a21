using System;

namespace veldaza.DallaVel.WPF.Control
{
    /// <summary>
    /// The exercise editor's (012) command under this part's name: the same constructors, the same
    /// Execute and CanExecute.
    /// </summary>
    [Serializable]
    public class RelayCommand : veldaza.CloudCude.Evaluate.RelayCommand
    {
        public RelayCommand(Action<object> execute) : base(execute) { }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute) { }
    }
}
