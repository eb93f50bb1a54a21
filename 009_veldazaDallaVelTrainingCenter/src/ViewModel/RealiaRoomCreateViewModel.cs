/*
 * Builds a new virtual training room from loose modules. The constructor lists the authorized
 * rooms from RealiaFolderCore and gathers every "File" item from VirtualRealiaViewModel's shared
 * list. The user picks a room (which fills RoomName) or types a name, then checks modules.
 * ComfirmCommand moves the checked modules into a new "Folder" item placed at the top of the
 * shared list and records a matching folder in RealiaFolderCore.Folders. IsEnabled turns false
 * after a successful confirm or a cancel, and ResetCommand rebuilds the candidates.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using veldaza.DallaVel.Core.Helper;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class RealiaRoomCreateViewModel : ViewModelBase
    {
        /// <summary>
        /// RealiaItemModels holds the same instances as the shared list, not copies. Checking a
        /// module here therefore sets IsChecked on the shared item itself.
        /// </summary>
        public RealiaRoomCreateViewModel()
        {
            //初始化 属于该院校的被系统授权的实训室
            VirtualRooms.Clear();
            foreach (var item in RealiaFolderCore.Instance.GetVirtualRooms())
            {
                // Every room starts unchecked, and its Id is carried along with its name.
                VirtualRooms.Add(new ConditionItem { ListName = item.Name, IsChecked = false, GroupName = "实训室",Id = item.Id });
            }
            RealiaItemModels.Clear();
            //初始化未加入任何实训室的教具模块
            foreach (var item in VirtualRealiaViewModel.Instance.RealiaItemModels)
            {
                // Only top-level "File" items are candidates; existing "Folder" entries, which are
                // rooms, are skipped.
                if (item.RealiaType == "File")
                {
                    RealiaItemModels.Add(item);
                }
            }

        }

        #region Property
        bool isEnabled = true;

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        ObservableCollection<RealiaItemModel> realiaItemModels = new ObservableCollection<RealiaItemModel>();

        /// <summary>
        /// 属于创建区域的教具模块
        /// </summary>
        public ObservableCollection<RealiaItemModel> RealiaItemModels
        {
            get
            {
                return realiaItemModels;
            }

            set
            {
                realiaItemModels = value;
                RaisePropertyChanged(() => RealiaItemModels);
            }
        }

        string roomName;
        public string RoomName
        {
            get
            {
                return roomName;
            }

            set
            {
                roomName = value;
                RaisePropertyChanged(() => RoomName);
            }
        }

        ConditionItem virtualRoom = new ConditionItem();
        /// <summary>
        /// 属于该院校的被系统授权的实训室
        /// </summary>
        public ConditionItem VirtualRoom
        {
            get
            {
                return virtualRoom;
            }

            set
            {
                virtualRoom = value;
                RaisePropertyChanged(() => VirtualRoom);
                // Picking a room copies its ListName into RoomName and overwrites any typed name.
                // The new value must not be null, since its ListName is read here.
                RoomName = VirtualRoom.ListName;
            }
        }
        ObservableCollection<ConditionItem> virtualRooms = new ObservableCollection<ConditionItem>();

        public ObservableCollection<ConditionItem> VirtualRooms
        {
            get
            {
                return virtualRooms;
            }

            set
            {
                virtualRooms = value;
                RaisePropertyChanged(() => VirtualRooms);
            }
        }
        #endregion

        #region Command
        RelayCommand _comfirmCommand;

        public RelayCommand ComfirmCommand
        {
            get
            {
                return _comfirmCommand ?? (_comfirmCommand = new RelayCommand(() =>
                {
                    try
                    {
                        // The name is checked first, then the module selection. Either failure
                        // shows a message and leaves every collection unchanged.
                        if (String.IsNullOrEmpty(RoomName))
                        {
                            JMessageBox.Show(false, "实训室名称不可为空。");
                            return;
                        }
                        // All returns true for an empty collection, so having no candidates at all
                        // also triggers this message.
                        if (RealiaItemModels.All(x => x.IsChecked == false))
                        {
                            JMessageBox.Show(false, "请选择加入实训室的教具模块。");
                            return;
                        }
                        // 1.创建一个新的文件夹，（FileId       FileCode，虚拟实训室名称 ）
                        // 2.往新创建的文件夹中添加被选中的文件
                        // 3.在虚拟实训室里面插入文件夹

                        var selectItem = RealiaItemModels.First(x => x.IsChecked);
                        // This query is lazy, and the foreach below walks it. Each item is tested
                        // before the loop clears its IsChecked, so every checked item is still
                        // visited.
                        var selectItems = RealiaItemModels.Where(x => x.IsChecked);
                        var realiaItemModel = new RealiaItemModel();
                        var folderModel = new RealiaFolderModel();

                        // The new folder reuses the FileId of the first checked module as both its
                        // item FileId and FolderId, unless a room already has that id (a module taken
                        // back out of the room it was first in): then it takes one below every room's.
                        realiaItemModel.FileId = folderModel.FolderId = RealiaFolderCore.Instance.Folders.Any(x => x.FolderId == selectItem.FileId)
                            ? Math.Min(0, RealiaFolderCore.Instance.Folders.Min(x => x.FolderId)) - 1 : selectItem.FileId;
                        // Example for the id chosen above: if the first checked FileId is 3 and
                        // the rooms hold ids 3 and -2, the folder gets Math.Min(0, -2) - 1 = -3.
                        // If the rooms hold only 3 and 7, it gets -1. The room name serves as both
                        // FileCode and FileName.
                        realiaItemModel.FileCode = RoomName;
                        realiaItemModel.RealiaType = "Folder";
                        realiaItemModel.BitImage = ImageHelper.GetUnityBitmapImage("Folder");
                        realiaItemModel.FileName = folderModel.FolderName = RoomName;
                        folderModel.VbList = new List<UserVbDes>();




                        // Each checked module leaves the shared top-level list, is unchecked, and
                        // goes under the folder item. Its UserVbDesItem is added to VbList in the
                        // same order as the folder's Items.
                        foreach (var model in selectItems)
                        {
                            VirtualRealiaViewModel.Instance.RealiaItemModels.Remove(model);
                            model.RealiaType = "File";
                            model.IsChecked = false;
                            realiaItemModel.Items.Add(model);
                            folderModel.VbList.Add(model.UserVbDesItem);
                        }
                       

                        // Index 0 puts the new room first in the shared list. This view model's
                        // RealiaItemModels still lists the moved modules until ResetCommand
                        // rebuilds it.
                        VirtualRealiaViewModel.Instance.RealiaItemModels.Insert(0,realiaItemModel);
                        RealiaFolderCore.Instance.Folders.Add(folderModel);

                        // This is reached only when the room was created without an exception.
                        IsEnabled = false;
                    }
                    catch (Exception)
                    {
                    }
                   
                }));
            }

            set
            {
                _comfirmCommand = value;
            }
        }
        RelayCommand _cancelCommand;

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    // Cancel changes no data; it only turns IsEnabled false.
                    IsEnabled = false;
                }));
            }

            set
            {
                _cancelCommand = value;
            }
        }
        RelayCommand _clearRoomNameCommand;

        public RelayCommand ClearRoomNameCommand
        {
            get
            {
                return _clearRoomNameCommand ?? (_clearRoomNameCommand = new RelayCommand(() =>
                {
                   RoomName = "";
                }));
            }

            set
            {
                _clearRoomNameCommand = value;
            }
        }

        RelayCommand _resetCommand;

        public RelayCommand ResetCommand
        {
            get
            {
                // Rebuilds the candidates from the shared list, which no longer holds moved
                // modules at top level. Unchecking each candidate also unchecks the shared
                // instance. The name is cleared, but the VirtualRoom selection is kept.
                return _resetCommand ?? (_resetCommand = new RelayCommand(() =>
                {
                    RealiaItemModels.Clear();
                    foreach (var item in VirtualRealiaViewModel.Instance.RealiaItemModels)
                    {
                        if (item.RealiaType == "File")
                        {
                            item.IsChecked = false;
                            RealiaItemModels.Add(item);
                        }
                    }
                    RoomName = string.Empty;
                }));
            }

            set
            {
                _resetCommand = value;
            }
        }
        #endregion


    }
}
