/*
 * A user control that lists choice questions page by page, each instance with its own
 * ChoiceQuestionViewModel. The view model reports a new total count through pageChangeAction,
 * which updates the pager and scrolls back to the top. Pager clicks set the zero-based PageIndex
 * and reload the questions. A "select all" checkbox forwards its state to the view model.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control.DataPager;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.ViewModel.QuestionBank;
using veldaza.UILibrary.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.QuestionBank
{
    /// <summary>
    ///ChoiceQuestionControl.xaml 的交互逻辑
    /// </summary>
    public partial class ChoiceQuestionControl : UserControl
    {


        /// <summary>
        /// The host must set this for Cancel to close anything; while it is null, Cancel does
        /// nothing.
        /// </summary>
        public System.Windows.Window munualWindow { get; set; }

        public ChoiceQuestionControl()
        {
            InitializeComponent();
            // Called by the view model with the total question count, so the pager can recompute
            // its page count and the list starts again at its first item.
            Action<int> pageChangeAction = (totalCount) => {
                dataPager.TotalCount = totalCount;
                scrollQuestionBank.ScrollToVerticalOffset(0);
            };

            this.choiceQuestionViewModel = new ChoiceQuestionViewModel();
            this.choiceQuestionViewModel.pageChangeAction = pageChangeAction;
            this.DataContext = this.choiceQuestionViewModel;
        }

        private ChoiceQuestionViewModel choiceQuestionViewModel { get; set; }

        private void DataPager_PageChanged(object sender, PageChangedEventArgs e)
        {
            // The pager counts pages from 1 and the view model from 0, so pager page 3 becomes
            // PageIndex 2.
            this.choiceQuestionViewModel.PageIndex = e.CurrentPageIndex - 1;
            this.choiceQuestionViewModel.GetQuetionBank();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.munualWindow != null)
            {
                this.munualWindow.Close();
            }
        }

        /// <summary>
        /// 全选复选框选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Passes the checkbox state on: checked selects every question, unchecked clears them.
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
