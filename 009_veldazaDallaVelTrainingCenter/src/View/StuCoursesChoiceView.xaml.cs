/*
 * A window bound to StuCoursesChoiceViewModel that sends 91 under "MagicControl" when initialized
 * and 92 when closing. It also closes itself whenever it becomes disabled.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Interaction logic for StuCoursesChoiceView.xaml
    /// </summary>
    public partial class StuCoursesChoiceView : Window
    {
        public StuCoursesChoiceView()
        {
            InitializeComponent();
            DataContext = new StuCoursesChoiceViewModel();
            this.IsEnabledChanged += Window_IsEnabledChanged;
        }

        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as System.Windows.Controls.ListBoxItem).IsSelected = true;
            // Handled stays false so the press still reaches the item's content after the item is
            // selected.
            e.Handled = false;
        }

        private void Window_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any change of IsEnabled to false closes the window, so disabling it acts as a close
            // request. The close then sends the 92 message from OnClosing.
            if ((bool)e.NewValue == false)
            {
                this.Close();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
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
