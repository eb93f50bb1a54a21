using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using log4net;
using Microsoft.Win32;
using ssk.Model;
using ssk.Serializer;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// The exercise (.jgw), classroom-interaction (.jge) or test (.jgs) file being edited: its
    /// page and the file's load and save. The file is a zip holding Data.dat (the page,
    /// binary-serialized), the items' images under their ImageFileName and the options' images
    /// under myBagItems\; 011's CreateTask reads it back the same way.
    /// </summary>
    public class EvaluateViewModel : abstractBaseInfo
    {
        private readonly string _extension;
        private PageViewModel _pageViewModel = new PageViewModel();
        private string _path;
        private Visibility _timeSettingVisibility = Visibility.Collapsed;
        private RelayCommand _addItemCommand;

        /// <param name="extension">jgw, jge or jgs: the kind of file, used by the save dialog</param>
        public EvaluateViewModel(string extension)
        {
            _extension = extension;
        }

        /// <summary>
        /// Raised after an item was added to the page.
        /// </summary>
        public event ViewModelAddItemEventHandler OnItemAdd;

        /// <summary>
        /// Whether the last Save wrote the file.
        /// </summary>
        public bool IsSuccess { get; set; }

        public PageViewModel pageViewModel
        {
            get { return _pageViewModel; }
            set
            {
                _pageViewModel = value;
                NotifyPropertyChanged("pageViewModel");
            }
        }

        /// <summary>
        /// The file the page was loaded from or last saved to; empty for a new page.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                NotifyPropertyChanged("Path");
            }
        }

        /// <summary>
        /// The time limit setting, shown for tests only.
        /// </summary>
        public Visibility TimeSettingVisibility
        {
            get { return _timeSettingVisibility; }
            set
            {
                _timeSettingVisibility = value;
                NotifyPropertyChanged("TimeSettingVisibility");
            }
        }

        /// <summary>
        /// Adds an item of the kind named by the parameter: 0 single choice, 1 multiple choice,
        /// 2 true/false, 3 completion, 4 text, 5 image.
        /// </summary>
        public ICommand AddItemCommand
        {
            get { return _addItemCommand ?? (_addItemCommand = new RelayCommand(param => AddItem(Convert.ToInt32(param)))); }
        }

        public void AddItem(int itemType)
        {
            IItem prototype;
            switch (itemType)
            {
                case 0: prototype = new IExclusiveChoiceViewModel(); break;
                case 1: prototype = new IMultipleChoiceViewModel(); break;
                case 2: prototype = new ITorFViewModel(); break;
                case 3: prototype = new ICompletionViewModel(); break;
                case 4: prototype = new ITextViewModel(); break;
                case 5: prototype = new IImageViewModel(); break;
                default: return;
            }
            // Sort runs one ahead of the list index, as IItem.Del expects.
            int count = pageViewModel.Items.Count + 1;
            IItem item = prototype.GetMyItem(count, count.ToString(), pageViewModel.TaskType);
            pageViewModel.Items.Add(item);
            JoinItems();
            Globals.IsChange = true;
            OnItemAdd?.Invoke(item);
        }

        /// <summary>
        /// Gives each item its list index, enables its Up/Down buttons but at the ends, and keeps
        /// the page's total in step with the items' scores.
        /// </summary>
        private void JoinItems()
        {
            var items = pageViewModel.Items;
            for (int i = 0; i < items.Count; i++)
            {
                items[i].SortInfo.Order = i;
                items[i].UpIsEnabled = i > 0;
                items[i].DownIsEnabled = i < items.Count - 1;
                items[i].OnScoreChange -= SumScore;
                items[i].OnScoreChange += SumScore;
            }
        }

        private void SumScore()
        {
            pageViewModel.Score = pageViewModel.Items.Where(m => m.ItemType == 0 || m.ItemType == 1 || m.ItemType == 2).Sum(x => x.Score);
        }

        /// <summary>
        /// Asks for a file name, then saves there.
        /// </summary>
        public void Save()
        {
            var fileDlg = new SaveFileDialog { Filter = Filter() };
            if (fileDlg.ShowDialog() == true)
            {
                Save(Path = fileDlg.FileName);
            }
        }

        /// <summary>
        /// Asks for a file name, then saves there; false when cancelled or failed.
        /// </summary>
        public bool Saved()
        {
            var fileDlg = new SaveFileDialog { Filter = Filter() };
            if (fileDlg.ShowDialog() == true)
            {
                return Saved(Path = fileDlg.FileName);
            }
            return false;
        }

        public bool Saved(string path)
        {
            try
            {
                Save(path);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Error").Error(ex.Message, ex);
            }
            return IsSuccess;
        }

        /// <summary>
        /// The teacher client's save of a task file to the path it chose.
        /// </summary>
        public bool TaskSave(string path)
        {
            Path = path;
            return Saved(path);
        }

        /// <summary>
        /// Writes the page and its images to path, then keeps the file locked as the open file.
        /// </summary>
        public void Save(string path)
        {
            IsSuccess = false;
            string folder = Globals.appDataPathTemp + Guid.NewGuid().ToString() + "\\";
            Directory.CreateDirectory(folder + "myBagItems");
            foreach (IItem item in pageViewModel.Items)
            {
                item.ImageFileName = CopyImage(item.URLImage, item.ImageFileName, folder);
                foreach (IAnswer answer in item.MyAnswer)
                {
                    answer.ImageFileName = CopyImage(answer.URLImage, answer.ImageFileName, folder + "myBagItems\\");
                }
            }
            File.WriteAllBytes(folder + "Data.dat", Binary.BinarySerialize(pageViewModel));

            ReleaseLock();
            ZipHelper.ZipFileDirectory(folder, path);
            Directory.Delete(folder, true);

            Globals.lockLocalFileStream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            Globals.IsChange = false;
            Globals.LocalPath = path;
            IsSuccess = true;
        }

        /// <summary>
        /// Copies an image into the file's folder under its stored name, naming it on its first
        /// save; returns the name, or the old one when there is no image file to copy.
        /// </summary>
        private static string CopyImage(string source, string fileName, string folder)
        {
            if (string.IsNullOrWhiteSpace(source) || !File.Exists(source))
            {
                return fileName;
            }
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(source);
            }
            File.Copy(source, folder + fileName, true);
            return fileName;
        }

        /// <summary>
        /// Loads the page of the file at path, its images unpacked to a temporary folder, and keeps
        /// the file locked as the open file.
        /// </summary>
        public void FillPageViewModel(string path)
        {
            try
            {
                string folder = Globals.appDataPathTemp + Guid.NewGuid().ToString() + "\\";
                ReleaseLock();
                new ZipHelper().UnZip(path, folder, "", true);
                PageViewModel model = OwnTypesBinder.Deserialize<PageViewModel>(File.ReadAllBytes(folder + "Data.dat"));
                foreach (IItem item in model.Items)
                {
                    if (!string.IsNullOrEmpty(item.ImageFileName))
                    {
                        item.URLImage = folder + item.ImageFileName;
                    }
                    foreach (IAnswer answer in item.MyAnswer)
                    {
                        if (!string.IsNullOrEmpty(answer.ImageFileName))
                        {
                            answer.URLImage = folder + "myBagItems\\" + answer.ImageFileName;
                        }
                    }
                }
                pageViewModel = model;
                JoinItems();
                Globals.lockLocalFileStream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                Globals.IsChange = false;
                Globals.LocalPath = path;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Error").Error(ex.Message, ex);
                MessageBox.Show("文件损坏，无法加载");
            }
        }

        private static void ReleaseLock()
        {
            if (Globals.lockLocalFileStream != null)
            {
                Globals.lockLocalFileStream.Dispose();
                Globals.lockLocalFileStream = null;
            }
        }

        private string Filter()
        {
            switch (_extension)
            {
                case "jgs": return "测试(*.jgs)|*.jgs";
                case "jge": return "课堂互动(*.jge)|*.jge";
                default: return "练习(*.jgw)|*.jgw";
            }
        }
    }
}
