/*
 * Common base for view models: it implements INotifyPropertyChanged for bindings and holds an
 * IsSelected flag. Initialize and UnInitialize are fixed entry points that forward to virtual
 * hooks subclasses override.
 */
using System;
using System.ComponentModel;

namespace veldaza.DallaVel.WPF.ViewModel
{

    /// <summary>
    /// Description of ViewModelBase.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {

        bool _isSelected = false;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Public entry point; UnInitialize is internal, so only this assembly can trigger the
        /// teardown hook.
        /// </summary>
        public void Initialize()
        {
            OnInitialize();
        }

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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知UI控件属性值发生改变
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Without subscribers the event is null, so the check avoids a NullReferenceException
            // when no binding is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 通知UI控件属性值发生改变
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void NotifyPropertyChanged(String propertyName)
        {
            // Same check and event as RaisePropertyChanged; subclasses use both names
            // interchangeably.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }

}
