/*
 * Backs a view that edits one training room: a RealiaItemModel that holds a name and child items.
 * The constructor copies the room's items into an observable list and marks each one read-only.
 * UpdateItemCommand switches between view and edit mode, applies the mode to every item and
 * changes the button label through the IsReadOnly setter. A new name is saved to both the room
 * model and the folder in RealiaFolderCore whose FolderId matches the room's FileId. Running an
 * item launches an executable, and removing items returns them to the shared
 * VirtualRealiaViewModel list, deleting the room when its last item goes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class RealiaRoomUpdateViewModel:ViewModelBase
    {
        /// <summary>
        /// The room being edited; the commands write to its FileName and Items and look up its
        /// folder by its FileId.
        /// </summary>
        RealiaItemModel realiaItem;

        /// <summary>
        /// Starts with the edit label because isReadOnly starts as true.
        /// </summary>
        string buttonName = "编辑实训室";
        /// <summary>
        /// 编辑名称
        /// </summary>
        public string ButtonName
        {
            get { return buttonName; }
            set
            {
                buttonName = value;
                RaisePropertyChanged(() => ButtonName);
            }
        }

        /// <summary>
        /// Set to false once a name has been saved, an item has been run or the room has been
        /// deleted; nothing here sets it back to true.
        /// </summary>
        bool isEnabled = true;
        /// <summary>
        /// 是否允许编辑房间名称
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        bool isReadOnly = true;
        /// <summary>
        /// 是否允许编辑实例
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
                // True shows the edit label, and false shows the cancel-edit label, so the button
                // always names the next mode.
                if (IsReadOnly) ButtonName = "编辑实训室";
                else ButtonName = "取消编辑";
            }
        }

        ObservableCollection<RealiaItemModel> realiaItemModels = new ObservableCollection<RealiaItemModel>();
        public ObservableCollection<RealiaItemModel> RealiaItemModels
        {
            get { return realiaItemModels; }
            set
            {
                realiaItemModels = value;
                RaisePropertyChanged(() => RealiaItemModels);
            }
        }

        string roomName;

        public string RoomName
        {
            get { return roomName; }
            set
            {
                roomName = value;
                RaisePropertyChanged(() => RoomName);
            }
        }

        public RealiaRoomUpdateViewModel(RealiaItemModel model)
        {
            realiaItem = model;
            RoomName = model.FileName;
            RealiaItemModels = new ObservableCollection<RealiaItemModel>();
            foreach (var item in model.Items)
            {
                // Every item starts read-only, which matches this view model's starting view mode.
                item.IsReadOnly = true;
                RealiaItemModels.Add(item);
            }
        }

        private RelayCommand _cancelCommand;
        /// <summary>
        /// 取消编辑
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                // Each get returns the command assigned through the setter if there is one;
                // otherwise it builds a new command.
                return _cancelCommand
                    ?? new RelayCommand(() =>
                    {
                        // An empty or null name is rejected with a message, and nothing is renamed
                        // or disabled.
                        if (string.IsNullOrEmpty(RoomName))
                        {
                            JMessageBox.Show(false, "实训室名称不可为空。");
                            return;
                        }
                        realiaItem.FileName = RoomName;
                        // If no folder has a FolderId equal to the room's FileId, only the room
                        // model gets the new name.
                        var res = RealiaFolderCore.Instance.Folders.FirstOrDefault(x => x.FolderId == realiaItem.FileId);
                        if (res != null)
                        {
                            res.FolderName = RoomName;
                        }

                        IsEnabled = false;
                    });
            }
            set { _cancelCommand = value; }
        }

        private RelayCommand<RealiaItemModel> _executeCommand;
        /// <summary>
        /// 执行
        /// </summary>
        public RelayCommand<RealiaItemModel> ExecuteCommand
        {
            get
            {
                return _executeCommand
                    ?? new RelayCommand<RealiaItemModel>(p =>
                    {
                        // Runs only in view mode; while the item can be edited, the click does
                        // nothing.
                        if (p.IsReadOnly)
                        {
                            // Unlike CancelCommand, an empty name is skipped without a message,
                            // and the launch still goes ahead.
                            if (!string.IsNullOrEmpty(RoomName))
                            {
                                realiaItem.FileName = RoomName;
                                var res = RealiaFolderCore.Instance.Folders.FirstOrDefault(x => x.FolderId == realiaItem.FileId);
                                if (res != null)
                                {
                                    res.FolderName = RoomName;
                                }
                            }
                            IsEnabled = false;

                            string folder = p.UserVbDesItem.vbCode;
                            string filename = p.UserVbDesItem.vbName;

                            // Example: a vbCode of "A" and a vbName of "B" give UserDataPath
                            // followed by "\Data\Download\A\B.exe".
                            string ExeFullPath = Path.Combine(Globals.UserDataPath + "\\Data\\Download\\", folder + "\\" + filename + ".exe");
                            UnitySocketCenter.Instance.StartUnity(ExeFullPath);

                            return;
                        }
                    });
            }
            set { _executeCommand = value; }
        }

        private RelayCommand<RealiaItemModel> _removeItemCommand;
        /// <summary>
        /// 删除实例
        /// </summary>
        public RelayCommand<RealiaItemModel> RemoveItemCommand
        {
            get
            {
                return _removeItemCommand
                    ?? new RelayCommand<RealiaItemModel>(p =>
                    {
                        if (p != null)
                        {
                            try
                            {
                                // Removing the only item leaves the room empty, so the room is
                                // dropped too: its folder is removed from RealiaFolderCore and its
                                // own entry from the shared list.
                                if (RealiaItemModels.Count == 1)
                                {
                                    RealiaItemModels.Remove(p);
                                    // In both branches, the removed item goes back to the shared
                                    // list in VirtualRealiaViewModel.
                                    VirtualRealiaViewModel.Instance.RealiaItemModels.Add(p);

                                    //删除文件夹
                                    var currentFolder = RealiaFolderCore.Instance.Folders.FirstOrDefault(x => x.FolderId == realiaItem.FileId);
                                    if (currentFolder != null)
                                    {
                                        RealiaFolderCore.Instance.Folders.Remove(currentFolder);
                                    }

                                    VirtualRealiaViewModel.Instance.RealiaItemModels.Remove(realiaItem);
                                    IsEnabled = false;
                                }
                                else
                                {
                                    // With other items left, the item is removed from three places
                                    // that must stay in step: this list, the room's Items and the
                                    // folder's VbList.
                                    RealiaItemModels.Remove(p);
                                    VirtualRealiaViewModel.Instance.RealiaItemModels.Add(p);
                                    realiaItem.Items.Remove(p);

                                    //修改数据模型
                                    var currentFolder = RealiaFolderCore.Instance.Folders.FirstOrDefault(x => x.FolderId == realiaItem.FileId);
                                    if (currentFolder != null)
                                    {
                                        currentFolder.VbList.Remove(p.UserVbDesItem);
                                    }
                                }

                            }
                            catch (Exception)
                            {

                            }
                        }
                    });
            }
            set { _removeItemCommand = value; }
        }

        private RelayCommand _updateItemCommand;
        /// <summary>
        /// 更新实训室
        /// </summary>
        public RelayCommand UpdateItemCommand
        {
            get
            {
                return _updateItemCommand
                    ?? new RelayCommand(() =>
                    {
                        // Flipping IsReadOnly also changes the button label through its setter;
                        // each item then gets the new mode, so the items and the view model agree.
                        IsReadOnly = !IsReadOnly;
                        RealiaItemModels.ToList().ForEach(x =>
                        {
                            x.IsReadOnly = IsReadOnly;
                        });
                    });
            }
            set { _updateItemCommand = value; }
        }
    }
}
