using System.Windows.Controls;
using veldaza.DallaVel.TrainingCenter.ViewModel;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 学员成绩分析: the radar of one of the student's records ("StuControlCollection").
    /// </summary>
    public partial class StuCollectionTaskView : UserControl
    {
        public StuCollectionTaskView(bool isExam)
        {
            InitializeComponent();
            DataContext = new StuCollectionTaskViewModel(isExam);
        }
    }
}
