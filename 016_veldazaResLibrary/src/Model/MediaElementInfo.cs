#pragma warning disable 1591
namespace veldaza.ResLibrary.Model
{
    public class MediaElementInfo : BaseInfo
    {
        private string _Key;

        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        private string _Value;

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        private bool _IsChecked;

        public bool IsChecked
        {
            get { return _IsChecked; }
            set {
                _IsChecked = value;
                // Only IsChecked calls the inherited NotifyPropertyChanged; setting Key or Value
                // notifies nothing.
                NotifyPropertyChanged("IsChecked");
            }
        }

    }
}
#pragma warning restore 1591
