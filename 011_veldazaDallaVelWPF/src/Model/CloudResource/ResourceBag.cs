/*
 * Models a set of radio-button options that choose a resource file type, where checking an option
 * hands its choice to a callback given at construction. RadioCls pairs a file-type value with an
 * extension string. ResourceBagRadioButtonsModel wraps one RadioCls with a display name, a group
 * name and a tag id. When IsChecked becomes true, the option passes either the extension string or
 * itself to the callback it holds, then raises the change notification.
 */
using ssk.Model;
using System;

namespace veldaza.DallaVel.WPF.Model.CloudResource
{
    /// <summary>
    /// Plain holder with no change notification, so edits to its members after binding are not
    /// pushed to a bound view.
    /// </summary>
    public class RadioCls
    {
        private veldaza.DallaVel.Model.FileTypeEnum _myTypeEnum;
        private string _Extend;
        public veldaza.DallaVel.Model.FileTypeEnum MyTypeEnum
        {
            get { return _myTypeEnum; }
            set
            {
                _myTypeEnum = value;

            }
        }
        public string Extend
        {
            get { return _Extend; }
            set
            {
                _Extend = value;
            }
        }
    }
    /// <summary>
    /// One selectable option; each of its public properties raises NotifyPropertyChanged with its
    /// own name when assigned.
    /// </summary>
    public class ResourceBagRadioButtonsModel : abstractBaseInfo
    {
        /// <summary>
        /// Each constructor fills at most one of these two callbacks. The parameterless constructor
        /// leaves both null, so checking such an option only raises the notification.
        /// </summary>
        Action<string> CheckedAction=null;
        Action<ResourceBagRadioButtonsModel> CheckedAction_school = null;
        private ResourceBagRadioButtonsModel _BagRadioButtonsSelectItem;
        public ResourceBagRadioButtonsModel BagRadioButtonsSelectItem
        {
            get { return _BagRadioButtonsSelectItem; }
            set
            {
                _BagRadioButtonsSelectItem = value;
                NotifyPropertyChanged("BagRadioButtonsSelectItem");
            }
        }
        private int _tagId;
        public int TagId
        {
            get { return _tagId; }
            set
            {
                _tagId = value;
                NotifyPropertyChanged("TagId");
            }
        }
        private string _myName;
        public string myName
        {
            get { return _myName; }
            set
            {
                _myName = value;
                NotifyPropertyChanged("myName");
            }
        }
        private RadioCls _myTypeEnum;
        public RadioCls MyTypeEnum
        {
            get { return _myTypeEnum; }
            set
            {
                _myTypeEnum = value;
                NotifyPropertyChanged("MyTypeEnum");


            }
        }
        private string _groupName;
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                _groupName = value;
                NotifyPropertyChanged("GroupName");
            }
        }
        /// <summary>
        /// Starts as false rather than null, so a new option reads as unchecked.
        /// </summary>
        private bool? _IsChecked=false;
        public bool? IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                // The callback runs on every assignment of true, even when the option is already
                // checked. It is skipped while MyTypeEnum is null, even for the callback that
                // takes the whole model. It runs before the IsChecked notification, so bound views
                // update only after the handler returns.
                if(_IsChecked==true && MyTypeEnum!=null)
                {
                    // If a string callback is present it wins, and the model callback is tried
                    // only when it is null.
                    if (CheckedAction != null)
                        CheckedAction(MyTypeEnum.Extend);
                    else
                    {
                        if (CheckedAction_school != null)
                            CheckedAction_school(this);
                    }
                }
                    
                NotifyPropertyChanged("IsChecked");
            }
        }
        public ResourceBagRadioButtonsModel()
        { }
        public ResourceBagRadioButtonsModel(Action<string> checkedAction = null)
        {
            this.CheckedAction = checkedAction;
        }
        public ResourceBagRadioButtonsModel(Action<ResourceBagRadioButtonsModel> checkedAction = null)
        {
            this.CheckedAction_school= checkedAction;
        }
        /// <summary>
        /// Returns the display name, so controls that render the item as text show myName, or
        /// nothing while it is null.
        /// </summary>
        public override string ToString()
        {
            return myName;
        }
    }
}
