/*
 * Shows an edit window for one RealiaItemModel, with a RealiaRoomUpdateViewModel built from it as
 * the data context. Any change of IsEnabled to false closes the window. Opening sends 91 and
 * closing sends 92 on the "MagicControl" token.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.ComponentModel;
using System.Windows;
namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Interaction logic for RealiaRoomUpdateView.xaml
    /// </summary>
    public partial class RealiaRoomUpdateView : Window
    {
        public RealiaRoomUpdateView(RealiaItemModel item)
        {
            InitializeComponent();
            DataContext = new RealiaRoomUpdateViewModel(item);
            IsEnabledChanged += Window_IsEnabledChanged;
        }

        private void Window_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                this.Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // base.OnClosing raises Closing first and e.Cancel is not checked, so the 92 message
            // is sent even if a handler cancels the close.
            base.OnClosing(e);
            Messenger.Default.Send<int>(92, "MagicControl");
        }
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            Messenger.Default.Send<int>(91, "MagicControl");
        }
    }
}
