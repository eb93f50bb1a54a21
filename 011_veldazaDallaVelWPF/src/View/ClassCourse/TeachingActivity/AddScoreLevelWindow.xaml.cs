/*
 * Dialog for adding or editing one scoring item of a course, made of a name and a nonzero point
 * value. The sign of the constructor's score picks bonus or penalty mode, which sets the title and
 * limits the number control to 1..9 or -9..-1. The editing constructor then fills in the existing
 * name and value. Save rejects duplicate, blank and zero entries; on success it copies the name
 * and value into the public Name and Score properties for the caller and sets DialogResult to
 * true.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage.TeachingActivity;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity
{
    /// <summary>
    /// AddScoreLevelWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddScoreLevelWindow : CustomerWindow
    {
        /// <summary>
        /// Name and Score are filled only by a successful save, so read them only when ShowDialog
        /// returned true.
        /// </summary>
        public string Name { get; set; }
        public int Score { get; set; }
        /// <summary>
        /// Existing items used only for the duplicate-name check; nothing here changes the list.
        /// </summary>
        private List<CourseScoreLevelsModel> LevelsList { get; set; }

        public AddScoreLevelWindow(int score,List<CourseScoreLevelsModel> _levelsList)
        {
            LevelsList = _levelsList;
            InitializeComponent();

            // Zero counts as a penalty, so a score of 0 gets the -9..-1 range and a penalty title.
            if (score > 0)
            {
                this.Title = "添加加分项";
                controlNum.MaxNum = 9;
                controlNum.MinNum = 1;
            }
            else
            {
                this.Title = "添加减分项";
                controlNum.MaxNum = -1;
                controlNum.MinNum = -9;
            }
        }

        /// <summary>
        /// Runs the add constructor first, so the range is set before Num is assigned below, and
        /// the title set there is then overwritten.
        /// </summary>
        public AddScoreLevelWindow(string name, int score, List<CourseScoreLevelsModel> _levelsList)
            :this(score,_levelsList)
        {
            if (score > 0)
                this.Title = "编辑加分项";
            else
                this.Title = "编辑减分项";

            this.txtScoreName.Text = name;
            controlNum.Num = score;
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CustomerTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows the current length against 8, e.g. typing "abc" shows 3/8.
            txtBlock.Text = this.txtScoreName.Text.Length + "/8";
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
           

            // Trimmed input is compared exactly with stored names, so " Late " matches "Late". In
            // edit mode, an unchanged name also counts as existing if the list still holds that
            // item.
            if (LevelsList.Any(l => l.Name == txtScoreName.Text.Trim()))
            {
                CustomerMssageBox.Info("该评分标准已存在");
                return;
            }

            // Catches whitespace-only names; the duplicate check above runs first.
            if (string.IsNullOrWhiteSpace(txtScoreName.Text))
            {
                CustomerMssageBox.Info("评分标准不能为空");
                return;
            }

            // Rejects a zero value in either mode.
            if (controlNum.Num == 0)
            {
                CustomerMssageBox.Info("分数不能为0");
                return;
            }

          

            // Stores the untrimmed text, even though the duplicate check used the trimmed text.
            this.Name = txtScoreName.Text;
            this.Score = controlNum.Num;

            // Setting DialogResult ends the ShowDialog call with true and closes the window; the
            // early returns above keep it open for correction.
            DialogResult = true;
        }

      
    }
}
