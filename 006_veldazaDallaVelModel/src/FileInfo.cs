using System;
using System.Collections.ObjectModel;
using System.Windows;
using ssk.Model;
using veldaza.DallaVel.Model.WebModel;

namespace veldaza.DallaVel.Model
{
    /// <summary>
    /// A file or folder as the teacher client's lists and trees show it: the platform's record
    /// (BaseModel), its kind and type, the local copy, the folder's children, and the row's
    /// selection. What a row shows as it changes (name, local copy, selection) raises a change notice.
    /// </summary>
    [Serializable]
    public class FileInfo : abstractBaseInfo
    {
        private string name;
        private string localPath;
        private bool isChecked;
        private Visibility isCheckedVisibility = Visibility.Collapsed;

        /// <summary>The record's id (BaseModel), 0 without a record.</summary>
        public int Id
        {
            get { return BaseModel == null ? 0 : BaseModel.Id; }
        }

        /// <summary>The record's name (BaseModel), which a rename writes and sends back.</summary>
        public string Name
        {
            get { return BaseModel == null ? name : BaseModel.Name; }
            set
            {
                name = value;
                if (BaseModel != null)
                    BaseModel.Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>The extension of a file, with its dot (the record's FileType).</summary>
        public string Extend
        {
            get { return BaseModel == null ? null : BaseModel.FileType; }
        }

        public string HashCode { get; set; }

        /// <summary>The record's address in object storage.</summary>
        public string Url
        {
            get { return BaseModel == null ? null : BaseModel.Url; }
        }

        public string LocalPath
        {
            get { return localPath; }
            set { localPath = value; NotifyPropertyChanged("LocalPath"); }
        }

        public FileEnum FileEnum { get; set; }

        public FileTypeEnum FileTypeEnum { get; set; }

        public CubeResourceModel BaseModel { get; set; }

        /// <summary>The key of the parent folder's entry.</summary>
        public string ParentKey { get; set; }

        /// <summary>What the screen that made the entry keeps with it.</summary>
        public object Tag { get; set; }

        public ObservableCollection<FileInfo> Children { get; set; } = new ObservableCollection<FileInfo>();

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; NotifyPropertyChanged("IsChecked"); }
        }

        /// <summary>Whether the row shows its check box.</summary>
        public Visibility IsCheckedVisibility
        {
            get { return isCheckedVisibility; }
            set { isCheckedVisibility = value; NotifyPropertyChanged("IsCheckedVisibility"); }
        }
    }
}
