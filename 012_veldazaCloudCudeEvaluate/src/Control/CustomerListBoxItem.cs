/*
 * A ListBoxItem that also implements INotifyPropertyChanged, raising PropertyChanged for a named
 * property.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace veldaza.CloudCude.Evaluate.Control
{
    public class CustomerListBoxItem : ListBoxItem, INotifyPropertyChanged
    {
        public CustomerListBoxItem()
            : base()
        {
 
        }

        # region INotifyPropertyChanged Impelementation
        /// <summary>
        /// The attribute applies to the event's backing field, so attached handlers are left out of
        /// serialization.
        /// </summary>
        [field:NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
