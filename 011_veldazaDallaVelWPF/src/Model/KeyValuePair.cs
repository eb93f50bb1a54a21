/*
 * Pairs a string key and value with a count; only Count raises a change notification, so only it
 * refreshes bindings.
 */
using veldaza.DallaVel.WPF.ViewModel;

namespace veldaza.DallaVel.WPF.Model
{
    public class KeyValuePair : ViewModelBase
    {
        public string Key { get; set; }
        public string Value { get; set; }
        private int _count;

        public int Count
        {
            get { return _count; }
            set { _count = value; RaisePropertyChanged("Count"); }
        }
    }
}
