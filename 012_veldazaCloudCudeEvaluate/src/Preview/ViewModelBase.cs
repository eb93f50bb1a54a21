/*
 * Abstract base giving view models an IsSelected flag, Initialize and UnInitialize hooks that call
 * the overridable OnInitialize and OnUnInitialize, and INotifyPropertyChanged.
 * RaisePropertyChanged and NotifyPropertyChanged do the same thing: raise PropertyChanged with the
 * given name when there is a subscriber, and nothing otherwise.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace veldaza.CloudCude.Evaluate.Preview
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        private bool _isSelected = false;

        public void Initialize()
        {
            OnInitialize();
        }

        /// <summary>
        /// Internal, so only code in this assembly can call it.
        /// </summary>
        internal void UnInitialize()
        {
            OnUnInitialize();
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnUnInitialize()
        {
        }


        /// <summary>
        /// Implement【INotifyPropertyChanged】.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
