/*
 * Drives the page for building a set of exercise items around one shared view model held in
 * Globals.evaluateViewModel. Task type 4 maps to "jgs" and shows the time setting, 1 maps to "jgw"
 * and 3 to "jge". Each constructor or accepted drop builds the view model, subscribes
 * EvaluateViewModel_OnItemAdd, loads a file path if one is given and binds the model as
 * DataContext. The parameterless constructor reads the static type and Path, so they must be set
 * before the page is created. Dropping a file with the current type's extension replaces the
 * shared view model and moves that file to the front of Globals.LocalFileList.
 */
using veldaza.CloudCude.Evaluate.Model;
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using veldaza.CloudCude.Evaluate.Control;
using System.Windows.Media.Effects;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// EvaluateMain.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluateMain : Page
    {

        /// <summary>
        /// 习题类型
        /// </summary>
        public static int type = 1;

        /// <summary>
        /// Holds the last file loaded; the parameterless constructor reads it and each accepted
        /// drop sets it again, so a page created later reloads the same file.
        /// </summary>
        public static string Path = string.Empty;
        /// <summary>
        /// Keeps an existing shared view model and only builds one, from the static type, when none
        /// exists; the item-add handler is subscribed only in that case, so a reused model keeps
        /// its earlier subscribers.
        /// </summary>
        public  EvaluateMain()
        {
            if (Globals.evaluateViewModel == null)
            {
                switch (type)
                {
                    case 4:
                        Globals.evaluateViewModel = new EvaluateViewModel("jgs");
                        Globals.evaluateViewModel.TimeSettingVisibility = Visibility.Visible;
                        break;
                    case 1:
                        Globals.evaluateViewModel = new EvaluateViewModel("jgw");
                        break;
                    case 3:
                        Globals.evaluateViewModel = new EvaluateViewModel("jge");
                        break;
                    default:
                        break;
                }

                Globals.evaluateViewModel.pageViewModel.TaskType = type;
                Globals.evaluateViewModel.OnItemAdd += EvaluateViewModel_OnItemAdd;
            }
            // This runs even when the view model was reused, refilling it from Path before the
            // controls are created.
            if (!string.IsNullOrWhiteSpace(Path))
            {
                Globals.evaluateViewModel.FillPageViewModel(Path);
                Globals.evaluateViewModel.Path = Path;
            }
            InitializeComponent();
            this.DataContext = Globals.evaluateViewModel;
        }

        private string _testTItle;

        /// <summary>
        /// Always drops the previous shared view model and builds a new one from taskType, whatever
        /// the static fields hold; the settings go onto a fresh PageViewModel.
        /// </summary>
        public EvaluateMain(int taskType,string localPath=null,string testTitle=null,int timelimit=0,bool IsRedoAllowed=false,int TimttoViewAnswer=0)
        {
            _testTItle = testTitle;
            Globals.evaluateViewModel = null;
            switch (taskType)
            {
                case 4:
                    Globals.evaluateViewModel = new EvaluateViewModel("jgs");
                    Globals.evaluateViewModel.TimeSettingVisibility = Visibility.Visible;
                    break;
                case 1:
                    Globals.evaluateViewModel = new EvaluateViewModel("jgw");
                    break;
                case 3:
                    Globals.evaluateViewModel = new EvaluateViewModel("jge");
                    break;
                default:
                    break;
            }


            // Replaces any PageViewModel set up when the EvaluateViewModel was built, so only the
            // values below and the later file load apply.
            Globals.evaluateViewModel.pageViewModel = new PageViewModel();
            Globals.evaluateViewModel.pageViewModel.EName = _testTItle;
            Globals.evaluateViewModel.pageViewModel.TimeLimit = timelimit;
            Globals.evaluateViewModel.pageViewModel.IsRedoAllowed = IsRedoAllowed;
            Globals.evaluateViewModel.pageViewModel.TimetoViewAnswer = TimttoViewAnswer;
            Globals.evaluateViewModel.pageViewModel.TaskType = taskType;
            Globals.evaluateViewModel.OnItemAdd += EvaluateViewModel_OnItemAdd;
            

            InitializeComponent();
            this.DataContext = Globals.evaluateViewModel;
            // Loading comes after InitializeComponent here; if filling raises OnItemAdd, the
            // handler needs scroll, which exists only once the controls are created.
            if (!string.IsNullOrEmpty(localPath)){
                Globals.evaluateViewModel.FillPageViewModel(localPath);
                Globals.evaluateViewModel.Path = localPath;
            }
        }

        /// <summary>
        /// Called for each added item: it scrolls to the bottom, then recomputes the total as the
        /// sum of Score over items with ItemType 0, 1 or 2. For example, items of type 0 worth 5,
        /// type 2 worth 10 and type 3 worth 8 give a total of 15.
        /// </summary>
        void EvaluateViewModel_OnItemAdd(IItem item)
        {
            scroll.ScrollToEnd();
            #region 计算分值并填入
            var score = Globals.evaluateViewModel.pageViewModel.Items.Where(m => m.ItemType == 0 || m.ItemType == 1 || m.ItemType == 2).Sum(x => x.Score);
            Globals.evaluateViewModel.pageViewModel.Score = score;
            #endregion
        }

        /// <summary>
        /// 关闭窗口，退出程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MetroWindow_Closed(object sender, EventArgs e)
        {
            // Marks the exit in Globals, then shuts down the whole application rather than just
            // this page.
            Globals.IsExit = true;
            Application.Current.Shutdown();
        }
        /// <summary>
        /// 选择框焦点设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Moves keyboard focus to tb1 when the button is clicked.
            this.tb1.Focus();
        }

        void WorkPageItem_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Layout is updated first so VerticalOffset is current; a wheel-up Delta of 120 at
                // offset 300 gives 180, moving toward the top, and any failure is ignored.
                scroll.UpdateLayout();
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - e.Delta);

            }
            catch { }

        }
        /// <summary>
        /// 添加文件到列表内
        /// </summary>
        /// <param name="path"></param>
        private void AddLocalFile(string path)
        {
            // The name is the part after the last backslash with the last extension removed, so
            // C:\a\b.test.jgw gives b.test.
            string FileName = path.Substring(path.LastIndexOf("\\") + 1);
            FileName = FileName.Substring(0, FileName.LastIndexOf("."));
            // Walks backwards so RemoveAt does not skip entries, dropping every entry with the
            // same name even from another folder, then puts this file first so the list runs
            // newest first.
            for (int i = Globals.LocalFileList.Count - 1; i >= 0; i--)
            {
                if (Globals.LocalFileList[i].FileName == FileName)
                {
                    Globals.LocalFileList.RemoveAt(i);
                }
            }
            Globals.LocalFileList.Insert(0, new Model.LocalFileHistoryModel(FileName, path));
        }
        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var data = e.Data.GetData(DataFormats.FileDrop);
                // Only the first dropped file is used.
                string FileName = ((Array)data).GetValue(0).ToString();
                // The static type picks the one extension accepted; the comparison is
                // case-sensitive, so other files, including .JGW, are ignored.
                if (type == 1)
                {
                    if (System.IO.Path.GetExtension(FileName) == ".jgw")
                    {
                        // Asks for confirmation only when the current model has items; answering
                        // No leaves the current data untouched.
                        if (Globals.evaluateViewModel != null && Globals.evaluateViewModel.pageViewModel.Items.Count > 0)
                        {
                            if (MessageBox.Show("是否打开'" + FileName + "'文件？当前编辑数据将被清空", "", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                            {
                                return;
                            }
                        }
                        // Builds a fresh model and re-subscribes the handler before loading, then
                        // updates the static Path, rebinds DataContext and records the file in the
                        // recent list.
                        Globals.evaluateViewModel = new EvaluateViewModel("jgw");
                        Globals.evaluateViewModel.pageViewModel = new PageViewModel();
                        Globals.evaluateViewModel.OnItemAdd += EvaluateViewModel_OnItemAdd;
                        Globals.evaluateViewModel.FillPageViewModel(FileName);
                        Globals.evaluateViewModel.Path = FileName;
                        Path = FileName;
                        this.DataContext = Globals.evaluateViewModel;
                        AddLocalFile(Globals.evaluateViewModel.Path);
                    }
                }
                else if (type == 3)
                {
                    // Same flow as the jgw branch, for .jge files.
                    if (System.IO.Path.GetExtension(FileName) == ".jge")
                    {
                        if (Globals.evaluateViewModel != null && Globals.evaluateViewModel.pageViewModel.Items.Count > 0)
                        {
                            if (MessageBox.Show("是否打开'" + FileName + "'文件？当前编辑数据将被清空", "", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                            {
                                return;
                            }
                        }
                        Globals.evaluateViewModel = new EvaluateViewModel("jge");
                        Globals.evaluateViewModel.pageViewModel = new PageViewModel();
                        Globals.evaluateViewModel.OnItemAdd += EvaluateViewModel_OnItemAdd;
                        Globals.evaluateViewModel.FillPageViewModel(FileName);
                        Globals.evaluateViewModel.Path = FileName;
                        Path = FileName;
                        this.DataContext = Globals.evaluateViewModel;
                        AddLocalFile(Globals.evaluateViewModel.Path);
                    }
                }else if (type == 4)
                {
                    // Same flow as the jgw branch, for .jgs files.
                    if (System.IO.Path.GetExtension(FileName) == ".jgs")
                    {
                        if (Globals.evaluateViewModel != null && Globals.evaluateViewModel.pageViewModel.Items.Count > 0)
                        {
                            if (MessageBox.Show("是否打开'" + FileName + "'文件？当前编辑数据将被清空", "", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                            {
                                return;
                            }
                        }
                        Globals.evaluateViewModel = new EvaluateViewModel("jgs");
                        Globals.evaluateViewModel.pageViewModel = new PageViewModel();
                        Globals.evaluateViewModel.OnItemAdd += EvaluateViewModel_OnItemAdd;
                        Globals.evaluateViewModel.FillPageViewModel(FileName);
                        Globals.evaluateViewModel.Path = FileName;
                        Path = FileName;
                        this.DataContext = Globals.evaluateViewModel;
                        AddLocalFile(Globals.evaluateViewModel.Path);
                    }
                }
            }

        }
    }
}
