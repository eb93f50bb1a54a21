/*
 * Hosts the automatic test dialog and binds it to an AotoTestViewModel built from the
 * SubmitAutoQuestionBankInput passed in. The code-behind only filters input. A window-wide handler
 * cancels every paste command. Each keystroke in the question count and score boxes is checked by
 * a regex against the text it would produce. Spaces are swallowed, and an emptied count box is
 * reset to 0 before the view model recomputes its choice-question text. Closed combo boxes ignore
 * the mouse wheel.
 */
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity.AutoTest;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// AotoTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AotoTestWindow : CustomerWindow
    {
        /// <summary>
        /// 自动测试viewmodel
        /// </summary>
        private AotoTestViewModel autoTestViewModel { get; set; }

        public AotoTestWindow(SubmitAutoQuestionBankInput autoQuetionModel)
        {
            InitializeComponent();
            //禁止粘贴
            this.AddHandler(CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(PreviewExecuted));

            // The view model is also kept in a field so that LostFocus can call back into it.
            this.DataContext = autoTestViewModel = new AotoTestViewModel(autoQuetionModel);
        }

        /// <summary>
        /// 添加禁止粘贴的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        #region 正则验证

        /// <summary>
        /// 选择题——题量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtQuestionNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                string regexstr = @"^[\d]+$"; //只允许为数字
                TextBox textBox = sender as TextBox;
                // Builds the text the box would hold after this input. The selected span is
                // removed, or nothing if caret plus selection runs past the end, and then the
                // typed text is inserted at the caret. For example, "12" with the caret at 1 and
                // "a" typed gives "1a2", which fails and is cancelled.
                if (!Regex.IsMatch(textBox.Text.Remove(textBox.CaretIndex, textBox.Text.Length >= (textBox.CaretIndex + textBox.SelectionLength) ? textBox.SelectionLength : 0).Insert(textBox.CaretIndex, e.Text), regexstr))
                {
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 限制分数整数位 仅限为数字 或者为 xx.x
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtScore_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Accepts digits, an optional point and at most one decimal digit: "12", "12." and
                // "12.5" pass, while "12.53" and ".5" fail.
                string regexstr = @"^[0-9]+[.]?([0-9])?$";
                TextBox textBox = sender as TextBox;
                if (!Regex.IsMatch(textBox.Text.Remove(textBox.CaretIndex, textBox.Text.Length >= (textBox.CaretIndex + textBox.SelectionLength) ? textBox.SelectionLength : 0).Insert(textBox.CaretIndex, e.Text), regexstr))
                {
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 过滤掉空格输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtQuestionNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 如果当前文本框为空  则填充为零
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtQuestionNumber_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Deleting does not raise PreviewTextInput, so the box can be left empty; it is set to
            // "0" before the view model recomputes.
            if (textBox.Text.Trim() == "")
            {
                textBox.Text = "0";
            }
            autoTestViewModel.ComputeChoiceQuetionStr();
        }
        #endregion

        /// <summary>
        /// 下拉框未展开时禁止滚轮切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomerComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            CustomerComboBox customerComboBox = sender as CustomerComboBox;
            // While the list is closed, the wheel event is marked handled so scrolling over the
            // box does not change the selection; an open list still scrolls.
            if (!customerComboBox.IsDropDownOpen)
            {
                e.Handled = true;
            }

        }
    }
}
