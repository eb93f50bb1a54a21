/*
 * Code-behind for a page whose DataContext is always the shared PageTrainingViewModel.Instance, so
 * every instance of the page shows the same state. The constructors differ only in how much of
 * that state they reset or load before binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// PageTraining.xaml 的交互逻辑
    /// </summary>
    public partial class PageTraining : Page
    {
        public PageTraining()
        {
            InitializeComponent();
            DataContext = PageTrainingViewModel.Instance;
        }
        /// <summary>
        /// Starts from an empty state: title, path and training list are cleared before binding.
        /// </summary>
        public PageTraining(int type)
        {
            InitializeComponent();
            PageTrainingViewModel.Instance.Title = null;
            PageTrainingViewModel.Instance.Path = null;
            PageTrainingViewModel.Instance.TrainingList.Clear();
            DataContext = PageTrainingViewModel.Instance;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="title"></param>
        /// <param name="placeHolder"></param>
        public PageTraining(String title, String placeHolder)
        {
            InitializeComponent();
            PageTrainingViewModel.Instance.Path = null;
            PageTrainingViewModel.Instance.TrainingList.Clear();
            DataContext = PageTrainingViewModel.Instance;
            PageTrainingViewModel.Instance.Title = title;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="localPath"></param>
        public PageTraining(String localPath)
        {
            InitializeComponent();
            DataContext = PageTrainingViewModel.Instance;
            // Loads the given file into the shared view model after binding, so the bound page
            // shows that file's content.
            PageTrainingViewModel.Instance.Load(localPath);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WorkPageItem_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                scroll.UpdateLayout();
                // Scrolls by the wheel delta: one forward notch with Delta 120 lowers
                // VerticalOffset by 120, moving the view up. Any error is swallowed.
                this.scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);
            }
            catch
            {
            }
        }
    }
}
