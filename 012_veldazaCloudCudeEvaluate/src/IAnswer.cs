/*
 * Models one answer option of a question: its text, score, image, 1-based sort position and the
 * visibility flags its template binds to, raising change notifications through the base class. The
 * owning question is Parent. Del, Up and Down edit Parent.MyAnswer so that each option's
 * SortInfo.Sort stays equal to its index plus one, and the option that ends up last gets
 * DownIsEnabled false. Edits set Globals.IsChange. The commands, image, brush and UI element are
 * NonSerialized, so they are null after binary deserialization; the command getters rebuild their
 * commands on the next access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using veldaza.DallaVel.Model;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace veldaza.CloudCude.Evaluate
{
    [Serializable]
    public class IAnswer : ssk.Model.abstractBaseInfo, IOld
    {
        /// <summary>
        /// Not serialized and never assigned in this class. SetValue writes through it, so it must
        /// be set before SetValue is called.
        /// </summary>
        [NonSerialized]
        public CubeQuestionOptionModel _cubeQuestionOptionModel;//习题选项分部实体类

        /// <summary>
        /// 图片文件地址（当第一次修改题目正文，此路径赋值，此后判断是否为空）
        /// 仅用于导出zip文件时使用
        /// </summary>
        public string ImageFileName { set; get; }
        [NonSerialized]
        private SolidColorBrush defaultThemeColorBrush;
        /// <summary>
        /// 题目主题颜色（写在这里是为了方便DataTemplet里传值，很多地方还得往上传参数，改起来好快）
        /// </summary>
        public SolidColorBrush DefaultThemeColorBrush
        {
            get { return defaultThemeColorBrush; }
            set
            {
                defaultThemeColorBrush = value;
                base.NotifyPropertyChanged("DefaultThemeColorBrush");
            }
        }
        /// <summary>
        /// Created here so SortInfo is never null, because the constructor writes Sort into it
        /// right away.
        /// </summary>
        private SortInfo _sortInfo = new SortInfo();
        private int _ItemType;
        
        [NonSerialized]
        private BitmapImage _MyBitmapImage;
        private IItem _Parent;
        private float _Score;
        private string _iContent;
        [NonSerialized]
        private ContentControl _MyUIElement;
        private Visibility _textBoxVisibility;
        private Visibility _textBlockVisibility;
        private bool isTrue;
        private bool _DownIsEnabled = true;
        private string _URLImage;
        private string _SendMsg;
        [NonSerialized]
        private RelayCommand _AddImageCommand;
        [NonSerialized]
        private RelayCommand _DelItemCommand;
        [NonSerialized]
        private RelayCommand _UpItemCommand;
        [NonSerialized]
        private RelayCommand _DownItemCommand;
        [NonSerialized]
        private RelayCommand _ImageShowCommand;
        [NonSerialized]
        private RelayCommand _openImageCommand;
        /// <summary>
        /// 书写时申明
        /// </summary>
        /// <param name="count"></param>
        /// <param name="parent"></param>
        public IAnswer(int count, IItem parent)
        {
            // count is the 1-based position in the parent's MyAnswer. Up, Down and Del index the
            // collection with Sort - 1.
            this.SortInfo.Sort = count;
            Parent = parent;
        }
        /// <summary>
        /// The option's id on the platform; 0 for an option made here.
        /// </summary>
        public int Id { get; set; }
        public int ItemType
        {
            get { return _ItemType; }
            set {
                _ItemType = value;
                base.NotifyPropertyChanged("ItemType");
            }
        }
        /// <summary>
        /// 图片
        /// </summary>
        public BitmapImage MyBitmapImage
        {
            get { return _MyBitmapImage; }
            set {
                // Any new image, including null when the picture is cleared, marks the document as
                // changed.
                Globals.IsChange = true;
                _MyBitmapImage = value;
                base.NotifyPropertyChanged("MyBitmapImage");
            }
        }
        /// <summary>
        /// 父项目
        /// </summary>
        public IItem Parent
        {
            get { return _Parent; }
            set {
                _Parent = value;
                base.NotifyPropertyChanged("Parent");
            }
        }
        /// <summary>
        /// 分数
        /// </summary>
        public float Score
        {

            get { return _Score; }
            set {
                _Score = value;
                base.NotifyPropertyChanged("Score");
            }
        }
        /// <summary>
        /// 选项体
        /// </summary>
        public string IContent
        {
            get { return _iContent; }
            set {
                // The first assignment from null, such as an object initializer setting the
                // starting text, does not count as an edit. Only later changes set the dirty flag.
                if (_iContent != null)
                {
                    Globals.IsChange = true;
                }
                _iContent = value;
                base.NotifyPropertyChanged("IContent");
            }
        }
        /// <summary>
        /// 排序信息
        /// </summary>
        public SortInfo SortInfo
        {
            get { return _sortInfo; }
            set {
                _sortInfo = value;
                base.NotifyPropertyChanged("SortInfo");
            }
        }
        /// <summary>
        /// 用户控件类型
        /// </summary>
        public ContentControl MyUIElement
        {
            get { return _MyUIElement; }
            set {
                _MyUIElement = value;
                base.NotifyPropertyChanged("MyUIElement");
            }
        }
        /// <summary>
        /// 输入框显示与消失
        /// </summary>
        public Visibility TextBoxVisibility
        {
            get { return _textBoxVisibility; }
            set {
                _textBoxVisibility = value;
                base.NotifyPropertyChanged("TextBoxVisibility");
               
            }
        }
        /// <summary>
        /// 文本框显示与消失
        /// </summary>
        public Visibility TextBlockVisibility
        {
            get { return _textBlockVisibility; }
            set {
                _textBlockVisibility = value;
                base.NotifyPropertyChanged("TextBlockVisibility");
            }
        }
        /// <summary>
        /// 判断题标示 是/否
        /// </summary>
        public bool IsTrue
        {
            get { return isTrue; }
            set {
                
                Globals.IsChange = true;
                isTrue = value;
                base.NotifyPropertyChanged("IsTrue");
            }
        }
        /// <summary>
        /// 包含删除时，顺移操作
        /// </summary>
        public void Del()
        {
            // Without a parent or an option list the call does nothing.
            if (this.Parent != null && this.Parent.MyAnswer != null)
            {
                // At least two options must remain. With two or fewer the option is kept and a
                // message is shown instead.
                if (this.Parent.MyAnswer.Count > 2)
                {
                    // Options after this one are renumbered down by one before the removal. For
                    // the last option nothing follows, so the renumbering is skipped.
                    if (this.SortInfo.Sort != this.Parent.MyAnswer.Count)
                    {
                        int beforethis_i = this.SortInfo.Sort;
                        ObservableCollection<IAnswer> ObserveAnswer = Parent.MyAnswer;
                        // Starting at index Sort visits exactly the options after this one.
                        // Example: with four options, deleting Sort 2 gives indexes 2 and 3 the
                        // Sort values 2 and 3 in place of 3 and 4.
                        for (int i = beforethis_i; i < ObserveAnswer.Count; i++)
                        {
                            ObserveAnswer[i].SortInfo.Sort = i;
                        }
                    }
                    Parent.MyAnswer.Remove(this);
                    // After the removal, the new last option must not offer a move down.
                    Parent.MyAnswer[Parent.MyAnswer.Count - 1].DownIsEnabled = false;
                    Globals.IsChange = true;
                }
                else
                {
                    MessageBox.Show("项目数最少不能少于2个！");
                }
            }
        }
        /// <summary>
        /// 上移
        /// </summary>
        public void Up()
        {
            if (Parent != null && Parent.MyAnswer != null)
            {
                int allCount = Parent.MyAnswer.Count;
                // Sort is 1-based, so thisI is this option's index and upI the index above it. Up
                // must not be invoked on the first option (Sort 1), since upI would be -1.
                int thisI = this.SortInfo.Sort - 1;
                int upI = thisI - 1;
                IAnswer model = Parent.MyAnswer[thisI];
                IAnswer upmodel = Parent.MyAnswer[upI];
                // When the last option moves up, the option it passes becomes last and loses its
                // down button, while this one gains it. Example: with three options and Sort 3,
                // thisI is 2 and upI is 1; afterwards the former second option has Sort 3 and
                // DownIsEnabled false.
                if (allCount == this.SortInfo.Sort)
                {
                    upmodel.DownIsEnabled = false;
                    model.DownIsEnabled = true;
                }
                // The Sort values are exchanged before the items are swapped. Both objects
                // therefore already carry their new positions when the collection raises its
                // replace notifications.
                upmodel.SortInfo.Sort = this.SortInfo.Sort;
                model.SortInfo.Sort = thisI
                    ;
                Parent.MyAnswer[thisI] = upmodel;
                Parent.MyAnswer[upI] = model;
                Globals.IsChange = true;
            }


        }
        /// <summary>
        /// 下移
        /// </summary>
        public void Down()
        {

            if (Parent != null && Parent.MyAnswer != null)
            {
                int allCount = Parent.MyAnswer.Count;
                // downI is the index of the next option, so Sort must be below Count, meaning this
                // is not the last option.
                int thisI = this.SortInfo.Sort - 1;
                int downI = this.SortInfo.Sort;
                IAnswer model = Parent.MyAnswer[thisI];
                IAnswer downmodel = Parent.MyAnswer[downI];
                // When the second-to-last option moves down, the former last option gains its down
                // button, and this one, now last, loses it. Example: with three options and Sort
                // 2, thisI is 1 and downI is 2; afterwards this option has Sort 3.
                if (allCount == this.SortInfo.Sort + 1)
                {
                    downmodel.DownIsEnabled = true;
                    model.DownIsEnabled = false;
                }
                downmodel.SortInfo.Sort = this.SortInfo.Sort;
                model.SortInfo.Sort = downI + 1;
                Parent.MyAnswer[thisI] = downmodel;
                Parent.MyAnswer[downI] = model;
                Globals.IsChange = true;
            }


        }
        public bool DownIsEnabled
        {
            get { return _DownIsEnabled; }
            set {
                _DownIsEnabled = value;
                base.NotifyPropertyChanged("DownIsEnabled");
            }
        }
        /// <summary>
        /// 图片文件名
        /// </summary>
        public string URLImage
        {
            get { return _URLImage; }
            set {
                // Any assignment marks the document changed. A null or whitespace value also
                // clears ImageFileName, so a removed image no longer carries a file name.
                Globals.IsChange = true;
                if (string.IsNullOrWhiteSpace(value))
                {
                    ImageFileName = null;
                }
                _URLImage = value;
                base.NotifyPropertyChanged("URLImage");
            }
        }
        public string SendMsg
        {
            get { return _SendMsg; }
            set {
                _SendMsg = value;
                base.NotifyPropertyChanged("SendMsg");
            }
        }
        public void AddImage()
        {

            // Opens the picture dialog. A null result, from a cancel or a load failure, leaves the
            // current image untouched.
            SourceClass source = ImageBrushCommand.ImageUploadExecute();
            if (source != null)
            {
                // The image is set before the path, and both setters mark the document changed.
                MyBitmapImage = source.image;
                URLImage = source.Path;

            }
        }
        public void ShowImage()
        {
            // Clears both the stored path, and with it ImageFileName, and the displayed picture.
            URLImage = null;
            MyBitmapImage = null;
        }
        /// <summary>
        /// Empty virtual method that subclasses may override.
        /// </summary>
        public virtual void Push(int count, IItem model)
        {

        }
        public void SetValue(string path)
        {
            _cubeQuestionOptionModel.Url = path;
        }
        #region COMMAND
        /// <summary>
        /// 添加图片
        /// </summary>
        public ICommand AddImageCommand
        {
            get
            {
                // Created lazily. Because the field is NonSerialized, a deserialized option gets a
                // new command on first access.
                if (_AddImageCommand == null)
                {
                    _AddImageCommand = new RelayCommand(param => AddImage());
                }
                return _AddImageCommand;
            }
        }
        /// <summary>
        /// 删除选项
        /// </summary>
        public ICommand DelItemCommand
        {
            get
            {
                if (_DelItemCommand == null)
                {
                    // Bound to Del, so the two-option minimum also applies when the command is
                    // used.
                    _DelItemCommand = new RelayCommand(param => Del());
                }
                return _DelItemCommand;
            }

        }
        /// <summary>
        /// 上移
        /// </summary>
        public ICommand UpItemCommand
        {
            get
            {
                if (_UpItemCommand == null)
                {
                    _UpItemCommand = new RelayCommand(param => Up());
                }
                return _UpItemCommand;
            }
        }
        /// <summary>
        /// 下移
        /// </summary>
        public ICommand DownItemCommand
        {
            get
            {
                if (_DownItemCommand == null)
                {
                    _DownItemCommand = new RelayCommand(param => Down());
                }
                return _DownItemCommand;
            }
        }
        public ICommand ImageShowCommand
        {
            get
            {
                if (_ImageShowCommand == null)
                {
                    _ImageShowCommand = new RelayCommand(param => ShowImage());
                }
                return _ImageShowCommand;
            }
        }
        public ICommand OpenImageCommand
        {
            get
            {
                if (this._openImageCommand == null)
                {
                    this._openImageCommand = new RelayCommand(param => this.OpenImage());
                }
                return this._openImageCommand;
            }
        }
        /// <summary>
        /// 打开图片
        /// </summary>
        public virtual void OpenImage()
        {
            try
            {
                // Only an existing local file with a .png, .jpg or .jpeg extension is opened.
                // Anything else, including a blank path, returns silently.
                if (!IsLocalImageFile(URLImage))
                {
                    return;
                }
                // With UseShellExecute, the shell opens URLImage with the program associated with
                // its file type.
                System.Diagnostics.Process proc = new System.Diagnostics.Process
                {
                    StartInfo =
                                       {
                                           FileName=URLImage,
                                           Arguments = string.Format("rundll32.exe {0}", Globals.windowPath+ "\\system32\\shimgvw.dll"),
                                           UseShellExecute = true
                                       }
                };
                proc.Start();
            }
            catch (Exception ex)
            {
                // Any failure to start is shown in full to the user instead of escaping from the
                // command.
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// 是否为本地已存在的图片文件（与选择图片时的类型一致）
        /// </summary>
        private static bool IsLocalImageFile(string path)
        {
            // Null, blank or nonexistent paths are rejected before the extension check.
            if (string.IsNullOrWhiteSpace(path) || !System.IO.File.Exists(path))
            {
                return false;
            }
            string ext = System.IO.Path.GetExtension(path);
            // The extension comparison ignores case, so photo.JPG passes. The accepted list
            // matches the filter in ImageUploadExecute.
            return string.Equals(ext, ".png", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, ".jpg", StringComparison.OrdinalIgnoreCase)
                || string.Equals(ext, ".jpeg", StringComparison.OrdinalIgnoreCase);
        }
        #endregion









        public string IBackString
        {
            get { return _IBackString; }
            set
            {
                // Every assignment marks the document changed, even one in the initializer of a
                // new option, unlike IContent.
                Globals.IsChange = true;
                _IBackString = value;
                base.NotifyPropertyChanged("IBackString");
            }
        }

        private string _IBackString;
    }
}
