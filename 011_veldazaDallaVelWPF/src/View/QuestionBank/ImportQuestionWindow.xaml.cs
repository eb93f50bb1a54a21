/*
 * Collects import settings from ImportQuestionViewModel and builds an import URL from them. It
 * opens that URL in a web dialog and closes itself once the dialog reports that the web page was
 * closed.
 */
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.ViewModel.QuestionBank;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.QuestionBank
{
	/// <summary>
	/// ImportQuestionWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ImportQuestionWindow : CustomerWindow
	{


        public ImportQuestionWindow()
        {
            this.InitializeComponent();
            this.DataContext = new ImportQuestionViewModel();
        }


        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            var  importModel = this.DataContext as ImportQuestionViewModel;
            // A null knowledge text is sent as an empty value.
            string knowledge = importModel.ContentKnowledge == null ? "" : importModel.ContentKnowledge;
             var  difficulty = importModel.QuestionDifficultys.FirstOrDefault(x => x.IsChecked == true);
             // Uses the first checked difficulty; if none is checked, it sends -1.
             int code = difficulty == null?-1:difficulty.Code;
  
            string url = string.Format("{0}/openexercise/import?title=题库导入&quesbank=1&userid={1}", TerminalPool.WebApiAddress2, Globals.LoginUserInfo.UserId);
            // Reads SelectedQuesBankStuct.Id, so a bank structure must be selected before this
            // runs.
            url += string.Format("&structId={0}&knowledge={1}&difficulty={2}", importModel.SelectedQuesBankStuct.Id, knowledge, code);
            TestAndExerciseWebBrower.ShowWebBrowerDialog(url, "导入题目");
            // Checked after ShowWebBrowerDialog returns; if IsWebClosed is false, this window
            // stays open.
            if(TestAndExerciseWebBrower.IsWebClosed)
            {

                this.Close();
            }

        }

        private void btnCance_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
