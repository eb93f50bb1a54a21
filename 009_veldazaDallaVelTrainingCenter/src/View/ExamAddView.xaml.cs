/*
 * Binds the window to an ExamAddViewModel and announces its lifetime over the MvvmLight messenger,
 * sending 91 under the "MagicControl" token when initialized and 92 when closing.
 */
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// ExamAddView.xaml 的交互逻辑
    /// </summary>
    public partial class ExamAddView : Window
    {
        public ExamAddView()
        {
            InitializeComponent();
            // Passing Close lets the view model shut this window without holding a reference to
            // it.
            DataContext = new ExamAddViewModel(Close);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(92, "MagicControl");
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(91, "MagicControl");
        }

        private void Leave_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
