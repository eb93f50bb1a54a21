/*
 * Keeps one shared list of realia entries for a WPF view: folders from RealiaFolderCore, each
 * holding its files, followed by completed downloads that no folder already holds. InitData
 * gathers the data on a background task, then fills the list on the UI dispatcher; AddItem and
 * RemoveItem keep the list in step afterwards. RealiaVisibility becomes Collapsed once the list
 * has entries and Visible again when it empties. The commands pass user actions on through the
 * MVVM Light Messenger or start a downloaded executable via UnitySocketCenter.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.Download;
using veldaza.DallaVel.Core.Helper;
using veldaza.DallaVel.Core.LocalData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class VirtualRealiaViewModel : ViewModelBase
    {
        /// <summary>
        /// Guards creation of the shared instance in Instance.
        /// </summary>
        private static readonly object locker = new object();
        private static VirtualRealiaViewModel realiaVM;
        /// <summary>
        /// Starts as Visible, the enum's default value, until an entry is added.
        /// </summary>
        private Visibility realiaVisibility;
        private RelayCommand<RealiaItemModel> _executeCommand;
        private RelayCommand _realiaRoomCreateCommand;
        private RelayCommand _shoppingButtonCommand;
        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Top-level entries: folder entries whose Items hold their files, and file entries whose
        /// Items stay empty; RemoveItem relies on that difference.
        /// </summary>
        private ObservableCollection<RealiaItemModel> realiaItemModels = new ObservableCollection<RealiaItemModel>();

        public VirtualRealiaViewModel()
        {
            // Must run before InitData, because InitData's background work posts to the UI through
            // DispatcherHelper, which uses the dispatcher captured here from the constructing
            // thread.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            InitData();
        }

        public static VirtualRealiaViewModel Instance
        {
            get
            {
                // The null check and the creation share one lock, so concurrent first reads still
                // get a single instance.
                lock (locker)
                {
                    if (realiaVM == null)
                    {
                        realiaVM = new VirtualRealiaViewModel();
                    }
                }
                return realiaVM;
            }
        }

        public Visibility RealiaVisibility
        {
            get
            {
                return realiaVisibility;
            }
            set
            {
                realiaVisibility = value;
                RaisePropertyChanged(() => RealiaVisibility);
            }
        }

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

        /// <summary>
        /// Looks up fileId among completed downloads and appends a file entry; an id with no match
        /// is ignored.
        /// </summary>
        public void AddItem(long fileId)
        {
            if (RealiaItemModels == null)
            {
                RealiaItemModels = new ObservableCollection<RealiaItemModel>();
            }
            var file = TaskManager.Instance.GetCompletedUserVbDes().FirstOrDefault(x => x.vbId == fileId);
            if (file == null)
                return;
            var realiaModel = new RealiaItemModel()
            {

                FileCode = file.vbCode,
                FileName = file.vbName,
                RealiaType = "File",
                BitImage = ImageHelper.GetUnityBitmapImage(file.vbThumbnail.Substring(file.vbThumbnail.LastIndexOf("/") + 1)),
                UserVbDesItem = file as UserVbDes,
            };
            RealiaItemModels.Add(realiaModel);
            // The Add just above makes the count at least 1, so the placeholder is hidden here.
            if (RealiaItemModels.Count>=1)
            {
                RealiaVisibility = Visibility.Collapsed;
            }
        }
        public void InitData()
        {
            // Reads completed downloads and folders off the UI thread, then adds every entry in
            // one dispatcher call, since a bound ObservableCollection must change on the UI
            // thread.
            Task.Factory.StartNew(()=> {
                var completedVbFiles = TaskManager.Instance.GetCompletedUserVbDes();
                if (completedVbFiles==null)
                {
                    return;
                }
                var realiafolders = RealiaFolderCore.Instance.Folders;
                // A lazy query; it is enumerated again for each completed file checked below.
                var folderVbs = realiafolders.SelectMany(x => x.VbList);
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(()=> {
                    foreach (var item in realiafolders)
                    {
                        var Item = new RealiaItemModel();
                        Item.FileId = item.FolderId;
                        Item.FileName = item.FolderName;
                        Item.RealiaType = "Folder";
                        Item.BitImage = ImageHelper.GetUnityBitmapImage("Folder");
                        foreach (var folderItem in item.VbList)
                        {
                            var vb = new RealiaItemModel
                            {
                                FileId = folderItem.vbId,
                                FileCode = folderItem.vbCode,
                                FileName = folderItem.vbName,
                                BitImage = ImageHelper.GetUnityBitmapImage(folderItem.vbThumbnail.Substring(folderItem.vbThumbnail.LastIndexOf("/") + 1)),
                                UserVbDesItem = folderItem,
                                RealiaType = "File",
                            };
                            Item.Items.Add(vb);
                        }
                        RealiaItemModels.Add(Item);
                    }
                    foreach (var item in completedVbFiles)
                    {
                        // Files already inside a folder are skipped, so each file appears either
                        // under its folder or at the top level.
                        if (folderVbs.All(x=>x.vbId!=item.vbId))
                        {
                            var realiaModel = new RealiaItemModel()
                            {
                                FileId = item.vbId,
                                FileCode = item.vbCode,
                                FileName = item.vbName,
                                BitImage = ImageHelper.GetUnityBitmapImage(item.vbThumbnail.Substring(item.vbThumbnail.LastIndexOf("/") + 1)),
                                UserVbDesItem = item as UserVbDes,
                                RealiaType = "File",
                            };
                            RealiaItemModels.Add(realiaModel);
                        }
                    }
                    if (RealiaItemModels.Count >= 1)
                    {
                        RealiaVisibility = Visibility.Collapsed;
                    }
                });
            });
        }

        public void RemoveItem(long fileId)
        {
            try
            {
                if (RealiaItemModels == null || RealiaItemModels.Count == 0)
                {
                    return ;
                }
                // Loose file entries are searched first; only if none matches are folder contents
                // searched.
                var Item = RealiaItemModels.Where(w => w.Items.Count == 0).FirstOrDefault(x => x.UserVbDesItem != null && x.UserVbDesItem.vbId == fileId);
                if (Item == null)
                {
                    // A snapshot list, because emptied folders are removed from RealiaItemModels
                    // inside this loop.
                    var folderItems = RealiaItemModels.Where(w => w.Items.Count > 0).ToList();
                    foreach (var folderItem in folderItems)
                    {
                        foreach (var vbItem in folderItem.Items)
                        {
                            if (vbItem.UserVbDesItem.vbId == fileId)
                            {
                                folderItem.Items.Remove(vbItem);
                                // Stopping right after Remove is required, since changing
                                // folderItem.Items while enumerating it would throw; only the
                                // first match in each folder is removed.
                                break;
                            }
                        }
                        // A folder whose last file was just removed disappears too, e.g. a folder
                        // holding one file with vbId 7 goes away on RemoveItem(7).
                        if (folderItem.Items.Count==0)
                        {
                            RealiaItemModels.Remove(folderItem);
                        }
                    }
                }
                else
                {
                    RealiaItemModels.Remove(Item);
                }
                if (RealiaItemModels.Count == 0)
                {
                    RealiaVisibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                logger.Error("移除下载列表错误" + e.Message);
            }
        }

        public RelayCommand<RealiaItemModel> ExecuteCommand
        {
            get
            {
                // Returns the command assigned through the setter; if none was assigned, each read
                // builds a new one.
                return _executeCommand
                    ?? new RelayCommand<RealiaItemModel>((p) =>
                    {
                        if (p.RealiaType == "Folder")
                        {
                            // Folder entries are not launched; the entry is sent under the
                            // "RealiaRoomUpdate" token for whichever listener handles it.
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(p, "RealiaRoomUpdate");
                            return;
                        }
                        else
                        {
                            var code = p.UserVbDesItem.vbCode;
                            var name = p.UserVbDesItem.vbName;
                            // Expected layout is UserDataPath\Data\Download\<vbCode>\<vbName>.exe.
                            string path = Path.Combine(Globals.UserDataPath + "\\Data\\Download\\", code, name + ".exe");
                            if (!File.Exists(path))
                            {
                                // Remove only searches the top-level list, so a file shown inside
                                // a folder stays listed.
                                RealiaItemModels.Remove(p);
                                return;
                            }
                            veldaza.DallaVel.TrainingCenter.Model.UnitySocketCenter.Instance.StartUnity(path);
                        }
                    });
            }
            set
            {
                _executeCommand = value;
            }
        }

        public RelayCommand RealiaRoomCreateCommand
        {
            get
            {
                return _realiaRoomCreateCommand
                    ?? new RelayCommand(() =>
                    {
                        // Sends this view model under the "RealiaRoomCreate" token; the room
                        // itself is created by the receiver.
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(this, "RealiaRoomCreate");
                    });
            }
            set
            {
                _realiaRoomCreateCommand = value;
            }
        }

        public RelayCommand ShoppingButtonCommand
        {
            get
            {
                return _shoppingButtonCommand
                    ?? new RelayCommand(() =>
                    {
                        // Sends the value 31 under the "MagicControl" token; its meaning lies with
                        // the receiver.
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<int>(31, "MagicControl");
                    });
            }
            set
            {
                _shoppingButtonCommand = value;
            }
        }
    }
}
