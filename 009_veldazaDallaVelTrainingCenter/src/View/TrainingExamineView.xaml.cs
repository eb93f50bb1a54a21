/*
 * Examination-center view with its own view model. While loaded, it handles "ShowExamRecord" to
 * switch between the exam management and exam record panels (values 1 and 2), and "ExamAdd" to
 * open the add-task dialog in exam mode.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// 云上实训考核中心
    /// </summary>
    public partial class TrainingExamineView : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TrainingExamineView()
        {
            InitializeComponent();
            this.DataContext = new TrainingExamineViewModel();
            this.Loaded += (sender, e) => { Messenger.Default.Register<int>(this, "ShowExamRecord", ShowExamRecord);
                                            Messenger.Default.Register<object>(this, "ExamAdd", ExamAdd);
            };
            this.Unloaded += (sender, e) => { Messenger.Default.Unregister(this); };

        }
        /// <summary>
        /// 创建考核
        /// </summary>
        /// <param name="obj"></param>
        void ExamAdd(object obj)
        {
            // The dialog's DataContext must be a CoursesAddTaskViewModel or the cast throws.
            // TaskOrExam is set to 1 before ShowDialog so the dialog opens with that setting,
            // whereas AddTask in TrainingCoursesView opens it unchanged.
            var taskAdd = new CoursesAddTaskView();
            var taskVm =(CoursesAddTaskViewModel) taskAdd.DataContext;
            taskVm.TaskOrExam = 1;
            taskAdd.ShowDialog();
        }
        /// <summary>
        /// 展示成绩
        /// </summary>
        /// <param name="obj"></param>
        void ShowExamRecord(int obj)
        {
            // Values other than 1 and 2 leave both panels unchanged.
            if (obj == 1)
            {
                examManagement.Visibility = Visibility.Visible;
                examRecord.Visibility = Visibility.Collapsed;
            }
            if (obj == 2)
            {
                examManagement.Visibility = Visibility.Collapsed;
                examRecord.Visibility = Visibility.Visible;
            }
        }
    }
}
