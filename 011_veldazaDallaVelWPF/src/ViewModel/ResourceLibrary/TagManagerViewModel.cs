/*
 * Holds one tag in a tag type's tag list and sends its add, rename and delete requests through
 * VECTagServices. An item is either a saved tag, with an Id from the server and
 * TagButtonVisibility shown, or the add slot kept at the end of its type's TagModels, whose Name
 * is the text being typed. Each successful reply updates two lists together: the owning
 * TagTypeManagerViewModel.TagModels, and the VECTagModels list of the VECTagBindViewModel for the
 * same tag type in SchoolResourceViewModel.Instance. Renaming edits NewName, which
 * MouseLeftButtonUp copies from Name, so Name changes only after the server accepts the rename.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CloudResource;
using veldaza.Communication.Services;
using veldaza.UILibrary.Controls;
using veldaza.UILibrary.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    public class TagManagerViewModel : BaseViewModel
    {
        #region Model

        /// <summary>
        /// Server id of the tag, 0 for the add slot built by TagTypeManagerViewModel's add command;
        /// DeleteCommand and OkButtonToUpdateTagCommand send it, and it is matched against TagId in
        /// the bind list.
        /// </summary>
        public int Id { get; set; }
        public int MajorId { get; set; }
        /// <summary>
        /// Id of the owning tag type; it selects the VECTagBindViewModel whose Id equals it and is
        /// sent to AddVECTag when a new tag is created.
        /// </summary>
        public int TagTypeId { get; set; }
        /// <summary>
        /// Owning tag type whose TagModels holds this item; the commands remove from, insert into
        /// and check duplicates against that list, so it must be set before any command runs.
        /// </summary>
        public TagTypeManagerViewModel TagTypeViewModel { get; set; }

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
        /// <summary>
        /// Edit buffer for a rename: filled from Name when editing starts and copied back into Name
        /// only after UpdateVECTag reports an id above 0.
        /// </summary>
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
        private Visibility tagButtonVisibility;
        public Visibility TagButtonVisibility
        {
            get
            {
                return tagButtonVisibility;
            }
            set
            {
                tagButtonVisibility = value;
                RaisePropertyChanged("TagButtonVisibility");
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
                // When checking, SchoolResourceViewModel.Instance.SetAllUnChecked runs before the
                // field is stored, so this item's true value is written after that reset and is
                // not undone by it; setting false skips the reset.
                if (value)
                {
                    SchoolResourceViewModel.Instance.SetAllUnChecked();
                }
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

        private RelayCommand _deleteCommand = null;
        public RelayCommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand(param =>
                    {
                        // Expects the clicked RadioButton as the command parameter; it stays
                        // disabled while DeleteVECTag is pending so the same tag cannot be sent
                        // twice, and the dispatched reply re-enables it.
                        var rb = param as RadioButton;
                        rb.IsEnabled = false;
                        VECTagServices serve = new VECTagServices();
                        serve.DeleteVECTag(Id, id =>
                        {
                            // The reply is handled through Application.Current.Dispatcher.Invoke
                            // so the collections and the button are changed on the UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Only a result above 0 removes the tag. -1 means resources are
                                // still attached. Any other result changes nothing, and the button
                                // is re-enabled in every case.
                                if (id > 0)
                                {
                                    TagTypeViewModel.TagModels.Remove(this);
                                    // Finds the bind list for this tag type by TagTypeId, then the
                                    // entry whose TagId equals this Id, and removes it.
                                    var bag = SchoolResourceViewModel.Instance.VECTagBindViewModels.FirstOrDefault(x => x.Id == TagTypeId);
                                    var rbsm = bag.VECTagModels.FirstOrDefault(x => x.TagId == Id);
                                    bag.VECTagModels.Remove(rbsm);
                                    // Clears the list once a single entry is left. In lists built
                                    // by the add command that entry is the one from
                                    // CreateAllVECTag placed ahead of the first tag: [all, A, B]
                                    // minus B gives [all, A] and stays; minus A then leaves [all],
                                    // which is cleared, and the next add recreates it.
                                    if (bag.VECTagModels.Count == 1)
                                        bag.VECTagModels.RemoveAt(0);
                                }
                                else if (id == -1)
                                {
                                    CustomerMssageBox cm = new CustomerMssageBox(MessageEnum.Information, "当前标签下包含资源，无法删除");
                                    cm.Owner = Globals.mainWindowNew;
                                    cm.Title = "删除标签";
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

        #region 添加标签 RelayCommand

        private RelayCommand okButtonToAddTagCommand = null;
        public RelayCommand OkButtonToAddTagCommand
        {
            get
            {
                if (okButtonToAddTagCommand == null)
                {
                    // Runs on the add slot, whose Name is the typed text.
                    okButtonToAddTagCommand = new RelayCommand(param =>
                    {
                        // Blank or whitespace-only input is ignored without a message.
                        if (string.IsNullOrWhiteSpace(Name))
                            return;
                        // Duplicates are checked by trimmed name within this tag type only,
                        // skipping this item because the add slot's own Name is the typed text;
                        // for example " Math " clashes with an existing "Math".
                        var r = TagTypeViewModel.TagModels.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Name) && x.Name.Trim() == Name.Trim() && x != this);
                        if (r != null)
                        {
                            CustomerMssageBox c1 = new CustomerMssageBox(MessageEnum.Information, "标签名称重复，无法创建");
                            c1.Owner = Globals.mainWindowNew;
                            c1.Title = "添加标签";
                            c1.ShowDialog();
                            return;
                        }
                        VECTagServices serve = new VECTagServices();
                        // The service gets Name untrimmed; the callback receives the new id, and
                        // an id of 0 or less leaves everything as it was, with no message.
                        serve.AddVECTag(TagTypeId, Name, id =>
                        {
                            if (id > 0)
                            {
                                // The saved tag is built with the current Name before the slot's
                                // Name is cleared below, so it keeps the typed text.
                                TagManagerViewModel tagModel = new TagManagerViewModel
                                {
                                    Id = id,
                                    Name = Name,
                                    AddButtonVisibility = Visibility.Collapsed,
                                    TagButtonVisibility = Visibility.Visible,
                                    TagTypeViewModel = TagTypeViewModel,
                                    TagTypeId = TagTypeId,
                                };
                                // Resets the add slot to an empty, unchecked, non-editing state
                                // ready for the next name; these assignments run in the callback
                                // itself, not through the dispatcher.
                                IsChecked = false;
                                IsEdit = false;
                                Name = "";
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Inserts before the last position so the add slot stays at
                                    // the end: with [A, B, slot] (Count 3) the new tag goes to
                                    // index 2, giving [A, B, new, slot].
                                    TagTypeViewModel.TagModels.Insert(TagTypeViewModel.TagModels.Count - 1, tagModel);
                                    ResourceBagRadioButtonsModel tagBind = SchoolResourceViewModel.Instance.CreateTagBindViewModel(id, tagModel.Name, TagTypeId);
                                    VECTagBindViewModel bindModel = SchoolResourceViewModel.Instance.VECTagBindViewModels.FirstOrDefault(x => x.Id == TagTypeId);
                                    // An empty bind list first gets the entry from
                                    // CreateAllVECTag, so in lists built here that entry sits
                                    // ahead of the first tag; DeleteCommand relies on this when it
                                    // clears a lone remaining entry.
                                    if (bindModel.VECTagModels.Count == 0)
                                    {
                                        ResourceBagRadioButtonsModel r = SchoolResourceViewModel.Instance.CreateAllVECTag(TagTypeId);
                                        bindModel.VECTagModels.Add(r);
                                    }
                                    bindModel.VECTagModels.Add(tagBind);
                                });
                            }
                        }, Globals.OperationSystem, Globals.SoftVersion, "资源库管理", Name);
                    });
                }
                return okButtonToAddTagCommand;
            }
        }

        #endregion

        #region 修改标签 RelayCommand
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
                        // call; because of this, the duplicate search below cannot match this item
                        // itself.
                        if (Name.Trim() == NewName.Trim())
                        {
                            IsChecked = false;
                            IsEdit = false;
                            return;
                        }

                        // Looks for the trimmed new name among the tags of the same type.
                        var r = TagTypeViewModel.TagModels.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Name) && x.Name.Trim() == NewName.Trim());
                        if (r != null)
                        {
                            CustomerMssageBox c1 = new CustomerMssageBox(MessageEnum.Information, "标签名称重复，无法创建");
                            c1.Owner = Globals.mainWindowNew;
                            c1.Title = "更新标签";
                            c1.ShowDialog();
                            return;

                        }

                        VECTagServices serve = new VECTagServices();
                        // Sends NewName untrimmed. Name is replaced only when the returned id is
                        // above 0; otherwise the old Name stays and NewName is overwritten on the
                        // next edit.
                        serve.UpdateVECTag(Id, NewName, id =>
                        {
                            if (id > 0)
                            {
                                Name = NewName;
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Keeps the bind entry's myName in step with the new name,
                                    // finding it by TagTypeId and then by TagId.
                                    VECTagBindViewModel bag = SchoolResourceViewModel.Instance.VECTagBindViewModels.FirstOrDefault(x => x.Id == TagTypeId);
                                    ResourceBagRadioButtonsModel rbsm = bag.VECTagModels.FirstOrDefault(x => x.TagId == Id);
                                    rbsm.myName = Name;
                                });
                            }
                        }, Globals.OperationSystem, Globals.SoftVersion, "资源库管理", Name);
                        // These run right after UpdateVECTag is called, outside its callback, so
                        // the editor closes whatever the reply turns out to be.
                        IsChecked = false;
                        IsEdit = false;
                    });
                }
                return okButtonToUpdateTagCommand;
            }
        }
        #endregion

        private RelayCommand _canelCommand = null;
        /// <summary>
        /// Closes the editor without touching Name; the leftover NewName is overwritten by
        /// MouseLeftButtonUp on the next edit.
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


        private RelayCommand mouseLeftButtonUp = null;
        public RelayCommand MouseLeftButtonUp
        {
            get
            {
                if (mouseLeftButtonUp == null)
                {
                    mouseLeftButtonUp = new RelayCommand(param =>
                    {
                        // Resets selection through SetAllUnChecked first, then opens this tag's
                        // editor with NewName copied from the current Name.
                        SchoolResourceViewModel.Instance.SetAllUnChecked();
                        NewName = Name;
                        IsEdit = true;
                    });
                }
                return mouseLeftButtonUp;
            }
        }
        private void CloseLastTagEditState()
        {
            foreach (TagTypeManagerViewModel vm in SchoolResourceViewModel.Instance.TagTypeModels)
            {
                foreach (TagManagerViewModel tgvm in vm.TagModels)
                {
                    tgvm.IsEdit = false;
                }
            }
        }
    }
}
