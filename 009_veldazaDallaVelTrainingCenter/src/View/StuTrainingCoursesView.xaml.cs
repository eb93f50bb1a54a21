/*
 * Student course-center view that builds its own view model. While loaded, it listens on the
 * default messenger for the "ShowStuRecord" token, whose integer switches between the course grid
 * and the record grid.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    ///  学生-课程中心
    /// </summary>
    public partial class StuTrainingCoursesView : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public StuTrainingCoursesView()
        {
            InitializeComponent();
            this.DataContext = new StuTrainingCoursesViewModel();
            // Registering on Loaded and unregistering on Unloaded means the messenger only reaches
            // this view while it is shown, and a view that is loaded again registers anew.
            this.Loaded += (sender, e) => { Messenger.Default.Register<int>(this, "ShowStuRecord", ShowStuRecord);
            };
            this.Unloaded += (sender, e) => { Messenger.Default.Unregister(this); };
        }
        /// <summary>
        /// 展示成绩
        /// </summary>
        /// <param name="obj"></param>
        void ShowStuRecord(int obj)
        {
            // Only 1 and 2 change visibility; any other value leaves both grids as they are. For
            // example, 2 collapses gridCourse and shows gridRecord.
            if (obj == 1)
            {
                gridCourse.Visibility = Visibility.Visible;
                gridRecord.Visibility = Visibility.Collapsed;
            }
            if (obj == 2)
            {
                gridCourse.Visibility = Visibility.Collapsed;
                gridRecord.Visibility = Visibility.Visible;
            }
        }
    }
}
