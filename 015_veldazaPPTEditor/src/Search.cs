/*
 * Holds data types for resource search. SearchParam carries the query text, filters and paging as
 * plain public fields. VECMajorsModel is a bindable tree node whose setters raise change
 * notifications through NotifyPropertyChanged from BaseInfo.
 */
using veldaza.ResLibrary;
using veldaza.ResLibrary.Control;
using veldaza.ResLibrary.Model;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.PPTEditor
{
    public class SearchParam
    {
        public string keyWord;
        public string resType;
        public string majorid;
        public string majorid2;
        public int enterpriseId;
        public int pageIndex;
        public int pageSize;
        public bool isPublic;
    }

    public class VECMajorsModel : BaseInfo
    {
        /// <summary>
        /// Starts as an empty collection so a new node has no children rather than null.
        /// </summary>
        private ObservableCollection<VECMajorsModel> children = new ObservableCollection<VECMajorsModel>();

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }

        private int enterpriseId;
        public int EnterpriseId
        {
            get { return enterpriseId; }
            set { enterpriseId = value; NotifyPropertyChanged("EnterpriseId"); }
        }

        /// <summary>
        /// Nullable, so a node can have no publish state at all.
        /// </summary>
        private bool? isPublish;
        public bool? IsPublish
        {
            get { return isPublish; }
            set { isPublish = value; NotifyPropertyChanged("IsPublish"); }
        }

        public ObservableCollection<VECMajorsModel> Children
        {
            get { return children; }
            // Replacing the whole collection raises a Children notification so bound views pick up
            // the new list.
            set { children = value; NotifyPropertyChanged("Children"); }
        }

        private int parentId;
        public int ParentId
        {
            get { return parentId; }
            set { parentId = value; NotifyPropertyChanged("ParentId"); }
        }
    }
}
