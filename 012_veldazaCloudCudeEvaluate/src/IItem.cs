/*
 * Abstract, serializable base for the question items on an evaluation page. Its bindable
 * properties raise change notifications through the inherited NotifyPropertyChanged. Edits to
 * group name, score, content, image path, back text and document set the shared Globals.IsChange
 * flag, and a score edit also raises OnScoreChange. Del, Up and Down work directly on the shared
 * collection Globals.evaluateViewModel.pageViewModel.Items, using SortInfo.Order as the item's
 * list index and SortInfo.Sort as its number, which EditGroupName turns into BingName.
 * RelayCommands, built on first use, wrap these methods for binding, and UI-only state is kept out
 * of serialization.
 */
using ICSharpCode.SharpZipLib.Zip;
using veldaza.DallaVel.Model;
using veldaza.Communication;
using veldaza.CloudCude.Evaluate.Model;
using log4net;
using ssk;
using ssk.IO;
using ssk.Model;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

namespace veldaza.CloudCude.Evaluate
{
    /// <summary>
    /// Fields without NonSerialized are written when an item is serialized. NonSerialized fields
    /// come back at their type defaults after binary deserialization, because field initializers do
    /// not run then: UpIsEnabled and DownIsEnabled read false, and the brush, bitmap and model are
    /// null until set again, while the command fields are simply rebuilt on first access.
    /// </summary>
    [Serializable]
    public abstract class IItem : abstractBaseInfo, IOld
    {   
        /// <summary>
        /// The field: target keeps the event's backing delegate, and with it every subscriber, out
        /// of serialization; the Score setter invokes it with no arguments.
        /// </summary>
        [field: NonSerialized]
        public event Evaluate.ScoreChange OnScoreChange;

        [NonSerialized]
        private SolidColorBrush defaultThemeColorBrush;
        public SolidColorBrush DefaultThemeColorBrush
        {
            get { return defaultThemeColorBrush; }
            set
            {
                defaultThemeColorBrush = value;
                NotifyPropertyChanged("DefaultThemeColorBrush");
            }
        }

        /// <summary>
        /// Leaves SortInfo.Sort at 0 and every Visibility property at its default value, Visible,
        /// unlike the counting constructor below.
        /// </summary>
        public IItem()
        {

        }

        /// <summary>
        /// Not serialized and never assigned in this class, so it must be set before SetValue is
        /// called.
        /// </summary>
        [NonSerialized]
        public CubeQuestionModel cubeQuestionModel;

        private string _SendMsg;
        public string SendMsg
        {
            get
            {
                return _SendMsg;
            }
            set
            {
                _SendMsg = value;
                NotifyPropertyChanged("SendMsg");
            }
        }

        /// <summary>
        /// For count 3, SortInfo.Sort becomes 3 and the item starts with its text box shown and its
        /// text block collapsed; the other Visibility properties keep the default Visible.
        /// </summary>
        public IItem(int count)
        {
            SortInfo.Sort = count;
            TextBlockVisibility = Visibility.Collapsed;
            TextBoxVisibility = Visibility.Visible;
        }
        private string _GroupName;
        public string GroupName
        {
            get
            {
                return _GroupName;
            }
            set
            {
                // The setters of GroupName, Score, IContent, URLImage, IBackString and Document
                // set Globals.IsChange before storing; ItemType, SendMsg, SortInfo, Width and the
                // visibility and enable flags do not.
                Globals.IsChange = true;
                _GroupName = value;
                NotifyPropertyChanged("GroupName");
            }
        }
        public virtual string GroupType { get; set; }
        private int _ItemType;
        public int ItemType
        {
            get { return _ItemType; }
            set
            {
                _ItemType = value;
                NotifyPropertyChanged("ItemType");
            }
        }
        /// <summary>
        /// New items start at 5. The setter flags the change, stores, notifies and then fires
        /// OnScoreChange on every assignment, including one that repeats the current value.
        /// </summary>
        private float _Score = 5;
        public float Score
        {
            get
            {
                return _Score;
            }
            set
            {
                Globals.IsChange = true;
                _Score = value;
                NotifyPropertyChanged("Score");
                if (OnScoreChange != null)
                    OnScoreChange();
            }
        }
        private string _iContent;
        public string IContent
        {
            get
            {
                return _iContent;
            }
            set
            {
                Globals.IsChange = true;
                _iContent = value;
                NotifyPropertyChanged("IContent");
            }
        }
        private string _URLImage;
        public string URLImage
        {
            get
            {
                return _URLImage;
            }
            set
            {
                Globals.IsChange = true;
                // A null, empty or whitespace path also drops ImageFileName, so a cleared image
                // leaves no file name behind; a non-blank path leaves ImageFileName untouched.
                if (string.IsNullOrWhiteSpace(value))
                {
                    ImageFileName = null;
                }
                _URLImage = value;
                NotifyPropertyChanged("URLImage");
            }
        }
        /// <summary>
        /// Plain auto-property: setting it neither notifies bindings nor marks Globals.IsChange.
        /// </summary>
        public string ImageFileName { get; set; }
        private string _IBackString;
        public string IBackString
        {
            get
            {
                return _IBackString;
            }
            set
            {
                Globals.IsChange = true;
                _IBackString = value;
                NotifyPropertyChanged("IBackString");
            }
        }
        /// <summary>
        /// Each item owns its own SortInfo: Up and Down read Order as the item's index in the
        /// page's Items list, while Sort is the number that Del, Up and Down rewrite and that
        /// EditGroupName appends to sortString.
        /// </summary>
        private SortInfo _sortInfo = new SortInfo("");
        /// <summary>
        /// 用于排序
        /// </summary>
        public SortInfo SortInfo
        {
            get
            {
                return _sortInfo;
            }
            set
            {
                _sortInfo = value;
                NotifyPropertyChanged("SortInfo");
            }
        }
        /// <summary>
        /// True for new items; Up and Down recompute this flag and DownIsEnabled for the two items
        /// they swap, and Del turns it off for the entry it renumbers at index 1.
        /// </summary>
        [NonSerialized]
        private bool _UpIsEnabled = true;
        public bool UpIsEnabled
        {
            get { return _UpIsEnabled; }
            set
            {
                _UpIsEnabled = value;
                NotifyPropertyChanged("UpIsEnabled");
            }
        }
        [NonSerialized]
        private bool _DownIsEnabled = true;
        public bool DownIsEnabled
        {
            get { return _DownIsEnabled; }
            set
            {
                _DownIsEnabled = value;
                NotifyPropertyChanged("DownIsEnabled");
            }
        }
        private Visibility _AddVisibility;
        public Visibility AddVisibility
        {
            get
            {
                return _AddVisibility;
            }
            set
            {
                _AddVisibility = value;
                NotifyPropertyChanged("AddVisibility");
            }
        }
        private ObservableCollection<IAnswer> _myAnswer = new ObservableCollection<IAnswer>();
        /// <summary>
        /// 答案列
        /// </summary>
        public ObservableCollection<IAnswer> MyAnswer
        {
            get { return _myAnswer; }
            set
            {
                _myAnswer = value;
                NotifyPropertyChanged("MyAnswer");
            }
        }
        string document;
        public string Document
        {
            get
            {
                return document;
            }
            set
            {
                Globals.IsChange = true;
                document = value;
                NotifyPropertyChanged("Document");
            }
        }
        /// <summary>
        /// Plain text pulled from the flow-document markup in Document; the markup is parsed again
        /// on every read and nothing is cached.
        /// </summary>
        public string DocumentText
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                bool f = true;
                // Null or empty markup yields an empty string before any parsing; malformed markup
                // makes Load throw an XmlException to the caller.
                if (string.IsNullOrEmpty(Document))
                    return string.Empty;
                XmlDocument doc2 = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities named
                // in the markup.
                doc2.XmlResolver = null;
                using (StringReader sr = new StringReader(Document))
                {
                    using (XmlReader xr = XmlReader.Create(sr))
                    {
                        doc2.Load(xr);
                    }
                }
                if (doc2.DocumentElement == null)
                    return string.Empty;
                // Only direct children of the root are visited, so a Paragraph nested inside
                // another block element contributes no text.
                foreach (XmlNode b in doc2.DocumentElement.ChildNodes)
                {
                    // Non-element nodes and property-element names containing a dot are skipped
                    // without adding a separator.
                    if (b.NodeType != XmlNodeType.Element || b.LocalName.IndexOf('.') >= 0)
                        continue;
                    // The separator goes before every counted element except the first, and
                    // non-Paragraph elements still count. A root holding Paragraph, List,
                    // Paragraph gives text1, two line breaks, then text2, because the List adds a
                    // line but no text.
                    if (f) f = false;
                    else sb.AppendLine();
                    if (b.LocalName == "Paragraph")
                    {
                        foreach (XmlNode i in b.ChildNodes)
                        {
                            if (i.NodeType == XmlNodeType.Text || i.NodeType == XmlNodeType.CDATA)
                            {
                                sb.Append(i.Value);
                            }
                            else if (i.NodeType == XmlNodeType.Element && i.LocalName == "Run")
                            {
                                // A Run's Text attribute wins over its inner text, so a Run with
                                // Text ab and inner text cd contributes ab. Other inline elements,
                                // such as Bold or Span, are ignored along with their content.
                                XmlAttribute textAttribute = i.Attributes != null ? i.Attributes["Text"] : null;
                                sb.Append(textAttribute != null ? textAttribute.Value : i.InnerText);
                            }
                            else if (i.NodeType == XmlNodeType.Element && i.LocalName == "LineBreak")
                            {
                                sb.AppendLine();
                            }
                        }
                    }
                }

                return sb.ToString();
            }
        }
        bool isValidate = true;
        public bool IsValidate
        {
            get
            {
                return isValidate;
            }
            set
            {
                isValidate = value;
                NotifyPropertyChanged("IsValidate");
            }
        }

        int evaluateType;
        public int EvaluateType
        {
            get
            {
                return evaluateType;
            }
            set
            {
                evaluateType = value;
                NotifyPropertyChanged("EvaluateType");
            }
        }

        /// <summary>
        /// Implemented by each concrete item type; GetMyItem returns an IItem and FillMyItem
        /// returns nothing, and neither is called in this class.
        /// </summary>
        public abstract IItem GetMyItem(int count, string bingName, int evaluateType);
        public abstract void FillMyItem(int count, string bingName, int evaluateType);
        public void EditDown()
        {

        }
        /// <summary>
        /// Starts a shell-executed process with URLImage as the file name, so the operating system
        /// opens the image with the program associated with its type and passes the Arguments
        /// string along. Any failure, such as a null or missing path, is logged to the Error logger
        /// and not rethrown.
        /// </summary>
        public virtual void OpenImage()
        {
            try
            {
                Process p = new Process
                {
                    StartInfo =
                    {
                        FileName = URLImage,
                        Arguments = string.Format("rundll32.exe {0}", Globals.windowPath + @"\system32\shimgvw.dll"),
                        UseShellExecute = true
                    }
                };
                p.Start();
            }
            catch (Exception e)
            {
                LogManager.GetLogger("Error").Error(e.Message, e);
            }

        }
        /// <summary>
        /// The base version adds no answer itself. With 6 or more answers it returns at once, with
        /// 1 to 5 it re-enables Down on the current last answer, and with none it does nothing.
        /// </summary>
        public virtual void AddItem()
        {
            int count = MyAnswer.Count;
            if (count > 0)
            {
                if (count >= 6)
                {
                    return;
                }
                else
                {
                    MyAnswer[count - 1].DownIsEnabled = true;
                }
            }
        }
        /// <summary>
        /// 编辑组名
        /// </summary>
        public virtual void EditGroupName(int count)
        {
            // Rebuilds the display name from prefix and number, so sortString Q with count 3 gives
            // BingName Q3; Del, Up and Down call this after changing Sort.
            SortInfo.BingName = SortInfo.sortString + count;
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Del()
        {
            // Does nothing unless the shared view model and its page view model both exist; any
            // exception is logged to the Error logger and swallowed.
            try
            {
                if (Evaluate.Globals.evaluateViewModel != null&&Evaluate.Globals .evaluateViewModel .pageViewModel!=null)
                {
                    // Renumbering is skipped when Sort equals Count. Otherwise, before the
                    // removal, every entry from list index Sort to the end gets Sort set to its
                    // current index and its name rebuilt. With five items and Sort 2, the entries
                    // at indexes 2, 3 and 4 get Sort 2, 3 and 4, so each entry numbered one above
                    // its index moves down by one.
                    if (SortInfo.Sort != Evaluate.Globals.evaluateViewModel.pageViewModel.Items.Count)
                    {
                        var index = SortInfo.Sort;
                        var q = Evaluate.Globals.evaluateViewModel.pageViewModel.Items;
                        for (int i = index; i < q.Count; i++)
                        {
                            if (i == 1)
                            {
                                q[i].UpIsEnabled = false;
                            }
                            q[i].EditGroupName(i);
                            q[i].SortInfo.Sort = i;
                        }
                    }
                    Evaluate.Globals.evaluateViewModel.pageViewModel.Items.Remove(this);
                    // The page score is recomputed from scratch after the removal, as the sum of
                    // Score over items whose ItemType is 0, 1 or 2. Remaining scores of 5 for type
                    // 0, 10 for type 2 and 5 for type 4 give 15.
                    var sum = Evaluate.Globals.evaluateViewModel.pageViewModel.Items.Where(m => (m.ItemType == 0 || m.ItemType == 1 || m.ItemType == 2)).Sum(x => x.Score);
                    Evaluate.Globals.evaluateViewModel.pageViewModel.Score = sum;
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger("Error").Error(e.Message, e);
            }
        }
        /// <summary>
        /// 向上
        /// </summary>
        public void Up()
        {
            try
            {
                if (Evaluate.Globals.evaluateViewModel != null && Evaluate.Globals .evaluateViewModel .pageViewModel!=null)
                {
                    var count = Evaluate.Globals.evaluateViewModel.pageViewModel.Items.Count;
                    // Order is taken as this item's index in Items, and the swap partner is the
                    // item just above it. At Order 0 the partner index is -1, so the indexer
                    // throws before anything changes and the exception is only logged.
                    int currentIndex = SortInfo.Order;
                    int lastIndex = currentIndex - 1;
                    var current = Evaluate.Globals.evaluateViewModel.pageViewModel.Items[currentIndex];
                    var last = Evaluate.Globals.evaluateViewModel.pageViewModel.Items[lastIndex];
                    // The two Orders are swapped and both items re-enabled first; the edge checks
                    // then disable Up on whichever item reaches index 0 and Down on the one
                    // reaching the last index. With 3 items and Order 1, this item becomes Order 0
                    // and loses Up, while its partner, now Order 1, keeps both.
                    current.SortInfo.Order = lastIndex;
                    last.SortInfo.Order = currentIndex;
                    current.UpIsEnabled = true;
                    current.DownIsEnabled = true;
                    last.UpIsEnabled = true;
                    last.DownIsEnabled = true;
                    if (current.SortInfo.Order == 0)
                    {
                        current.UpIsEnabled = false;
                    }
                    if (last.SortInfo.Order == count - 1)
                    {
                        last.DownIsEnabled = false;
                    }
                    // Sort numbers and names are exchanged only when neither item has ItemType 4
                    // or 5; otherwise the two change places in the list but keep their numbers.
                    if (last.ItemType != 4 && last.ItemType != 5 && current.ItemType != 4 && current.ItemType != 5)
                    {
                        int sort = current.SortInfo.Sort;
                        current.SortInfo.Sort = last.SortInfo.Sort;
                        last.SortInfo.Sort = sort;
                        last.EditGroupName(last.SortInfo.Sort);
                        current.EditGroupName(current.SortInfo.Sort);
                    }
                    // Assigning through the indexer replaces both slots in place, which raises
                    // replace notifications on the collection rather than a remove and an insert.
                    Evaluate.Globals.evaluateViewModel.pageViewModel.Items[currentIndex] = last;
                    Evaluate.Globals.evaluateViewModel.pageViewModel.Items[lastIndex] = current;
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger("Error").Error(e.Message, e);
            }

        }
        /// <summary>
        /// 向下
        /// </summary>
        public void Down()
        {
            try
            {
                if (Evaluate.Globals.evaluateViewModel != null && Evaluate.Globals .evaluateViewModel .pageViewModel!=null)
                {
                    var count = Evaluate.Globals.evaluateViewModel.pageViewModel.Items.Count;
                    // Mirrors Up, with the partner just below. On the last item, index Order + 1
                    // is out of range, so the indexer throws, the exception is logged, and
                    // everything stays unchanged.
                    int currentIndex = SortInfo.Order;
                    int lastIndex = currentIndex + 1;
                    var current = Evaluate.Globals.evaluateViewModel.pageViewModel.Items[currentIndex];
                    var last = Evaluate.Globals.evaluateViewModel.pageViewModel.Items[lastIndex];
                    current.SortInfo.Order = lastIndex;
                    last.SortInfo.Order = currentIndex;
                    current.UpIsEnabled = true;
                    current.DownIsEnabled = true;
                    last.UpIsEnabled = true;
                    last.DownIsEnabled = true;
                    if (current.SortInfo.Order == count - 1)
                    {
                        current.DownIsEnabled = false;
                    }
                    if (last.SortInfo.Order == 0)
                    {
                        last.UpIsEnabled = false;
                    }
                    if (last.ItemType != 4 && last.ItemType != 5 && current.ItemType != 4 && current.ItemType != 5)
                    {
                        int sort = current.SortInfo.Sort;
                        current.SortInfo.Sort = last.SortInfo.Sort;
                        last.SortInfo.Sort = sort;
                        last.EditGroupName(last.SortInfo.Sort);
                        current.EditGroupName(current.SortInfo.Sort);
                    }


                    Evaluate.Globals.evaluateViewModel.pageViewModel.Items[currentIndex] = last;
                    Evaluate.Globals.evaluateViewModel.pageViewModel.Items[lastIndex] = current;
                }
            }
            catch (Exception e)
            {
                LogManager.GetLogger("Error").Error(e.Message, e);
            }
        }
        /// <summary>
        /// Clears through the IContent property rather than the field, so the change is flagged and
        /// bound views refresh.
        /// </summary>
        public void ClearText()
        {
            IContent = "";
        }
        [NonSerialized]
        private System.Windows.Media.Imaging.BitmapImage _MyBitmapImage;
        public System.Windows.Media.Imaging.BitmapImage MyBitmapImage
        {
            get { return _MyBitmapImage; }
            set
            {
                _MyBitmapImage = value;
                NotifyPropertyChanged("MyBitmapImage");
            }
        }
        public void AddImage()
        {
            // A null result leaves the item unchanged. Otherwise the bitmap is displayed and its
            // Path is stored in URLImage, which also marks Globals.IsChange.
            var r = ImageBrushCommand.ImageUploadExecute();
            if (r != null)
            {
                ImageHandler image = new ImageHandler();
                MyBitmapImage = r.image;
                URLImage = r.Path;
            }
        }

        public void SetValue(string path)
        {
            cubeQuestionModel.Url = path;
        }
        /// <summary>
        /// Clears both the stored path and the displayed bitmap; clearing the path also drops
        /// ImageFileName. An item of ItemType 5 is then removed from the page's Items outright,
        /// without the renumbering or score update that Del performs.
        /// </summary>
        public void ShowImage()
        {
            URLImage = null;
            MyBitmapImage = null;
            if (ItemType == 5)
            {
                Evaluate.Globals.evaluateViewModel.pageViewModel.Items.Remove(this);
            }
        }
        /// <summary>
        /// Each command is created on first access and cached. The cache field is NonSerialized, so
        /// a deserialized item builds a fresh command wrapping its own method. The lambdas ignore
        /// the command parameter.
        /// </summary>
        [NonSerialized]
        private RelayCommand _ClearTextCommand;
        public ICommand ClearTextCommand
        {
            get
            {
                if (_ClearTextCommand == null)
                {
                    _ClearTextCommand =
                        new RelayCommand((param) =>
                        {
                            ClearText();
                        });
                }
                return _ClearTextCommand;
            }
        }
        [NonSerialized]
        private RelayCommand _AddImageCommand;
        public ICommand AddImageCommand
        {
            get
            {
                if (_AddImageCommand == null)
                {
                    _AddImageCommand =
                        new RelayCommand((param) =>
                        {
                            AddImage();
                        });
                }
                return _AddImageCommand;
            }
        }
        [NonSerialized]
        private RelayCommand _ImageShowCommand;
        public ICommand ImageShowCommand
        {
            get
            {
                if (_ImageShowCommand == null)
                {
                    _ImageShowCommand =
                        new RelayCommand((param) =>
                        {
                            ShowImage();
                        });
                }
                return _ImageShowCommand;
            }
        }

        [NonSerialized]
        private RelayCommand _DelItemCommand;
        public ICommand DelItemCommand
        {
            get
            {
                if (_DelItemCommand == null)
                {
                    _DelItemCommand =
                        new RelayCommand((param) =>
                        {
                            Del();
                        });
                }
                return _DelItemCommand;
            }
        }
        [NonSerialized]
        private RelayCommand _UpItemCommand;
        public ICommand UpItemCommand
        {
            get
            {
                if (_UpItemCommand == null)
                {
                    _UpItemCommand =
                        new RelayCommand((param) =>
                        {
                            Up();
                        });
                }
                return _UpItemCommand;
            }
        }
        [NonSerialized]
        private RelayCommand _DownItemCommand;
        public ICommand DownItemCommand
        {
            get
            {
                if (_DownItemCommand == null)
                {
                    _DownItemCommand =
                        new RelayCommand((param) =>
                        {
                            Down();
                        });
                }
                return _DownItemCommand;
            }
        }
        [NonSerialized]
        private RelayCommand _AddItemCommand;
        public ICommand AddItemCommand
        {
            get
            {
                if (_AddItemCommand == null)
                {
                    _AddItemCommand =
                        new RelayCommand((param) =>
                        {
                            AddItem();
                        });
                }
                return _AddItemCommand;
            }
        }
        [NonSerialized]
        private RelayCommand _openImageCommand;
        public ICommand OpenImageCommand
        {
            get
            {
                if (_openImageCommand == null)
                {
                    _openImageCommand =
                        new RelayCommand((param) =>
                        {
                            OpenImage();
                        });
                }
                return _openImageCommand;
            }
        }
        /// <summary>
        /// These visibility flags are serialized with the item. Apart from TextBoxVisibility and
        /// TextBlockVisibility, which the counting constructor sets, they start at Visible.
        /// </summary>
        private Visibility _textBoxVisibility;
        public Visibility TextBoxVisibility
        {
            get
            {
                return _textBoxVisibility;
            }
            set
            {
                _textBoxVisibility = value;
                NotifyPropertyChanged("TextBoxVisibility");
            }
        }
        private Visibility _textBlockVisibility;
        public Visibility TextBlockVisibility
        {
            get
            {
                return _textBlockVisibility;
            }
            set
            {
                _textBlockVisibility = value;
                NotifyPropertyChanged("TextBlockVisibility");
            }
        }
        private Visibility _textVisibility;
        public Visibility TextVisibility
        {
            get
            {
                return _textVisibility;
            }
            set
            {
                _textVisibility = value;
                NotifyPropertyChanged("TextVisibility");
            }
        }
        private Visibility _textEditorVisibility;
        public Visibility TextEditorVisibility
        {
            get
            {
                return _textEditorVisibility;
            }
            set
            {
                _textEditorVisibility = value;
                NotifyPropertyChanged("TextEditorVisibility");
            }
        }
        private Visibility _addImageVisibility;
        public Visibility AddImageVisibility
        {
            get
            {
                return _addImageVisibility;
            }
            set
            {
                _addImageVisibility = value;
                NotifyPropertyChanged("AddImageVisibility");
            }
        }
        private Visibility _scoreButtonVisibility;

        public Visibility ScoreButtonVisibility
        {
            get { return _scoreButtonVisibility; }
            set
            {
                _scoreButtonVisibility = value;
                NotifyPropertyChanged("ScoreButtonVisibility");
            }
        }
        private Visibility _numberTextVisibility;

        public Visibility NumberTextVisibility
        {
            get { return _numberTextVisibility; }
            set
            {
                _numberTextVisibility = value;
                NotifyPropertyChanged("NumberTextVisibility");
            }
        }

        /// <summary>
        /// Defaults to 650; setting it notifies bindings but does not mark Globals.IsChange.
        /// </summary>
        private double width=650;

        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                NotifyPropertyChanged("Width");
            }
        }


    }
}
