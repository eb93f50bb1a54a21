// Stands in for the outside `ssk` library (not in this tree, not on NuGet): only what the parts call.
using System;
using System.ComponentModel;

namespace ssk.Model
{
    /// <summary>
    /// Base of the models and view models: raises PropertyChanged by name and carries a Key that
    /// subclasses override. Serializable, since the programs store these objects with
    /// ssk.Serializer.Binary; the handlers of PropertyChanged are not stored with them.
    /// </summary>
    [Serializable]
    public abstract class abstractBaseInfo : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string Key { get; set; }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
