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

        public int Id { get; set; }

        public string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }

        /// <summary>The extension of a file, with its dot.</summary>
        public string Extend { get; set; }

        public string HashCode { get; set; }

        public string Url { get; set; }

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
