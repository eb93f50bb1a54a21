using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.ViewModel;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 任务成绩分析: the records of one exercise or exam ("ControlCollection") as a radar of the
    /// five skills and, for the skill chosen under it ("ArgumentControl"), that skill's chart.
    /// </summary>
    public partial class CollectionTaskView : UserControl
    {
        public CollectionTaskView(bool isExam)
        {
            InitializeComponent();
            DataContext = new CollectionTaskViewModel(isExam);
        }

        /// <summary>Shows the chart tagged with the skill's name.</summary>
        private void Skill_Click(object sender, RoutedEventArgs e)
        {
            string skill = (string)((Button)sender).Content;
            foreach (FrameworkElement chart in skillView.Children)
                chart.Visibility = (string)chart.Tag == skill ? Visibility.Visible : Visibility.Collapsed;
            Messenger.Default.Send(skill, "ArgumentControl");
        }
    }
}
