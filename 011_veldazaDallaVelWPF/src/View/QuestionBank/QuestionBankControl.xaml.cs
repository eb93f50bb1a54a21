/*
 * A page that shows the question bank through the shared PageQuestionBankViewModel.Instance.
 * Because the view model is shared, each new page replaces its pageChangeAction, so only the
 * latest page's pager and scroll view get updates.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control.DataPager;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.View.ClassCourse;
using veldaza.DallaVel.WPF.View.Dialogs;
using veldaza.DallaVel.WPF.ViewModel.QuestionBank;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.QuestionBank
{
    /// <summary>
    ///QuestionBankControl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionBankControl : Page
    {
        public QuestionBankControl()
        {
            InitializeComponent();
            Action<int> pageChangeAction = (totalCount) => {
                dataPager.TotalCount = totalCount;
                scrollQuestionBank.ScrollToVerticalOffset(0);
            };
            // Replaces any callback set by an earlier page instance.
            PageQuestionBankViewModel.Instance.pageChangeAction = pageChangeAction;
            this.DataContext = PageQuestionBankViewModel.Instance;
        }

        private void DataPager_PageChanged(object sender, PageChangedEventArgs e)
        {
            // Turns the pager's 1-based page number into the view model's 0-based index, then
            // reloads that page.
            PageQuestionBankViewModel.Instance.PageIndex = e.CurrentPageIndex - 1;
            PageQuestionBankViewModel.Instance.GetQuetionBank();
        }
    }
}
