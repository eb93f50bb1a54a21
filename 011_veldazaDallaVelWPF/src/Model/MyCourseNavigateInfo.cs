/*
 * Represents one navigation entry with a title, an optional content control and resource and task
 * ids. Its lazily created NavigateCommand raises EventNavigateCommand with the entry as sender, so
 * the listener decides where to navigate.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model
{
    public class MyCourseNavigateInfo : ViewModelBase
    {
        public string Title { get; set; } = "";
        public ContentControl Content { get; set; } = null;
        public ICommand NavigateCommand
        {
            get
            {
                // Created on first read and reused afterwards; the command parameter is ignored.
                return _navigateCommand ?? (_navigateCommand = new RelayCommand((param) => this.OnNavigateCommand()));
            }
        }
        public int ResID { get; set; }
        public int TaskID { get; set; }
        private RelayCommand _navigateCommand = null;
        public event EventHandler EventNavigateCommand = null;
        private void OnNavigateCommand()
        {
            EventNavigateCommand?.Invoke(this, new EventArgs());
        }
    }
}
