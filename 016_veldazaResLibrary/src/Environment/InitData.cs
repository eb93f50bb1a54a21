/*
 * Loads a collection of FileModel entries from XmlClass.GetLocalVirtual, clears each entry's
 * Action_Res flag, and then keeps each entry's Order equal to its position whenever the collection
 * changes. Every property setter in both classes raises PropertyChanged, so bound views see edits.
 * FileModel is serializable, with its event field left out.
 */
namespace veldaza.ResLibrary.Environment
{
    using System;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization.Formatters.Soap;
    using System.Collections.Specialized;


    public class InitData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public InitData()
        {
            listFileModel = XmlClass.GetLocalVirtual();


            // Resetting the flags before subscribing changes only entry properties, not the
            // collection, so no renumbering happens here.
            foreach (FileModel fm in listFileModel)
            {
                fm.Action_Res = false;
            }
            // The handler is attached only to the collection loaded here; a collection assigned
            // later through the setter gets no renumbering.
            listFileModel.CollectionChanged += listFileModel_CollectionChanged;

        }

        /// <summary>
        /// Renumbers every entry after any change. Example: removing the entry at index 1 of three
        /// moves the former index 2 entry to Order 1. Each assignment raises
        /// PropertyChanged("Order"), even when the value is unchanged.
        /// </summary>
        void listFileModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<FileModel> collction = sender as ObservableCollection<FileModel>;

            for (int i = 0; i < collction.Count; i++)
            {
                collction[i].Order = i;
            }
        }



        /// <summary>
        /// The constructor replaces this initial empty collection.
        /// </summary>
        ObservableCollection<FileModel> _listFileModel = new ObservableCollection<FileModel>();
        public ObservableCollection<FileModel> listFileModel
        {
            get
            {
                return _listFileModel;
            }
            set
            {
                _listFileModel = value;
                OnPropertyChanged("listFileModel");

            }
        }
    }

    [Serializable]
    public class FileModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute targets the compiler-generated delegate field, so subscribers are not
        /// pulled into serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public FileModel()
        {
        }

        string _filePath;
        public string filePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
                OnPropertyChanged("filePath");
            }
        }
        bool _Exists;
        public bool Exists
        {
            get
            {
                return _Exists;
            }
            set
            {
                _Exists = value;
                OnPropertyChanged("Exists");
            }
        }

        string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("name");
            }
        }
        bool _Action_Res;
        public bool Action_Res
        {
            get
            {
                return _Action_Res;
            }
            set
            {
                _Action_Res = value;
                OnPropertyChanged("Action_Res");
            }
        }
        /// <summary>
        /// Set by InitData to the entry's index in its collection.
        /// </summary>
        int _Order;
        public int Order
        {
            get
            {
                return _Order;
            }
            set
            {
                _Order = value;
                OnPropertyChanged("Order");
            }
        }
    }
}
