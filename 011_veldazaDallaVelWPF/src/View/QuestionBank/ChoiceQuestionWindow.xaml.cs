/*
 * A window for choosing questions from the question bank, with paging like ChoiceQuestionControl.
 * It sizes itself from the screen work area. It can hand the chosen questions to the caller
 * through an optional string callback that it passes into the view model. It has a select-all
 * checkbox whose label flips between two texts as its state changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.ViewModel.QuestionBank;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control.DataPager;

namespace veldaza.DallaVel.WPF.View.QuestionBank
{
    /// <summary>
    ///ChoiceQuestionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChoiceQuestionWindow :veldaza.UILibrary.Controls.CustomerWindow
    {
        private ChoiceQuestionViewModel choiceQuestionViewModel { get; set; }

        public ChoiceQuestionWindow(System.Action<string> choiceQuesJsonAction = null)
        {
            InitializeComponent();

            // Leaves a margin around the window: a 1920×1040 work area gives a 1420×840 window. A
            // work area narrower than 500 or shorter than 200 would give a negative size.
            double width = SystemParameters.WorkArea.Width;
            double height = SystemParameters.WorkArea.Height;
            this.Width = width - 500;
            this.Height = height - 200;

            // Resets the pager's total and scrolls back to the top whenever the view model loads a
            // page.
            Action<int> pageChangeAction = (totalCount) => {
                dataPager.TotalCount = totalCount;
                scrollQuestionBank.ScrollToVerticalOffset(0);
            };
            
            this.choiceQuestionViewModel = new ChoiceQuestionViewModel();
            this.choiceQuestionViewModel.pageChangeAction = pageChangeAction;
            // Assigned only when supplied, so without a callback the view model keeps whatever
            // choiceQuesJsonAction it already had.
            if (choiceQuesJsonAction != null)
            {
                this.choiceQuestionViewModel.choiceQuesJsonAction = choiceQuesJsonAction;
            }
            this.DataContext = this.choiceQuestionViewModel;
        }

        private void DataPager_PageChanged(object sender, PageChangedEventArgs e)
        {
            // Turns the pager's 1-based page number into the view model's 0-based index before
            // reloading.
            this.choiceQuestionViewModel.PageIndex = e.CurrentPageIndex-1;
            this.choiceQuestionViewModel.GetQuetionBank();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CustomerCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The label shows the action the next click will take: "反选" while checked and "全选"
            // while unchecked.
            this.AllCheckBox.Content = "反选";
            this.choiceQuestionViewModel.AllUnChecked(true);
        }

        private void CustomerCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.AllCheckBox.Content = "全选";
            this.choiceQuestionViewModel.AllUnChecked(false);
        }

        /// <summary>
        /// 全选复选框选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Makes the same AllUnChecked call as the Checked and Unchecked handlers, based on the
            // box's current state.
            if (this.AllCheckBox.IsChecked.Value)
            {
                this.choiceQuestionViewModel.AllUnChecked(true);
            }
            else
            {
                choiceQuestionViewModel.AllUnChecked(false);
            }
        }
    }
}
