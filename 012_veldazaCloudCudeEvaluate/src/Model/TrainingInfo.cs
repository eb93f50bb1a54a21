/*
 * Holds one training item's editable data for binding: a plain title, a title as FlowDocument
 * XAML, score, sort order, image path, item type and a list of image keys. Setters raise change
 * notifications through the base class. The Title, MultiTitle, Score and ImageUrl setters also set
 * the shared Globals.IsChange flag. A command opens the image file through the shell and logs any
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using log4net;
using ssk.Model;

namespace veldaza.CloudCude.Evaluate.Model
{
    /// <summary>
    /// 培训
    /// </summary>
    [Serializable]
    public class TrainingInfo : abstractBaseInfo
    {
        private string _key;
        /// <summary>
        /// Starts as a new GUID string from the constructor, so each new instance gets its own key.
        /// The setter neither notifies nor sets the change flag.
        /// </summary>
        public override string Key
        {
            get
            {
                return this._key;
            }
            set
            {
                this._key = value;
            }
        }

        private string _title;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                // Set on every assignment, even when the value is unchanged, and before the
                // notification is raised.
                Globals.IsChange = true;
                this._title = value;
                this.NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Public field whose default is markup for a FlowDocument with one empty paragraph, the
        /// same XAML string form that MyRichTextBox.MyDocument parses.
        /// </summary>
        public String _MultiTitle = "<FlowDocument FontFamily=\"Microsoft YaHei, Lucida Sans Unicode, Verdana\" PagePadding=\"5,0,5,0\" AllowDrop=\"True\" NumberSubstitution.CultureSource=\"User\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                                    "<Paragraph /></FlowDocument>";
        /// <summary>
        /// 标题
        /// </summary>
        public string MultiTitle
        {
            get
            {
                return this._MultiTitle;
            }
            set
            {
                Globals.IsChange = true;
                this._MultiTitle = value;
                this.NotifyPropertyChanged("MultiTitle");
            }
        }

        private float _score;
        /// <summary>
        /// 最高分
        /// </summary>
        public float Score
        {
            get
            {
                return this._score;
            }
            set
            {
                Globals.IsChange = true;
                this._score = value;
                this.NotifyPropertyChanged("Score");
            }
        }
        /// <summary>
        /// Builds a new list on each read, so edits to a returned list are lost. The choices are 5,
        /// 10, 15 and 20.
        /// </summary>
        public static List<float> ScoreList
        {
            get { return new List<float>() { 5, 10, 15, 20 }; }
            
        }
        /// <summary>
        /// The item's id on the platform; 0 for an item made here.
        /// </summary>
        public int Id { get; set; }
        private int _sort;
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort
        {
            get
            {
                return this._sort;
            }
            // This setter and the ItemType setter do not set Globals.IsChange, so reordering alone
            // does not mark the data as changed.
            set
            {
                this._sort = value;
                this.NotifyPropertyChanged("Sort");
            }
        }

        private string _imageUrl;
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return this._imageUrl;
            }
            set
            {
                Globals.IsChange = true;
                this._imageUrl = value;
                this.NotifyPropertyChanged("ImageUrl");
            }
        }

        private TrainingItemType _itemType;

        public TrainingItemType ItemType
        {
            get { return _itemType; }
            set { this._itemType = value; this.NotifyPropertyChanged("ItemType"); }
        }
		
		/// <summary>
		/// Initialized inline, so it is not null on a newly constructed instance. Adding or
		/// removing entries does not set Globals.IsChange.
		/// </summary>
		public ObservableCollection<KeyValuePair<Guid, string>> ImageKeyList { get; set; } = new ObservableCollection<KeyValuePair<Guid, string>>();

        public TrainingInfo()
        {
            this._key = Guid.NewGuid().ToString();
        }

        #region 命令
        /// <summary>
        /// Excluded from serialization; after deserialization the field is null and the getter
        /// creates a new command on first use.
        /// </summary>
        [field: NonSerialized]
        private RelayCommand _openImageCommand;
        public System.Windows.Input.ICommand OpenImageCommand
        {
            get
            {
                if (_openImageCommand == null)
                {
                    // The lambda ignores the command parameter and calls the virtual OpenImage, so
                    // a subclass can change what opening does.
                    _openImageCommand = new RelayCommand((param) => this.OpenImage());
                }
                return _openImageCommand;
            }
        }
        public virtual void OpenImage()
        {
            try
            {
                Process myProcess = new Process();

                // With UseShellExecute set, the shell opens ImageUrl with the program associated
                // with its file type, and Arguments is handed to that program.
                myProcess.StartInfo.FileName = ImageUrl;
                myProcess.StartInfo.Arguments = "rundll32.exe " + Globals.windowPath + "\\system32\\shimgvw.dll";
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.Start();
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null or empty path, is written to the
                // "Error" logger and not rethrown.
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }
        #endregion
    }
}
