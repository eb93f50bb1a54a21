/*
 * A single shared WPF view model edits an evaluation sheet: a title plus an ordered list of
 * TrainingInfo rows of three kinds (Item, Text, Image). UI-bound commands add, remove and reorder
 * rows and attach images, and the editing ones set Globals.IsChange. Saving checks row titles,
 * binary-serializes the model to an "index" file in a temp folder named by Key, copies the
 * referenced images beside it, zips the folder to the target path, and then holds the archive open
 * exclusively through Globals.lockLocalFileStream. Loading unzips into a temp folder, deserializes
 * a second instance, copies its rows into the singleton with LoadModel, and repoints image paths
 * into the extracted folder. Any list or row change renumbers the Item rows and raises TotalScore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using veldaza.CloudCude.Evaluate.Model;
using log4net;
using Microsoft.Win32;
using ssk.Model;
using ssk.Serializer;

namespace veldaza.CloudCude.Evaluate
{
    //class有Serializable特性，说明可以序列化
    [Serializable]
    public class PageTrainingViewModel : abstractBaseInfo, IFile<PageTrainingViewModel>
    {
        //key值：保证唯一的值，集合中的主键
        private string _key;

        //	用于序列化反序列化的文件结尾符
        private const string filter = @"小组测评(*.jgt)|*.jgt";

        // 将文件存储在本地（源文件）
        private string _path = "";

        // 单例，只有一个对象
        private static PageTrainingViewModel _pageTrainingViewModel;

        // 小组测评名称
        private string _title;



        /// <summary>
        /// 小组测评名称
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                // Any assignment flags the document as modified, even one with the same value;
                // LoadModel assigns Title through this setter, which is why Load clears IsChange
                // again afterwards.
                Globals.IsChange = true;
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        ///     删除图片命令
        /// </summary>
        public ICommand CommandDelItemImage
        {
            get
            {
                // Each command is built on first access and cached in its field, so every binding
                // that reads the property shares one RelayCommand.
                if (_commandDelItemImage == null)
                    _commandDelItemImage = new RelayCommand(param =>
                    {
                    });
                return _commandDelItemImage;
            }
        }

        /// <summary>
        ///     添加图片命令
        /// </summary>
        public ICommand CommandAddItemImage
        {
            get
            {
                if (_commandAddItemImage == null)
                    _commandAddItemImage = new RelayCommand(param =>
                    {
                        try
                        {
                            // The parameter must be the row itself; anything else makes the
                            // command a no-op.
                            TrainingInfo pagemodel = param as TrainingInfo;
                            if (pagemodel == null) return;
                            var fileDlg = new OpenFileDialog {Filter = "图片(*.jpg;*.png)|*.jpg;*.png"};
                            if (fileDlg.ShowDialog() == true)
                            {
                                // Each picked image gets a fresh Guid key; SaveData names the
                                // archived copy by this key plus extension and Load rebuilds the
                                // path from it, so the key must stay paired with its entry.
                                pagemodel.ImageKeyList.Add(new KeyValuePair<Guid, string>(Guid.NewGuid(),fileDlg.FileName));
                                Globals.IsChange = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged to the "Error" logger and not rethrown.
                            LogManager.GetLogger("Error").Error(ex.Message, ex);
                        }
                    });
                return _commandAddItemImage;
            }
        }

        /// <summary>
        ///     删除某个图片命令
        /// </summary>
        public ICommand CommandRemoveItemImage
        {
            get
            {
                if (_commandRemoveItemImage == null)
                    _commandRemoveItemImage = new RelayCommand(param =>
                    {
                        try
                        {
                            // The parameter is the Image control: its DataContext must be the
                            // KeyValuePair entry and its Tag the owning TrainingInfo row. Any
                            // other DataContext makes the unboxing cast throw, and that exception
                            // is caught and logged below.
                            var item = param as Image;
                            if (item == null) return;
                            var item1 = (KeyValuePair<Guid, string>) item.DataContext;
                            (item.Tag as TrainingInfo).ImageKeyList.Remove(item1);
                            Globals.IsChange = true;
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetLogger("Error").Error(ex.Message, ex);
                        }
                    });
                return _commandRemoveItemImage;
            }
        }

        /// <summary>
        ///     上移命令
        /// </summary>
        public ICommand CommandUp
        {
            get
            {
                if (_commandUp == null)
                    _commandUp = new RelayCommand(param =>
                    {
                        try
                        {
                            var item = param as TrainingInfo;
                            if (item == null) return;
                            // Rows are found by Equals. Removing the row and reinserting it at i-1
                            // swaps it with its predecessor, e.g. [A,B,C] with C at i=2 becomes
                            // [A,B], then [A,C,B]. The first row stays put.
                            for (int i = 0; i < TrainingList.Count; i++)
                            {
                                if (TrainingList[i].Equals(item))
                                {
                                    if (i == 0)
                                        return;
                                    // Each RemoveAt and Insert raises CollectionChanged, so Item
                                    // numbering and TotalScore refresh twice per move.
                                    TrainingList.RemoveAt(i);
                                    TrainingList.Insert(i - 1, item);
                                    Globals.IsChange = true;
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetLogger("Error").Error(ex.Message, ex);
                        }
                    });
                return _commandUp;
            }
        }

        /// <summary>
        ///     下移命令
        /// </summary>
        public ICommand CommandDown
        {
            get
            {
                if (_commandDown == null)
                    _commandDown = new RelayCommand(param =>
                    {
                        try
                        {
                            var item = param as TrainingInfo;
                            if (item == null) return;
                            for (int i = 0; i < TrainingList.Count; i++)
                            {
                                if (TrainingList[i].Equals(item))
                                {
                                    // The last row cannot move down. Otherwise, e.g. [A,B,C] with
                                    // A at i=0 becomes [B,C], then A goes in at 1 to give [B,A,C].
                                    if (i == TrainingList.Count - 1)
                                        return;
                                    TrainingList.RemoveAt(i);
                                    TrainingList.Insert(i + 1, item);
                                    Globals.IsChange = true;
                                    return;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.GetLogger("Error").Error(ex.Message, ex);
                        }
                    });
                return _commandDown;
            }
        }

        /// <summary>
        ///     删除行命令
        /// </summary>
        public ICommand CommandRemove
        {
            get
            {
                if (_commandRemove == null)
                    _commandRemove = new RelayCommand(param =>
                    {
                        var item = param as TrainingInfo;
                        if (item == null) return;
                        // The row is removed only after a Yes answer, and only if it is still in
                        // the list, so a stale row leaves IsChange untouched.
                        if (MessageBox.Show("是否删除？", "", MessageBoxButton.YesNo,MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            if (TrainingList.Contains(item))
                            {
                                TrainingList.Remove(item);
                                Globals.IsChange = true;
                            }
                        }
                    });
                return _commandRemove;
            }
        }

        /// <summary>
        ///     添加行命令
        /// </summary>
        public ICommand CommandAdd
        {
            get
            {
                if (_commandAdd == null)
                    _commandAdd = new RelayCommand(param =>
                    {
                        var item = new TrainingInfo();
                      
                        // The default score is set before the parameter is checked. A null
                        // parameter adds nothing, and an unrecognised string matches no case, so
                        // the row is added with TrainingInfo's default ItemType.
                        item.Score = 5f; //默认5分
                        if (param == null) return;
                        var str = param.ToString();
                        switch (str)
                        {
                            case "Item":
                                item.ItemType = TrainingItemType.Item;
                                break;
                            case "Text":
                                item.ItemType = TrainingItemType.Text;
                                break;
                            case "Image":
                                // An Image row needs a file; cancelling the dialog returns before
                                // anything is added.
                                var fileDlg = new OpenFileDialog { Filter = "图片(*.jpg;*.png)|*.jpg;*.png" };
                                if (fileDlg.ShowDialog()==true)
                                {
                                    item.ImageUrl = fileDlg.FileName;
                                }
                                else
                                {
                                    return;
                                }
                                item.ItemType = TrainingItemType.Image;
                                break;
                        }
                        
                        // Adding raises CollectionChanged, which hooks the row's PropertyChanged
                        // and renumbers the Item rows.
                        TrainingList.Add(item); //最后加到list
                        Globals.IsChange = true;
                    });
                return _commandAdd;
            }
        }

        /// <summary>
        ///     打开图片
        /// </summary>
        public ICommand OpenImageCommand
        {
            get
            {
                return _OpenImageCommand ??
                       (_OpenImageCommand = new RelayCommand(param =>
                       {
                           var item = param as Image;
                           if (item != null)
                           {
                               var value = item.DataContext;
                               // Reflection reads a property named "Value", so the handler works
                               // with the KeyValuePair entries bound to image controls without a
                               // typed cast. An existing file is opened through the shell's
                               // default handler by Process.Start.
                               var member = value.GetType().GetProperty("Value");

                               if (member != null)
                               {
                                   string name = member.GetValue(value, null).ToString();
                                   if (File.Exists(name))
                                   {
                                       System.Diagnostics.Process.Start(name);
                                   }
                               }
                           }
                       }));
            }
        }

        /// <summary>
        ///     给行编号
        /// </summary>
        private void RefreshSort()
        {
            // Only Item rows are numbered, 1..n in list order; Text and Image rows keep their
            // Sort. E.g. [Item, Text, Item] gives 1 and 2 to the two Item rows.
            int i = 1;
            foreach (TrainingInfo item in TrainingList.Where(x=>x.ItemType == TrainingItemType.Item))
            {
                item.Sort = i;
                i++;
            }
        }

        /// <summary>
        ///     保存操作
        /// </summary>
        public void Save()
        {
            // Item rows need Title and Text rows need MultiTitle; Image rows are not checked. The
            // same check runs again inside Save(string).
            foreach (TrainingInfo item in TrainingList)
            {
                if ((item.ItemType == TrainingItemType.Item && string.IsNullOrEmpty(item.Title)) || (item.ItemType == TrainingItemType.Text && string.IsNullOrEmpty(item.MultiTitle)))
                {
                    MessageBox.Show("标题不能为空，请填写标题。");
                    return;
                }
            }
            var fileDlg = new SaveFileDialog {Filter = filter};
            if (fileDlg.ShowDialog() == true)
            {
                // Path is assigned first, and Save(string) catches nothing, so a failure while
                // writing propagates to the caller with Path already changed.
                Save(Path = fileDlg.FileName);
            }
        }

        /// <summary>
        ///     保存操作
        /// </summary>
        public bool Saved()
        {
            // Returns false on an empty title, a cancelled dialog or a logged exception. It goes
            // through Save(string), so a success also sets IsSuccess.
            foreach (TrainingInfo item in TrainingList)
            {
                if ((item.ItemType == TrainingItemType.Item && string.IsNullOrEmpty(item.Title)) || (item.ItemType == TrainingItemType.Text && string.IsNullOrEmpty(item.MultiTitle)))
                {
                    MessageBox.Show("标题不能为空，请填写标题。");
                    return false;
                }
            }
            var fileDlg = new SaveFileDialog { Filter = filter };
            if (fileDlg.ShowDialog() == true)
            {
                try
                {
                     Save(Path = fileDlg.FileName);
                     return true;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger("Error").Error(ex.Message, ex);
                   
                }
            }
            return false;
        }

        /// <summary>
        ///     保存操作
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            foreach (TrainingInfo item in TrainingList)
            {
                if ((item.ItemType == TrainingItemType.Item && string.IsNullOrEmpty(item.Title)) || (item.ItemType == TrainingItemType.Text && string.IsNullOrEmpty(item.MultiTitle)))
                {
                    MessageBox.Show("标题不能为空，请填写标题。");
                    return;
                }
            }
            SaveData(path);
            // IsSuccess is set only when SaveData returns without throwing.
            WindowMainViewModel.Instance.IsSuccess = true;
        }

        /// <summary>
        ///     保存操作
        /// </summary>
        /// <param name="path"></param>
        public bool Saved(string path)
        {
            // Unlike Save(string), this variant neither updates Path nor sets
            // WindowMainViewModel.Instance.IsSuccess; write errors are logged and reported as
            // false.
            foreach (TrainingInfo item in TrainingList)
            {
                if ((item.ItemType == TrainingItemType.Item && string.IsNullOrEmpty(item.Title)) || (item.ItemType == TrainingItemType.Text && string.IsNullOrEmpty(item.MultiTitle)))
                {
                    MessageBox.Show("标题不能为空，请填写标题。");
                    return false;
                }
            }
            try
            {
                SaveData(path);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Error").Error(ex.Message, ex);
            }
            return false;
        }

        /// <summary>
        /// The whole instance, rows included, is serialized, so every serializable field ends up in
        /// the archive's index entry.
        /// </summary>
        private void SaveData(string path)
        {
            //序列化成二进制数据
            byte[] data = Binary.BinarySerialize(this);
            // GetFolder wipes and recreates the Key-named temp folder, so files left by an earlier
            // save never reach the new archive.
            string tempPath = GetFolder(_key); //临时文件夹
            //在临时文件夹下，为主文件名为index，创建(或覆盖)文件
            using (var fs = new FileStream(tempPath + "index", FileMode.Create, FileAccess.Write, FileShare.Write))
            {
                //文件写进缓存，再写入到硬盘，缓存写满了或者执行流的Flush()方法
                fs.Write(data, 0, data.Length);
            }

            //将所有依赖的文件拷贝到临时文件夹
            foreach (TrainingInfo item in TrainingList)
            {
                // An Image row's file is copied as Key plus everything from the last dot, e.g.
                // C:\pics\a.png becomes <Key>.png. CopyImage swallows failures, but the File.Copy
                // calls for ImageKeyList entries do not, so their exceptions leave SaveData.
                if(File.Exists(item.ImageUrl))
                    CopyImage(item.ImageUrl, tempPath + item.Key + item.ImageUrl.Substring(item.ImageUrl.LastIndexOf(".", StringComparison.Ordinal)));
                foreach (var image in item.ImageKeyList)
                {
                    if (File.Exists(image.Value))
                        File.Copy(image.Value, tempPath + image.Key + image.Value.Substring(image.Value.LastIndexOf(".", StringComparison.Ordinal)));
                }
               
            }
            // The lock from the previous save or load is released before zipping, since the target
            // may be that same file, held with FileShare.None.
            if (Globals.lockLocalFileStream != null)
            {
                Globals.lockLocalFileStream.Dispose();
                Globals.lockLocalFileStream.Close();
                Globals.lockLocalFileStream = null;
            }

            // 将临时文件压缩到指定路径
            ZipHelper.ZipFileDirectory(tempPath, path);

            // The new archive is reopened ReadWrite with FileShare.None and kept in Globals, so no
            // other opener can get it until the next save or load replaces the lock.
            Globals.lockLocalFileStream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            // The document counts as clean only after the archive has been written and locked.
            Globals.IsChange = false;
            Globals.LocalPath = path;
        }

        /// <summary>
        ///     创建任务专用保存
        /// </summary>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public bool CreateTaskSave(string localPath)
        {
            // Saves without a dialog to a caller-given path. Path is set before writing, and
            // exceptions from SaveData are not caught here.
            foreach (TrainingInfo item in TrainingList)
            {
                if ((item.ItemType == TrainingItemType.Item && string.IsNullOrEmpty(item.Title)) || (item.ItemType == TrainingItemType.Text && string.IsNullOrEmpty(item.MultiTitle)))
                {
                    MessageBox.Show("标题不能为空，请填写标题。");
                    return false;
                }
            }
            Path = localPath;
            SaveData(localPath);
            return true;
        }

        /// <summary>
        /// Any exception is swallowed, so a failed copy just leaves that image out of the archive.
        /// </summary>
        private void CopyImage(string SourcePath, string TargetPath)
        {
            try
            {
                if (File.Exists(SourcePath))
                    File.Copy(SourcePath, TargetPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Takes the text after the last backslash when one follows the first character, appends it
        /// to appDataPathTemp with exactly one separator, and ends with a backslash. E.g.
        /// "D:\work\a.jgt" with temp root "C:\tmp" gives "C:\tmp\a.jgt\"; a Guid key has no
        /// backslash and is used whole.
        /// </summary>
        private string GetFolder(string name)
        {
            string filename = name.LastIndexOf("\\",StringComparison.Ordinal) > 0
                               ? name.Substring(name.LastIndexOf("\\",StringComparison.Ordinal) + 1)
                               : name;
            string t = (Globals.appDataPathTemp + (Globals.appDataPathTemp.Substring(Globals.appDataPathTemp.Length - 1) ==
                                                "\\"
                                                    ? ""
                                                    : "\\")) + filename + "\\";
            // Delete and create errors are ignored, so the path comes back even if the folder
            // could not be reset.
            try
            {
                if (Directory.Exists(t))
                {
                    Directory.Delete(t, true);
                }
                Directory.CreateDirectory(t);
            }
            catch (Exception)
            {
              
            }
            return t;
        }

        /// <summary>
        ///     按照弹窗的路径打开文件
        /// </summary>
        /// <returns></returns>
        public PageTrainingViewModel Load()
        {
            // A cancelled dialog returns null and leaves the current data untouched.
            var fileDlg = new OpenFileDialog {Filter = filter};
            if (fileDlg.ShowDialog() == true)
            {
                return Load(fileDlg.FileName);
            }
            return null;
        }

        /// <summary>
        ///     按照指定路径打开文件
        /// </summary>
        /// <returns></returns>
        public PageTrainingViewModel Load(string path)
        {
            var zip = new ZipHelper();
            // Extraction goes to a folder named after the archive's file name, which is wiped
            // first.
            string t = GetFolder(path);
            zip.UnZip(path, t, "", true);
            // An archive without an index entry is reported as damaged and returns null before any
            // state changes.
            if (!File.Exists(t + "index"))
            {
                MessageBox.Show("文件损坏，无法加载");
                return null;
            }
            try
            {
                using (FileStream fs = new FileStream(t + "index", FileMode.Open))
                {
                    byte[] inbuff = new byte[fs.Length];
                    fs.Read(inbuff, 0, inbuff.Length);
                    // Deserialization yields a separate instance; LoadModel then copies its title,
                    // key and rows into the singleton.
                    PageTrainingViewModel model = OwnTypesBinder.Deserialize<PageTrainingViewModel>(inbuff);
                    LoadModel(model);
                    // The rows in TrainingList are the same objects as in model.TrainingList. An
                    // Image row is repointed to <folder><Key><ext> only if that extracted file
                    // exists; otherwise its old path stays.
                    foreach (TrainingInfo item in TrainingList)
                    {
                        if (item.ItemType == TrainingItemType.Image && File.Exists(t + item.Key + item.ImageUrl.Substring(item.ImageUrl.LastIndexOf(".", StringComparison.Ordinal))))
                        {
                            item.ImageUrl = t + item.Key + item.ImageUrl.Substring(item.ImageUrl.LastIndexOf(".",StringComparison.Ordinal));
                        }
                    }
                    foreach (TrainingInfo item in model.TrainingList)
                    {
                        //序列化的ImageKeyList中Value是不对的，需要根据Key值重新定位Value
                        for (int i = 0; i < item.ImageKeyList.Count; i++)
                        {
                            // Every entry is rebuilt from its Guid and the old extension without
                            // an existence check, e.g. key g with D:\x\p.png becomes
                            // <folder>g.png.
                            item.ImageKeyList[i] = new KeyValuePair<Guid, string>(item.ImageKeyList[i].Key,t + item.ImageKeyList[i].Key + item.ImageKeyList[i].Value.Substring(item.ImageKeyList[i].Value.LastIndexOf(".", StringComparison.Ordinal)));
                        }
                    }
                }
                // Path, IsChange and the lock change only after the whole deserialization has
                // succeeded.
                Path = path;
                Globals.IsChange = false;
                if (Globals.lockLocalFileStream != null)
                {
                    Globals.lockLocalFileStream.Dispose();
                    Globals.lockLocalFileStream.Close();
                    Globals.lockLocalFileStream = null;
                }
                // The opened archive is locked exclusively, as after a save.
                Globals.lockLocalFileStream = new FileStream(Path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception)
            {
                // Any failure, including deserialization errors, is reported as a damaged file.
                // Rows already copied by LoadModel stay in the list.
                MessageBox.Show("文件损坏，无法加载");
                return null;
            }
            // The singleton is returned, not the deserialized instance or necessarily this one.
            return _pageTrainingViewModel;
        }

        /// <summary>
        ///     文件路径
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

        //加载Model
        public void LoadModel(PageTrainingViewModel info)
        {
            // Title and rows go to the singleton, while _key is set on the instance this is called
            // on; through Instance these are the same object. Clearing raises a reset, which has
            // no NewItems, and each Add then hooks that row.
            _pageTrainingViewModel.TrainingList.Clear();
            _pageTrainingViewModel.Title = info.Title;
            _key = info.Key;
            foreach (var item in info.TrainingList)
            {
                _pageTrainingViewModel.TrainingList.Add(item);
            }
        }

        // ICommand是一个接口，不能实例化
        private RelayCommand _commandDelItemImage; // 删除图片命令
        private RelayCommand _commandAddItemImage; // 添加图片命令
        private RelayCommand _commandRemoveItemImage; // 删除有图片命令
        private RelayCommand _commandUp; //上移命令
        private RelayCommand _commandDown; // 下移命令
        private RelayCommand _commandRemove; // 删除行命令
        private RelayCommand _commandAdd; // 添加行命令
        private RelayCommand _OpenImageCommand; // 打开图像命令

        /// <summary>
        /// A new Guid per construction, replaced by the loaded key in LoadModel; SaveData uses it
        /// as the temp folder name.
        /// </summary>
        public override string Key
        {
            get { return _key; } // 只读属性，只提供get访问器
        }

        /// <summary>
        /// The initializer runs before the constructor body, so the constructor's subscription sees
        /// this list. Replacing the list through the setter drops that subscription.
        /// </summary>
        public ObservableCollection<TrainingInfo> TrainingList { get; set; } = new ObservableCollection<TrainingInfo>();

        /// <summary>
        /// Private, so code outside the class gets the object only through Instance.
        /// </summary>
        private PageTrainingViewModel()
        {
           _key = Guid.NewGuid().ToString();
            TrainingList.CollectionChanged += TrainingList_CollectionChanged;
        }
      
        /// <summary>
        /// Only added rows get the PropertyChanged hook. Every change, including removes, moves and
        /// resets, raises TotalScore and renumbers.
        /// </summary>
        private void TrainingList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    TrainingInfo info = item as TrainingInfo;
                    if (info != null) info.PropertyChanged += Item_PropertyChanged;
                }
            }
            NotifyPropertyChanged("TotalScore");
            RefreshSort();
        }

        /// <summary>
        /// Any property change on a row, not only Score, raises TotalScore.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("TotalScore");
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static PageTrainingViewModel Instance
        {
            get
            {
                // Created on first access and reused for the rest of the process.
                return _pageTrainingViewModel ?? (_pageTrainingViewModel = new PageTrainingViewModel());
            }
        }

        /// <summary>
        /// 总分
        /// </summary>
        public float TotalScore
        {
            // Only Item rows count. E.g. Item 5, Text 5, Item 3 gives 8, so the default score of 5
            // on Text and Image rows never shows in the total.
            get { return TrainingList.Where(m=>m.ItemType == TrainingItemType.Item).Sum(s=>s.Score); }
        }
    }
}
