namespace veldaza.DallaVel.Model
{
    using veldaza.DallaVel.Model.WebModel;
    using ssk.Model;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// One resource of the shared resource library as its list shows it: the server record, the
    /// local copy, the thumbnail and the commands of its menu. What changes while the row is
    /// shown (download state, local file, thumbnail, name, selection) raises a change notice.
    /// </summary>
    public class ResInfo : abstractBaseInfo
    {
        public ResInfo()
        {
        }

        public ResInfo(GetVECResourcesModel model)
        {
            Fill(model);
            Hash = model.Hash;
        }

        /// <summary>
        /// Takes the record's id, name, extension (Type), file and thumbnail addresses; the local
        /// name is the name plus the extension.
        /// </summary>
        public void Fill(VECResourcesPageModel model)
        {
            MyResourcesModel = model;
            Id = model.Id;
            Name = model.Name;
            Extend = model.Type;
            URL = model.HttpPath;
            ImageUrl = model.PicturePath;
            LocalName = model.Name + model.Type;
        }

        public VECResourcesPageModel MyResourcesModel { get; set; }
        public int Id { get; set; }
        public string Extend { get; set; }
        public string URL { get; set; }
        public string Hash { get; set; }
        public string ImageUrl { get; set; }
        public bool IsMyRes { get; set; }
        public bool IsPublic { get; set; }
        public int ClickCount { get; set; }

        private string _Name;
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

        private string _LocalName;
        public string LocalName { get { return _LocalName; } set { _LocalName = value; NotifyPropertyChanged("LocalName"); } }

        private string _LocalPath;
        public string LocalPath { get { return _LocalPath; } set { _LocalPath = value; NotifyPropertyChanged("LocalPath"); } }

        private bool _Downloaded;
        public bool Downloaded { get { return _Downloaded; } set { _Downloaded = value; NotifyPropertyChanged("Downloaded"); } }

        private bool _IsVisRing;
        /// <summary>
        /// Shows the busy ring while the resource downloads.
        /// </summary>
        public bool IsVisRing { get { return _IsVisRing; } set { _IsVisRing = value; NotifyPropertyChanged("IsVisRing"); } }

        private bool _IsChecked;
        public bool IsChecked { get { return _IsChecked; } set { _IsChecked = value; NotifyPropertyChanged("IsChecked"); } }

        private BitmapImage _ImageBit;
        public BitmapImage ImageBit { get { return _ImageBit; } set { _ImageBit = value; NotifyPropertyChanged("ImageBit"); } }

        public ICommand OpenCommand { get; set; }
        public ICommand DownLoadCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public ICommand OpenFolderCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand UpdateCommand { get; set; }
    }
}
