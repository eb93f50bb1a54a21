/*
 * Shows a publishing window for one task item, using a CoursesPublishViewModel built from the
 * given TaskItemModel as its data context. The window closes itself when it becomes disabled. It
 * sends 91 on the "MagicControl" token once initialized and 92 when closing.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Effects;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Interaction logic for CoursesPublishView.xaml
    /// </summary>
    public partial class CoursesPublishView : Window
    {
        public CoursesPublishView(TaskItemModel taskItem)
        {
            InitializeComponent();
            DataContext = new CoursesPublishViewModel(taskItem);
            IsEnabledChanged += Window_IsEnabledChanged;
        }

        private void Window_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to disabled closes the window; being enabled again does nothing.
            if (!(bool)e.NewValue)
            {
                this.Close();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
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
