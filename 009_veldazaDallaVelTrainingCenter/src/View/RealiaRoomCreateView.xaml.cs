/*
 * Window for creating a room, backed by its own view model. Turning IsEnabled to false closes it,
 * so whatever disables it also ends it. Opening and closing send the show and hide shadow messages
 * under MessengerMsg.MagicControl.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// RealiaRoomCreateView.xaml 的交互逻辑
    /// </summary>
    public partial class RealiaRoomCreateView : Window
    {
        public RealiaRoomCreateView()
        {
            InitializeComponent();
            this.DataContext = new RealiaRoomCreateViewModel();
            this.IsEnabledChanged += RealiaRoomCreateView_IsEnabledChanged;
        }

        /// <summary>
        /// Selects the item as soon as the mouse goes down, even when a child control would
        /// otherwise take the click. Leaving Handled false lets normal click handling continue.
        /// </summary>
        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as ListBoxItem).IsSelected = true;
            e.Handled = false;
        }

        private void RealiaRoomCreateView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to false closes the window; re-enabling has no effect.
            if ((bool)e.NewValue == false)
            {
                this.Close();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // OnClosing runs for every close, including the one started by disabling, so the
            // shadow is always removed.
            Messenger.Default.Send(MessengerMsg.HideShadowMessage, MessengerMsg.MagicControl);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Messenger.Default.Send(MessengerMsg.ShowShadowMessage, MessengerMsg.MagicControl);
        }
    }
}
