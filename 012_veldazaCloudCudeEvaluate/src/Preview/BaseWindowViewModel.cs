using System.Windows;
using System.Windows.Media;

namespace veldaza.CloudCude.Evaluate.Preview
{
    /// <summary>
    /// Base of the preview windows' view model: the title, the colour of the title bar and the
    /// wait indicator that the windows bind to.
    /// </summary>
    public class BaseWindowViewModel : ViewModelBase
    {
        private string _windowTitle = "答题详情";
        public string WindowTitle
        {
            get { return _windowTitle; }
            set { _windowTitle = value; RaisePropertyChanged("WindowTitle"); }
        }

        private SolidColorBrush _typeHighLightColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4882DA"));
        public SolidColorBrush TypeHighLightColor
        {
            get { return _typeHighLightColor; }
            set { _typeHighLightColor = value; RaisePropertyChanged("TypeHighLightColor"); }
        }

        private Visibility _isWaitVisibility = Visibility.Collapsed;
        public Visibility IsWaitVisibility
        {
            get { return _isWaitVisibility; }
            set { _isWaitVisibility = value; RaisePropertyChanged("IsWaitVisibility"); }
        }
    }
}
