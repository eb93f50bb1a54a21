/*
 * Opens an editor for one question bank item. It shows the answer panel that matches the question
 * type and binds the window to an EditorQuestionViewModel built from the same model. For 判断题 the
 * fixed answer panel is shown and the add-option button is hidden. Types without a case keep the
 * visibility set in the XAML.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.ViewModel.QuestionBank;
using System.Windows;
using System.Windows.Controls;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.QuestionBank
{
    /// <summary>
    ///EditorQuestionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditorQuestionWindow : CustomerWindow
    {
        public EditorQuestionWindow(QuestionBankModel questionModle)
        {
            InitializeComponent();
            // Reads QuestionType first, so a null model throws here before the view model is
            // created.
            switch (questionModle.QuestionType)
            {
                //单选题
                case CubeQuestionPatternEnum.单选题:
                    this.singleItems.Visibility = Visibility.Visible;
                    break;
                //多选题
                case CubeQuestionPatternEnum.多选题:
                    this.multiItems.Visibility = Visibility.Visible;
                    break;
                //判断题
                case CubeQuestionPatternEnum.判断题:
                    this.judgeStackPanel.Visibility = Visibility.Visible;
                    // This type has fixed answers, so adding options is hidden.
                    this.btnAddOption.Visibility = Visibility.Collapsed;
                    break;
                //填空题
                case CubeQuestionPatternEnum.填空题:
                    break;
                //文本
                case CubeQuestionPatternEnum.文本:
                    break;
                //图片
                case CubeQuestionPatternEnum.图片:
                    break;
            }
            // The view model is created after the panels are chosen, and it receives the same
            // model instance.
            this.DataContext = new EditorQuestionViewModel(questionModle);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
