/*
 * Wraps a VECMajorModel as one node of a major tree that WPF can bind to, with child nodes in
 * MajorInfoList, a resource list and UI state such as expansion, selection and visibility. Each
 * property with a setter stores its value and then calls the inherited NotifyPropertyChanged with
 * its own name, except the command property, which is a plain auto-property. Id and ParentId are
 * copied from the wrapped model when the node is built, while MajorName reads and writes the
 * model's Name directly.
 */
namespace veldaza.DallaVel.Model
{
    using veldaza.DallaVel.Model.WebModel;
    using ssk.Model;
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;

    [Serializable]
    public class MajorInfo : abstractBaseInfo
    {
        private int _MajorType;

        /// <summary>
        /// Leaves MyMajorModel null, so MajorName and ToString give an empty string until a model
        /// is assigned.
        /// </summary>
        public MajorInfo()
        {
        }

        public int MajorType
        {
            get
            {
                return this._MajorType;
            }
            set
            {
                this._MajorType = value;
                base.NotifyPropertyChanged("MajorType");
            }
        }

        /// <summary>
        /// The model is stored in the backing field, so no MyMajorModel notification is raised,
        /// while MajorType, ParentId and Id go through their setters and do notify. Ids are copied
        /// once, so later changes to the model's Id or ParentId are not reflected here. A null
        /// model fails with a NullReferenceException when ParentId is read.
        /// </summary>
        public MajorInfo(VECMajorModel vecMajorModel, int type)
        {
            this._myMajorModel = vecMajorModel;
            this.MajorType = type;
            this.ParentId = vecMajorModel.ParentId;
            this.Id = vecMajorModel.Id;
        }

        public override string ToString()
        {
            return this.MajorName;
        }

        private VECMajorModel _myMajorModel { get; set; }
        public VECMajorModel MyMajorModel
        {
            get
            {
                return this._myMajorModel;
            }
            set
            {
                this._myMajorModel = value;
                base.NotifyPropertyChanged("MyMajorModel");
            }
        }

        /// <summary>
        /// Starts null, unlike MajorInfoList, so readers must check it before use.
        /// </summary>
        private ObservableCollection<ResInfo> _ResList{ get; set; }
        public ObservableCollection<ResInfo> ResList
        {
            get
            {
                return this._ResList;
            }
            set
            {
                this._ResList = value;
                base.NotifyPropertyChanged("ResList");
            }
        }


        private int _Level;
        public int Level
        {
            get
            {
                return this._Level;
            }
            set
            {
                this._Level = value;
                base.NotifyPropertyChanged("Level");
            }
        }

        /// <summary>
        /// Starts as an empty collection, so children can be added at once unless the setter later
        /// replaces it with null.
        /// </summary>
        private ObservableCollection<MajorInfo> _MajorInfoList = new ObservableCollection<MajorInfo>();
        public ObservableCollection<MajorInfo> MajorInfoList
        {
            get
            {
                return this._MajorInfoList;
            }
            set
            {
                this._MajorInfoList = value;
                base.NotifyPropertyChanged("MajorInfoList");
            }
        }
        private int _Id { get; set; }
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                this._Id = value;
                base.NotifyPropertyChanged("Id");
            }
        }

        private bool _isExpanded { get; set; }
        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }
            set
            {
                this._isExpanded = value;
                base.NotifyPropertyChanged("IsExpanded");
            }
        }

        private long _UpdateTime;
        public long UpdateTime
        {
            get
            {
                return this._UpdateTime;
            }
            set
            {
                this._UpdateTime = value;
                base.NotifyPropertyChanged("UpdateTime");
            }
        }

        /// <summary>
        /// Has no backing field of its own and goes through the wrapped model. The setter ignores
        /// null or empty values and does nothing when there is no model, but it always raises the
        /// notification. For example, setting "" on a model named "Math" still notifies, and
        /// bindings re-read "Math".
        /// </summary>
        public string MajorName
        {
            get
            {
                string m = "";
                if (MyMajorModel != null) {
                    m = MyMajorModel.Name;
                }
                return m;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (MyMajorModel != null) {
                        this.MyMajorModel.Name = value;
                    }
                }
                base.NotifyPropertyChanged("MajorName");
            }
        }

        private int _ParentId { get; set; }
        public int ParentId
        {
            get
            {
                return this._ParentId;
            }
            set
            {
                this._ParentId = value;
                base.NotifyPropertyChanged("ParentId");
            }
        }

        private int _EnterpriseId { get; set; }
        public int EnterpriseId
        {
            get
            {
                return this._EnterpriseId;
            }
            set
            {
                this._EnterpriseId = value;
                base.NotifyPropertyChanged("EnterpriseId");
            }
        }

        private MajorInfo _SelectItem;
        public MajorInfo SelectItem
        {
            get
            {
                return this._SelectItem;
            }
            set
            {
                this._SelectItem = value;
                base.NotifyPropertyChanged("SelectItem");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                base.NotifyPropertyChanged("IsSelected");
            }
        }

        public ICommand TreeViewItemOpenExpandelCommand { get; set; }

        /// <summary>
        /// Computed on every read. Id 0 gives Collapsed and any other Id gives Visible. The Id
        /// setter only raises "Id", so no change notice is sent for this property.
        /// </summary>
        public Visibility MajorMenuVisibility
        {
            get
            {
                if (Id == 0)
                {
                    return Visibility.Collapsed;
                }
                else {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility majorMenuVisibility;

        /// <summary>
        /// Backed by the public field majorButtonVisibility. Writing that field directly changes
        /// the value without any change notification.
        /// </summary>
        public Visibility MajorButtonVisibility
        {
            get
            {
                return this.majorButtonVisibility;
            }
            set
            {
                this.majorButtonVisibility = value;
                base.NotifyPropertyChanged("MajorButtonVisibility");
            }
        }

        public Visibility majorButtonVisibility;
	}
}
