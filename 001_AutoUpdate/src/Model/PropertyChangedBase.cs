using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace AutoUpdate.Model
{
    /// <summary>
    /// Change notices for the models of the updater, raised by a property expression.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }
}
