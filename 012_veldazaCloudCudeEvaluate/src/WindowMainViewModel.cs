/*
 * Singleton view model for the main window that exposes the save, save-as, preview and
 * temporary-file commands. Each of the save, save-as and preview commands takes the WindowMain as
 * its parameter, reads the frame's current Source URI and dispatches to
 * PageTrainingViewModel.Instance or Globals.evaluateViewModel depending on which page is shown.
 * Any other URI does nothing. Save and save-as record the resulting path in Globals.LocalFileList
 * through AddLocalFile, newest first. Globals.MainArgs switches the window between interactive
 * saving and producing a temp file that ends the process with exit code 1.
 */
using ICSharpCode.SharpZipLib.Zip;
using veldaza.CloudCude.Evaluate.Model;
using veldaza.CloudCude.Evaluate.Preview;
using log4net;
using PropertyChanged;
using ssk.Model;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace veldaza.CloudCude.Evaluate
{
    //主窗口视图模型
    [AddINotifyPropertyChangedInterface]
    public class WindowMainViewModel : abstractBaseInfo
    {
        #region Fields
        
        /// <summary>
        /// Created on the first read of Instance and then reused, so every caller shares the same
        /// command objects and flags.
        /// </summary>
        private static WindowMainViewModel _instance = null;
        private RelayCommand _CommandSave = null;
        private RelayCommand _CommandSaveAs = null;
        private RelayCommand _CommandPreview = null;
        private Visibility _savedVisibility = Visibility.Collapsed;
        /// <summary>
        /// Starts true, so the window counts as unsaved until something sets IsUnSaved to false.
        /// </summary>
        private bool _isUnSaved = true;
        private RelayCommand _CommandSaveTempFile;
        /// <summary>
        /// The "jgt" branch of CommandSaveTempFile clears this before saving and shuts down only if
        /// it is true afterwards; no code in this class sets it to true.
        /// </summary>
        public bool IsSuccess;

        #endregion

        #region Properties

        /// <summary>
        /// Pack URI of PageStart.xaml in this assembly.
        /// </summary>
        public string FirstNavigateUri { get; set; } = "pack://application:,,,/veldaza.CloudCude.Evaluate;component/PageStart.xaml";

        #endregion Properties

        public Visibility LeftCommandVisibility { get; set; }
        /// <summary>
        /// Lazily creates the single instance on first access.
        /// </summary>
        public static WindowMainViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new WindowMainViewModel();
                return _instance;
            }
        }
        #region 保存
        public ICommand CommandSave
        {
            get
            {
                if (_CommandSave == null)
                {
                    // Built once and cached in the field, so bindings that read CommandSave
                    // repeatedly get the same command.
                    _CommandSave = new RelayCommand(
                        (param) =>
                        {
                            // The parameter must be the main window, because its frame and cursor
                            // are used directly; the cursor is saved so it can be put back after
                            // the save.
                            WindowMain window = param as WindowMain;
                            Cursor cursor = window.Cursor;
                            window.Cursor = System.Windows.Input.Cursors.AppStarting;

                            try
                            {
                                // Compared as a string against relative component paths with no
                                // pack prefix, so a page matches only when Source holds exactly
                                // that form.
                                Uri uri = window.frame.Source;
                                if (uri != null)
                                {
                                    switch (uri.ToString())
                                    {
                                        case "veldaza.CloudCude.Evaluate;component/PageTraining.xaml":
                                            // An existing Path saves in place; otherwise the
                                            // parameterless Save runs. Either way AddLocalFile
                                            // reads Path afterwards, so it records whatever path
                                            // Save left behind.
                                            if (!string.IsNullOrEmpty(PageTrainingViewModel.Instance.Path))
                                            {
                                                PageTrainingViewModel.Instance.Save(PageTrainingViewModel.Instance.Path);
                                                AddLocalFile(PageTrainingViewModel.Instance.Path);
                                            }
                                            else
                                            {
                                                PageTrainingViewModel.Instance.Save();
                                                AddLocalFile(PageTrainingViewModel.Instance.Path);
                                            }
                                            break;
                                        case "veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml":
                                            if (!string.IsNullOrWhiteSpace(Globals.evaluateViewModel.Path))
                                            {
                                                Globals.evaluateViewModel.Save(Globals.evaluateViewModel.Path);
                                                AddLocalFile(Globals.evaluateViewModel.Path);
                                            }
                                            else
                                            {
                                                Globals.evaluateViewModel.Save();
                                                AddLocalFile(Globals.evaluateViewModel.Path);
                                            }
                                            break;
                                    }
                                }
                                // Reached only when nothing threw, including when the URI matched
                                // neither page; an exception skips the "saved" indicator.
                                SavedVisibility = Visibility.Visible;
                                //启动新线程1S后自动关闭“已保存”提示
                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    // Runs on a worker thread: after one second the indicator is
                                    // collapsed again through the notifying setter.
                                    System.Threading.Thread.Sleep(1000);
                                    SavedVisibility = Visibility.Collapsed;
                                });
                            }
                            catch (Exception ex)
                            {
                                LogManager.GetLogger("Error").Error(ex.Message, ex);

                            }
                            // Outside the try/catch, so the original cursor comes back after both
                            // success and a logged exception.
                            window.Cursor = cursor;
                        });
                }
                return _CommandSave;
            }
        }

        /// <summary>
        /// Hidden whenever MainArgs is non-blank. The value is computed on each read and raises no
        /// change notification.
        /// </summary>
        public Visibility ButtonSaveVisibility
        {
            get
            {
                Visibility vis = Visibility.Visible;
                if (!string.IsNullOrWhiteSpace(Globals.MainArgs) )
                {
                    vis = Visibility.Collapsed;
                }

                return vis;
            }
        }

        /// <summary>
        /// Same rule as ButtonSaveVisibility: shown only when no MainArgs were given.
        /// </summary>
        public Visibility ButtonPreviewVisibility
        {
            get
            {
                Visibility vis = Visibility.Visible;
                if (!string.IsNullOrWhiteSpace(Globals.MainArgs))
                {
                    vis = Visibility.Collapsed;
                }

                return vis;
            }
        }

        /// <summary>
        /// The inverse of the two properties above: shown only when MainArgs is non-blank.
        /// </summary>
        public Visibility ButtonSaveNetVisibility
        {
            get
            {
                Visibility vis = Visibility.Visible;
                if (string.IsNullOrWhiteSpace(Globals.MainArgs))
                {
                    vis = Visibility.Collapsed;
                }

                return vis;
            }
        }
        /// <summary>
        /// Raises the change notification explicitly so the one-second hide from the background
        /// task reaches the binding.
        /// </summary>
        public Visibility SavedVisibility
        {
            get { return _savedVisibility; }
            set
            {
                _savedVisibility = value;
                NotifyPropertyChanged("SavedVisibility");
            }
        }

        /// <summary>
        /// Derives a display name by taking the text after the last backslash and cutting at the
        /// last dot. For example, "C:\docs\lesson.a.cud" gives "lesson.a.cud" and then "lesson.a".
        /// A name with no dot makes LastIndexOf return -1 and Substring throw. Inside the commands
        /// that exception is caught and logged. Forward slashes are not treated as separators.
        /// </summary>
        public void AddLocalFile(string path)
        {
            //加入文件到最近文件 
            string name = path.Substring(path.LastIndexOf("\\") + 1);
            name = name.Substring(0, name.LastIndexOf("."));
            //去掉同名文件，更新
            for (int i = Globals.LocalFileList.Count - 1; i >= 0; i--)
            {
                // Matches on the name only, so files with the same name in different folders
                // collapse into one history entry. The loop runs backwards so RemoveAt does not
                // shift unvisited items.
                if (Globals.LocalFileList[i].FileName == name)
                {
                    Globals.LocalFileList.RemoveAt(i);
                }
            }
            //插入到最新记录
            Globals.LocalFileList.Insert(0, new LocalFileHistoryModel(name, path));
        }
        #endregion

        #region 另存为
        public ICommand CommandSaveAs
        {
            get
            {
                if (_CommandSaveAs == null)
                {
                    _CommandSaveAs = new RelayCommand(
                        (param) =>
                        {
                            WindowMain window = param as WindowMain;
                            Cursor cursor = window.Cursor;
                            window.Cursor = System.Windows.Input.Cursors.AppStarting;

                            try
                            {
                                Uri uri = window.frame.Source;
                                if (uri != null)
                                {
                                    switch (uri.ToString())
                                    {
                                        case "veldaza.CloudCude.Evaluate;component/PageTraining.xaml":
                                            // Clearing Path forces the parameterless Save to pick
                                            // a new target. The old path is not restored here, so
                                            // afterwards Path holds whatever Save set.
                                            PageTrainingViewModel.Instance.Path = "";
                                            PageTrainingViewModel.Instance.Save();                                            
                                            AddLocalFile(PageTrainingViewModel.Instance.Path);
                                            break;
                                        case "veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml":
                                            // The previous path is kept so that, if Save leaves
                                            // Path blank, it can be put back and nothing is added
                                            // to the history.
                                            string path = Globals.evaluateViewModel.Path;
                                            Globals.evaluateViewModel.Path = "";
                                            Globals.evaluateViewModel.Save();
                                            if (!string.IsNullOrWhiteSpace(Globals.evaluateViewModel.Path))
                                            {
                                                AddLocalFile(Globals.evaluateViewModel.Path);
                                            }
                                            else
                                            {
                                                Globals.evaluateViewModel.Path = path;
                                            }
                                            break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.GetLogger("Error").Error(ex.Message, ex);

                            }
                            window.Cursor = cursor;
                        });
                }
                return _CommandSaveAs;
            }
        }
        #endregion

        #region 预览
        public ICommand CommandPreview
        {
            get
            {
                if (_CommandPreview == null)
                {
                    _CommandPreview = new RelayCommand(
                        (param) =>
                        {
                            WindowMain window = param as WindowMain;
                            Cursor cursor = window.Cursor;
                            window.Cursor = System.Windows.Input.Cursors.AppStarting;

                            try
                            {
                                Uri uri = window.frame.Source;
                                if (uri != null)
                                {
                                    switch (uri.ToString())
                                    {
                                        case "veldaza.CloudCude.Evaluate;component/PageTraining.xaml":
                                            // The training page passes a fixed second argument of
                                            // 2, while the evaluate page passes the current
                                            // pageViewModel.TaskType.
                                            ExerciseEvaluationViewModel.Instance.PreViewQuestion(0, 2);
                                            break;
                                        case "veldaza.CloudCude.Evaluate;component/EvaluateMain.xaml":
                                            EvaluateViewModel viewModel = Globals.evaluateViewModel;
                                            ExerciseEvaluationViewModel.Instance.PreViewQuestion(0, viewModel.pageViewModel.TaskType);
                                            break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogManager.GetLogger("Error").Error(ex.Message, ex);

                            }
                            window.Cursor = cursor;
                        });
                }
                return _CommandPreview;
            }
        }
        #endregion

        /// <summary>
        /// 保存临时文件CommandSaveTempFile
        /// </summary>
        public ICommand CommandSaveTempFile
        {
            get
            {
                if (_CommandSaveTempFile == null)
                {
                    _CommandSaveTempFile = new RelayCommand(
                        (param) =>
                        {
                            // Only a Yes answer proceeds; No returns without touching the temp
                            // file.
                            if (MessageBox.Show("请确定是否生成测评？", "", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) ==
                                System.Windows.MessageBoxResult.Yes) {
                                // Fixed file "file.temp" in the application base directory. Any
                                // previous copy is deleted first, so a stale file cannot be left
                                // over from an earlier run.
                                string path = AppDomain.CurrentDomain.BaseDirectory + "file.temp";
                                try
                                {
                                    if (File.Exists(path))
                                    {
                                        File.Delete(path);
                                    }
                                    // Only "jgt", "jgw", "jge" and "jgs" save anything; any other
                                    // MainArgs value just deletes the old temp file.
                                    switch (Globals.MainArgs)
                                    {
                                        case "jgt":
                                            // Reset before saving so the shutdown check below
                                            // reflects only this save.
                                            IsSuccess = false;
                                            // Path is set before Save as well, so the view model
                                            // treats the temp file as its current document.
                                            PageTrainingViewModel.Instance.Path = path;
                                            PageTrainingViewModel.Instance.Save(path);
                                            if (IsSuccess) {
                                                // Exit code 1 is passed to Shutdown, so the
                                                // launching process sees 1 only when the save
                                                // reported success.
                                                WindowMain.ExitCode = 1;
                                                System.Windows.Application.Current.Shutdown(WindowMain.ExitCode);
                                            }
                                            break;
                                        case "jgw":
                                        case "jge":
                                        case "jgs":
                                            // The evaluate pages report success through the view
                                            // model's own IsSuccess, not through this class's
                                            // field.
                                            Globals.evaluateViewModel.Path = path;
                                            Globals.evaluateViewModel.Save(path);
                                            if (Globals.evaluateViewModel.IsSuccess) {
                                                WindowMain.ExitCode = 1;
                                                System.Windows.Application.Current.Shutdown(WindowMain.ExitCode);
                                            }
                                            break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogManager.GetLogger("Error").Error(ex.Message, ex);

                                }
                            }
                        });
                }
                return _CommandSaveTempFile;
            }
        }

        /// <summary>
        /// 是否尚未保存
        /// </summary>
        public bool IsUnSaved
        {
            // The setter notifies only on an actual change, so assigning the same value repeatedly
            // raises no events.
            get { return _isUnSaved; }
            set
            {
                if (_isUnSaved != value)
                {
                    _isUnSaved = value;
                    NotifyPropertyChanged("IsUnSaved");
                }
            }
        }
    }
}
