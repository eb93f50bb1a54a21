/*
 * Holds one tag type in SchoolResourceViewModel.Instance.TagTypeModels together with its tags, and
 * sends add, rename and delete requests for the type through VECTagServices. An instance with its
 * add button shown acts as an add slot whose Name is the typed text; when its add succeeds, that
 * same instance becomes the saved type, gets a tag add slot in TagModels, and a fresh empty type
 * slot is appended to TagTypeModels for the next type. Each success also updates the
 * VECTagBindViewModel with the same Id in SchoolResourceViewModel.Instance.VECTagBindViewModels,
 * so editor items and bind entries stay paired by tag type id.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CloudResource;
using veldaza.Communication.Services;
using veldaza.UILibrary.Controls;
using veldaza.UILibrary.Model;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    public class TagTypeManagerViewModel : BaseViewModel
    {
        #region Model

        /// <summary>
        /// Server id of the type: 0 on an add slot until AddTagType succeeds, then the returned id.
        /// It also keys the matching VECTagBindViewModel and is given as TagTypeId to the tag add
        /// slot created here.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Passed on to the tag add slot and the next type slot, and mapped through GetBaseVECMajor
        /// before AddTagType is sent.
        /// </summary>
        public int MajorId { get; set; }
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        private string newName;
        public string NewName
        {
            get
            {
                return newName;
            }
            set
            {
                newName = value;
                RaisePropertyChanged("NewName");
            }
        }
        private Visibility addButtonVisibility;
        public Visibility AddButtonVisibility
        {
            get
            {
                return addButtonVisibility;
            }
            set
            {
                addButtonVisibility = value;
                RaisePropertyChanged("AddButtonVisibility");
            }
        }
        /// <summary>
        /// Shown once the type is saved; collapsed on the fresh type slot appended after a
        /// successful add.
        /// </summary>
        private Visibility tagPanelVisibility;
        public Visibility TagPanelVisibility
        {
            get
            {
                return tagPanelVisibility;
            }
            set
            {
                tagPanelVisibility = value;
                RaisePropertyChanged("TagPanelVisibility");
            }
        }
        /// <summary>
        /// Tags of this type. After a successful add it holds the tag add slot created here, and
        /// TagManagerViewModel inserts saved tags ahead of that slot and removes deleted ones.
        /// </summary>
        private ObservableCollection<TagManagerViewModel> tagModels;
        public ObservableCollection<TagManagerViewModel> TagModels
        {
            get
            {
                return tagModels;
            }
            set
            {
                tagModels = value;
                RaisePropertyChanged("TagModels");
            }
        }
        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        private bool isEdit;
        public bool IsEdit
        {
            get
            {
                return isEdit;
            }
            set
            {
                isEdit = value;
                RaisePropertyChanged("IsEdit");
            }
        }
        #endregion

        #region 添加标签类型 RelayCommand

        private RelayCommand okButtonToAddTagCommand = null;
        public RelayCommand OkButtonToAddTagCommand
        {
            get
            {
                if (okButtonToAddTagCommand == null)
                {
                    okButtonToAddTagCommand = new RelayCommand(param =>
                    {
                        // Blank or whitespace-only input is ignored without a message.
                        if (string.IsNullOrWhiteSpace(Name))
                            return;

                        // Duplicates are checked by trimmed name across all types, skipping this
                        // instance because on the add slot its own Name is the typed text.
                        TagTypeManagerViewModel r = SchoolResourceViewModel.Instance.TagTypeModels.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Name) && x.Name.Trim() == Name.Trim() && x != this);
                        if (r != null)
                        {
                            CustomerMssageBox c1 = new CustomerMssageBox(MessageEnum.Information, "标签类型名称重复，无法创建");
                            c1.Owner = Globals.mainWindowNew;
                            c1.Title = "添加标签类型";
                            c1.ShowDialog();
                            return;
                        }

                        // The MajorId mapped by GetBaseVECMajor, together with the login user's
                        // EnterpriseId and the untrimmed Name, is what AddTagType receives.
                        int teacherMid = SchoolResourceViewModel.Instance.GetBaseVECMajor(MajorId);
                        VECTagServices serve = new VECTagServices();
                        serve.AddTagType(Name, teacherMid, Globals.LoginUserInfo.EnterpriseId, id =>
                        {
                            if (id > 0)
                            {
                                // Stores the server id on this instance, turning the add slot into
                                // the saved type before the lists change.
                                Id = id;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Gives the new type an empty tag add slot (Id 0, add button
                                    // shown, tag button hidden) tied back to this type, so tags
                                    // can be added at once.
                                    TagManagerViewModel tmvm = new TagManagerViewModel
                                    {
                                        Id = 0,
                                        TagTypeId = id,
                                        MajorId = MajorId,
                                        AddButtonVisibility = Visibility.Visible,
                                        TagButtonVisibility = Visibility.Collapsed,
                                        TagTypeViewModel = this,
                                    };
                                    TagModels.Add(tmvm);

                                    // Creates the bind entry for this type with an empty
                                    // VECTagModels list; TagManagerViewModel adds the
                                    // CreateAllVECTag entry to it when the first tag is saved.
                                    VECTagBindViewModel bagmodel = new VECTagBindViewModel
                                    {
                                        VECTagTypeName = Name,
                                        Id = id
                                    };
                                    bagmodel.VECTagModels = new ObservableCollection<ResourceBagRadioButtonsModel>();
                                    SchoolResourceViewModel.Instance.VECTagBindViewModels.Add(bagmodel);

                                    // Appends a new empty type slot built by CreateTagType with Id
                                    // 0 and a blank name, add button shown and tag panel hidden,
                                    // so there is again a place to enter the next type.
                                    TagTypeManagerViewModel ttvm = SchoolResourceViewModel.Instance.CreateTagType(0, "", MajorId);
                                    ttvm.AddButtonVisibility = Visibility.Visible;
                                    ttvm.TagPanelVisibility = Visibility.Collapsed;
                                    SchoolResourceViewModel.Instance.TagTypeModels.Add(ttvm);
                                });
                                // These run in the callback, not through the dispatcher, and
                                // switch this instance from add slot to saved type by showing its
                                // tag panel and hiding its add button.
                                TagPanelVisibility = Visibility.Visible;
                                AddButtonVisibility = Visibility.Collapsed;
                                IsChecked = false;
                            }
                            else
                            {
                                // An id of 0 or less shows an error box on the UI thread, and this
                                // instance stays an add slot with its typed Name.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    CustomerMssageBox cm = new CustomerMssageBox(MessageEnum.Error, "添加失败");
                                    cm.Owner = Globals.mainWindowNew;
                                    cm.Title = "添加标签类型";
                                    cm.ShowDialog();
                                });
                            }
                        }, Globals.OperationSystem, Globals.SoftVersion, "资源库管理", Name);

                        // Runs right after AddTagType is called, outside its callback, so the slot
                        // is unchecked whatever the reply.
                        IsChecked = false;
                    });
                }
                return okButtonToAddTagCommand;
            }
        }

        #endregion

        #region 取消标签类型 RelayCommand
        private RelayCommand _canelCommand = null;
        /// <summary>
        /// Leaves editing with no server call; Name is untouched and NewName is overwritten on the
        /// next edit.
        /// </summary>
        public RelayCommand CanelCommand
        {
            get
            {
                if (_canelCommand == null)
                {
                    _canelCommand = new RelayCommand(param =>
                    {
                        IsChecked = false;
                        IsEdit = false;
                    });
                }
                return _canelCommand;
            }
        }
        #endregion

        #region 删除标签类型 RelayCommand
        private RelayCommand _deleteCommand = null;
        public RelayCommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand(param =>
                    {
                        // Expects the clicked RadioButton as the parameter; it stays disabled
                        // until the dispatched reply re-enables it, so a second delete cannot be
                        // sent while one is pending.
                        var rb = param as RadioButton;
                        rb.IsEnabled = false;
                        VECTagServices serve = new VECTagServices();
                        serve.DeleteTagType(Id, id =>
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Only a result above 0 removes the type. -1 means child tags
                                // still exist. Any other result changes nothing, and the button is
                                // re-enabled in every case.
                                if (id > 0)
                                {
                                    // Removes this type from TagTypeModels and the bind entry with
                                    // the same Id, both on the UI thread through
                                    // Dispatcher.Invoke.
                                    SchoolResourceViewModel.Instance.TagTypeModels.Remove(this);
                                    var bagmode = SchoolResourceViewModel.Instance.VECTagBindViewModels.FirstOrDefault(x => x.Id == Id);
                                    SchoolResourceViewModel.Instance.VECTagBindViewModels.Remove(bagmode);
                                }
                                else if (id == -1)
                                {
                                    CustomerMssageBox cm = new CustomerMssageBox(MessageEnum.Information, "当前标签类型下包含子标签，无法删除");
                                    cm.Owner = Globals.mainWindowNew;
                                    cm.Title = "删除标签类型";
                                    cm.ShowDialog();
                                }
                                rb.IsEnabled = true;
                            });
                        }, Globals.OperationSystem, Globals.SoftVersion, "资源库管理", Name);
                    });
                }
                return _deleteCommand;
            }
        }
        #endregion

        #region 标签类型点击事件 RelayCommand
        private RelayCommand mouseLeftButtonUp = null;
        public RelayCommand MouseLeftButtonUp
        {
            get
            {
                if (mouseLeftButtonUp == null)
                {
                    mouseLeftButtonUp = new RelayCommand(param =>
                    {
                        // Clears selection with SetAllUnChecked, then starts editing with NewName
                        // as a copy of the current Name.
                        SchoolResourceViewModel.Instance.SetAllUnChecked();
                        NewName = Name;
                        IsEdit = true;
                    });
                }
                return mouseLeftButtonUp;
            }
        }
        #endregion

        #region 修改标签类型 RelayCommand
        private RelayCommand okButtonToUpdateTagCommand = null;
        public RelayCommand OkButtonToUpdateTagCommand
        {
            get
            {
                if (okButtonToUpdateTagCommand == null)
                {
                    okButtonToUpdateTagCommand = new RelayCommand(param =>
                    {
                        // Blank NewName is ignored and the editor stays open.
                        if (string.IsNullOrWhiteSpace(NewName))
                            return;

                        // An unchanged name after trimming just closes the editor with no server
                        // call.
                        if (Name.Trim() == NewName.Trim())
                        {
                            IsChecked = false;
                            IsEdit = false;
                            return;
                        }

                        // Rejects a name another type already uses, compared after trimming; this
                        // instance is skipped.
                        TagTypeManagerViewModel r = SchoolResourceViewModel.Instance.TagTypeModels.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Name) && x.Name.Trim() == NewName.Trim() && x != this);
                        if (r != null)
                        {
                            CustomerMssageBox c1 = new CustomerMssageBox(MessageEnum.Information, "标签类型名称重复，无法创建");
                            c1.Owner = Globals.mainWindowNew;
                            c1.Title = "添加标签类型";
                            c1.ShowDialog();
                            return;
                        }

                        VECTagServices serve = new VECTagServices();
                        // Sends NewName untrimmed. Only an id above 0 updates Name, after which
                        // the bind entry's VECTagTypeName is set on the UI thread so the bind list
                        // shows the same title; any other result leaves both names as they were,
                        // with no message.
                        serve.UpdateTagType(Id, NewName, id =>
                        {
                            if (id > 0)
                            {
                                Name = NewName;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    VECTagBindViewModel bagmodel = SchoolResourceViewModel.Instance.VECTagBindViewModels.FirstOrDefault(x => x.Id == Id);
                                    bagmodel.VECTagTypeName = Name;
                                });
                            }
                        }, Globals.OperationSystem, Globals.SoftVersion, "资源库管理", Name);
                        // Outside the callback, so the editor closes as soon as the request is
                        // sent, whatever the reply.
                        IsChecked = false;
                        IsEdit = false;
                    });
                }
                return okButtonToUpdateTagCommand;
            }
        }
        #endregion
    }
}
