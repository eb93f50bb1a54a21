/*
 * Start page that routes the user to the evaluation or training pages. Buttons start a new
 * document, while file opens pick the target page from the file extension. EvaluateMain.xaml is
 * configured through the static fields EvaluateMain.type and EvaluateMain.Path, set just before
 * navigating. PageTraining.xaml is configured through the shared PageTrainingViewModel.Instance.
 * The recent-file list is Globals.LocalFileList.
 */
using veldaza.CloudCude.Evaluate.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using ssk;
using System.IO;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// Page_Start.xaml 的交互逻辑
    /// </summary>
    public partial class PageStart : Page
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public PageStart()
        {
            InitializeComponent();
        }
        #region 导航按钮单击
        /// <summary>
        /// 导航按钮单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ButtonNavigate_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag selects the target; a Tag not listed below matches no case and
            // nothing happens.
            string str = (sender as Button).Tag.ToString();
            switch (str)
            {
                // The three EvaluateMain cases differ only in the type value: Testing 4, WorkPage
                // 1 and Interact 3, the same values OpenFile uses for .jgs, .jgw and .jge. Path
                // null and a cleared Globals.evaluateViewModel mean the target page receives no
                // file and no earlier view model.
                case "Testing":
                    EvaluateMain.type = 4;
                    Globals.evaluateViewModel = null;
                    EvaluateMain.Path = null;
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                    NavigationService.RemoveBackEntry();
                    break;
                case "WorkPage":
                    EvaluateMain.type = 1;
                    Globals.evaluateViewModel = null;
                    EvaluateMain.Path = null;
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                    NavigationService.RemoveBackEntry();
                    break;
                case "Interact":
                    EvaluateMain.type = 3;
                    Globals.evaluateViewModel = null;
                    EvaluateMain.Path = null;
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                    NavigationService.RemoveBackEntry();
                    break;
                case "Training":
                    // Navigating by URI creates PageTraining with its parameterless constructor,
                    // which keeps the shared view model's state, so title, path and list are
                    // cleared here first.
                    PageTrainingViewModel.Instance.Title = null;
                    PageTrainingViewModel.Instance.Path = null;
                    PageTrainingViewModel.Instance.TrainingList.Clear();
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/PageTraining.xaml"));
                    NavigationService.RemoveBackEntry();
                    break;
            }
        }
        #endregion
        #region 最近打开文件列表双击打开文件
        void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //双击打开列表中选中的文件
            ListBox listBox = sender as ListBox;
            if (listBox == null)
            {
                return;
            }
            if (listBox.SelectedItem == null)
            {
                return;
            }
            LocalFileHistoryModel local = (LocalFileHistoryModel)listBox.SelectedItem;
            // An entry whose file no longer exists is dropped from the history list instead of
            // being opened.
            if (File.Exists(local.FilePath))
            {
                OpenFile(local.FilePath);
            }
            else
            {
                Globals.LocalFileList.Remove(local);
            }
        }
        #endregion

        #region 打开
        void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // Single-file dialog offering all four extensions together or one at a time;
            // cancelling does nothing.
            System.Windows.Forms.OpenFileDialog op = new System.Windows.Forms.OpenFileDialog();
            op.Multiselect = false;
            op.Filter = "所有文件(*.jgs;*.jgw;*.jgt;*.jge)|*.jgs;*.jgw;*.jge;*.jgt;\r\n" +
                            "                            |测试(*.jgs)|*.jgs\r\n" +
                            "                            |练习(*.jgw)|*.jgw\r\n" +
                            "                            |课堂互动(*.jge)|*.jge\r\n" +
                            "                            |小组测评(*.jgt)|*.jgt";
            if (op.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                OpenFile(op.FileName);
            }
        }


        void OpenFile(string filePath)
        {
            try
            {
                // Opens and immediately closes the file as an access probe. FileMode.Open without
                // an access argument requests read and write access, so a missing, locked or
                // read-only file raises an exception whose message is shown, and nothing is
                // opened.
                using (var filestream = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                { }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return;
            }
            string extension = System.IO.Path.GetExtension(filePath);
            // The extension is matched exactly, so an upper-case or unknown extension passes the
            // probe and then does nothing. Unlike the button path, Globals.evaluateViewModel is
            // not cleared here and no back entry is removed.
            switch (extension)
            {
                case ".jgs":
                    EvaluateMain.type = 4;
                    EvaluateMain.Path = filePath;
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                    break;
                case ".jgw":
                    EvaluateMain.type = 1;
                    EvaluateMain.Path = filePath;
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                    break;
                case ".jge":
                    EvaluateMain.type = 3;
                    EvaluateMain.Path = filePath;
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml"));
                    break;
                case ".jgt":
                    this.NavigationService.Navigate(new Uri("pack://application:,,,/veldaza.CloudCude.Evaluate;component/PageTraining.xaml"));
                    // The page built from the URI uses the parameterless constructor, which keeps
                    // the shared view model's state, so the data loaded here is what the page
                    // shows.
                    PageTrainingViewModel.Instance.Load(filePath);
                    break;
            }
        }
        #endregion
    }
}
