/*
 * Wraps an online package or local page resource for display in a resource list, routing Id and
 * Name to BaseModel1 or BaseModel2 according to FileEnum. It also keeps selection, rename-editing
 * and enabled state with change notifications. User gestures arrive as commands, and most of them
 * just raise the matching event with this resource as sender, leaving the work to the subscriber.
 * OpenCommand reads mouse events: it opens on double click, enters rename mode on a delayed single
 * click, or swaps tile icons for activity projects. CopyCommand puts a clone on the clipboard, and
 * QrCodeCommand1 saves a QR image of the media URL looked up for the resource.
 */
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Effects;
using veldaza.DallaVel.Model;
using System.Windows.Controls.Primitives;
using veldaza.Communication;
using ThoughtWorks.QRCode.Codec;

// ReSharper disable once CheckNamespace

namespace veldaza.DallaVel.WPF.Model
{
    [Serializable]
    public class ResourceModel : FileInfo
    {
        public event EventHandler EventOpenCommand = null;
        public event EventHandler EventNavigateCommand = null;
        public event EventHandler EventPasteCommand = null;
        public event EventHandler EventDelCommand = null;
        public event EventHandler EventDownloadCommand = null;
        public event EventHandler EventEditCommand = null;

        /// <summary>
        /// Both base models are created up front so Id and Name can be read or written for either
        /// FileEnum value without null checks; Children starts as an empty collection.
        /// </summary>
        public ResourceModel()
        {
            BaseModel1 = new VECResourcesPackageModel();
            BaseModel2 = new VECResourcesPageModel();
            Children = new ObservableCollection<ResourceModel>();
        }

        private bool _isDownloaded = false;
        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set { _isDownloaded = value; this.NotifyPropertyChanged("IsDownloaded"); }
        }

        /// <summary>
        /// The edit button is shown only for local resources; the value is computed on every read.
        /// </summary>
        public Visibility EditButtonVisibility
        {
            get
            {
                if (FileEnum == FileEnum.Local)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Backing store for Name when FileEnum is neither Online nor Local.
        /// </summary>
        private string _name;

        public VECResourcesPackageModel BaseModel1 { get; set; }
        public VECResourcesPageModel BaseModel2 { get; set; }

        private bool _isEditor = false;
        public bool IsEditor
        {
            get { return _isEditor; }
            set { _isEditor = value; this.NotifyPropertyChanged("IsEditor"); }
        }
        private bool _isSelected = false;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Deselecting an item that is being renamed ends rename mode, so an editor does
                // not stay open on an unselected item. FileListFolder is also notified so that
                // bindings tied to selection refresh.
                if (value != true && IsEditor == true)
                {
                    IsEditor = false;
                    this.NotifyPropertyChanged("IsEditor");
                }
                this.NotifyPropertyChanged("IsSelected");
                this.NotifyPropertyChanged("FileListFolder");
            }
        }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; this.NotifyPropertyChanged("IsEnabled"); }
        }

        public string Extend
        {
            get
            {
                // For this fixed hash value, the type is taken from BaseModel.FileType instead of
                // from the URL.
                if (HashCode == "d41d8cd98f00b204e9800998ecf8427e")
                {
                    return BaseModel.FileType;
                }
                // Otherwise the extension is the URL text from its last dot, with the dot
                // included: "files/intro.mp4" gives ".mp4", and a null, empty or dotless URL gives
                // "".
                if (string.IsNullOrEmpty(this.Url) || this.Url.LastIndexOf(".") < 0)
                    return "";
                return this.Url.Substring(this.Url.LastIndexOf("."));
            }
        }

        public string TileIcon { get; set; }
        public string TilePushIcon { get; set; }

        public string ListIcon { get; set; }

        public ICommand KeyDownCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>(
                    prop =>
                    {

                    }, prop => true);
            }
        }

        /// <summary>
        /// 资源Id
        /// </summary>
        public int Id
        {
            get
            {
                // Online items read the package model and Local items read the page model; any
                // other kind returns -1 here, and the setter ignores writes for it.
                switch (FileEnum)
                {
                    case FileEnum.Online:
                        return BaseModel1.Id;
                    case FileEnum.Local:
                        return BaseModel2.Id;
                }
                return -1;
            }
            set
            {
                switch (FileEnum)
                {
                    case FileEnum.Online:
                        BaseModel1.Id = value;
                        break;
                    case FileEnum.Local:
                        BaseModel2.Id = value;
                        break;
                }
            }
        }

        /// <summary>
        /// 资源名称
        /// </summary>
        public string Name
        {
            get
            {

                // Same routing as Id, except that other kinds fall back to the private _name field
                // instead of dropping the value.
                switch (FileEnum)
                {
                    case FileEnum.Online:
                        return BaseModel1.Name;
                    case FileEnum.Local:
                        return BaseModel2.Name;
                }
                return _name;
            }
            set
            {
                switch (FileEnum)
                {
                    case FileEnum.Online:
                        BaseModel1.Name = value;
                        break;
                    case FileEnum.Local:
                        BaseModel2.Name = value;
                        break;
                    default:
                        _name = value;
                        break;
                }
            }
        }

        public ObservableCollection<ResourceModel> Children { get; set; }

        /// <summary>
        /// Click count of the latest mouse event; OpenCommand's delayed task compares it to 1 to
        /// tell a lone click from the first half of a double click.
        /// </summary>
        private int _pressCount = 0;

        /// <summary>
        /// TileIcon saved on press, so the release can restore it after TilePushIcon has been
        /// shown.
        /// </summary>
        private string _oldTileIcon;

        /// <summary>
        /// 主项双击命令
        /// </summary>
        public ICommand OpenCommand
        {
            get
            {
                // A new command object is built on every read; the state shared between clicks
                // lives in the fields.
                return new DelegateCommand<ExCommandParameter>(
                    prop =>
                    {
                        // Without event data, the resource opens directly.
                        if (prop == null)
                        {
                            EventOpenCommand?.Invoke(this, new EventArgs());
                        }
                        else
                        {
                            var args = prop.EventArgs as MouseButtonEventArgs;

                            if (args != null)
                            {
                                switch (FileEnum)
                                {
                                    case FileEnum.Online:
                                    case FileEnum.Local:
                                        {
                                            // Recording ClickCount is what lets a double click
                                            // cancel a pending rename: the second click sets it to
                                            // 2 before the 500 ms task checks it.
                                            _pressCount = args.ClickCount;
                                            switch (args.ClickCount)
                                            {
                                                case 1:
                                                    // Example: a single click at 0 ms on the name of an
                                                    // item that is already selected starts this task. If
                                                    // no second click arrives by 500 ms, the item is
                                                    // still selected and the click came from a
                                                    // ControlEditor or TextBlock, rename mode starts.
                                                    // The item kind is checked again because it is read
                                                    // after the delay.
                                                    var dis = new Task(() =>
                                                    {
                                                        Thread.Sleep(500);
                                                        var stype = args.Source.GetType().Name;
                                                        //打开文件编辑
                                                        if (_pressCount == 1 && IsSelected == true
                                                                && (stype == "ControlEditor" || stype == "TextBlock")
                                                                && FileEnum != FileEnum.ActivitiProject)
                                                        {
                                                            IsEditor = true;
                                                        }
                                                    });

                                                    // The task runs only when the item was already
                                                    // selected at the moment of the click, so the click
                                                    // that first selects an item never starts renaming.
                                                    if (IsSelected == true) dis.Start();
                                                    break;
                                                case 2:
                                                    //开启资源
                                                    if (EventOpenCommand != null)
                                                        EventOpenCommand.Invoke(this, new EventArgs());
                                                    break;
                                            }
                                        }
                                        break;
                                    case FileEnum.ActivitiProject:
                                        // Activity projects give press feedback instead: the tile
                                        // shows TilePushIcon while the button is down, and the
                                        // item opens on release unless it is being renamed.
                                        switch (args.LeftButton)
                                        {
                                            case MouseButtonState.Pressed:
                                                _oldTileIcon = this.TileIcon;
                                                this.TileIcon = this.TilePushIcon;
                                                break;
                                            case MouseButtonState.Released:
                                                this.TileIcon = _oldTileIcon;
                                                //开启资源
                                                if (EventOpenCommand != null && IsEditor == false)
                                                    EventOpenCommand.Invoke(this, new EventArgs());
                                                break;
                                        }
                                        break;
                                }
                            }
                        }

                    }, prop => true);
            }
        }


        private RelayCommand _downloadCommand = null;

        /// <summary>
        /// 下载资源
        /// </summary>
        public ICommand DownloadCommand
        {
            get
            {
                // Created once and reused, unlike the commands that are rebuilt on every read.
                if (_downloadCommand == null)
                {
                    _downloadCommand = new RelayCommand(param =>
                    {
                        if (EventDownloadCommand != null)
                            EventDownloadCommand.Invoke(this, new EventArgs());
                    });
                }
                return _downloadCommand;
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>(
                    prop =>
                    {
                        // A clone built by CloneModel goes on the clipboard, not this instance.
                        ResourceModel cloneObj = GetModel(this);
                        Clipboard.SetDataObject(cloneObj);
                    }, prop => true);
            }
        }

        private ResourceModel GetModel(ResourceModel model)
        {
            ResourceModel cloneObj = ResourceModel.CloneModel(model);

            return cloneObj;

        }

        /// <summary>
        /// Builds a new ResourceModel from the source's fields; Children is not copied and stays
        /// the empty collection the constructor made. The order of the initializer matters:
        /// FileEnum is assigned before Name, so Name's setter writes to the copied base model of
        /// the right kind. The IsSelected setter can clear IsEditor when the source is unselected
        /// but editing, and assigning _isEditor, _isEnabled and _isSelected afterwards restores the
        /// source's exact values.
        /// </summary>
        public static ResourceModel CloneModel(ResourceModel model)
        {
            ResourceModel cloneObj = new ResourceModel() { BaseModel = model.BaseModel, BaseModel1 = model.BaseModel1, BaseModel2 = model.BaseModel2, TileIcon = model.TileIcon, FileEnum = model.FileEnum, FileTypeEnum = model.FileTypeEnum, IsEditor = model.IsEditor, IsEnabled = model.IsEnabled, IsSelected = model.IsSelected, LocalPath = model.LocalPath, Name = model.Name, ParentKey = model.ParentKey, _pressCount = model._pressCount, Tag = model.Tag, _isEditor = model._isEditor, _isEnabled = model._isEnabled, _isSelected = model._isSelected };
            return cloneObj;
        }


        /// <summary>
        /// 重命名资源
        /// </summary>
        public ICommand RenameCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>(
                       prop =>
                       {
                           // Setting false and then true raises two IsEditor notifications, so
                           // bindings see edit mode begin even when the item was already in it.
                           this.IsEditor = false;
                           this.IsEditor = true;
                       }, prop => true);
            }
        }


        /// <summary>
        /// 编辑资源
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>(
                      prop =>
                      {
                          // Raises EventEditCommand with this resource as sender; nothing happens
                          // when there is no subscriber. Paste and delete below follow the same
                          // pattern.
                          if (EventEditCommand != null)
                          {
                              EventEditCommand.Invoke(this, new EventArgs());
                          }
                      }, prop => true);
            }
        }

        /// <summary>
        /// 粘贴资源
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>(
                    prop =>
                    {
                        if (EventPasteCommand != null)
                        {
                            EventPasteCommand.Invoke(this, new EventArgs());
                        }
                    }, prop => true);
            }
        }


        /// <summary>
        /// 删除资源
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand<ExCommandParameter>(
                     prop =>
                     {
                         if (EventDelCommand != null)
                             EventDelCommand.Invoke(this, new EventArgs());
                     }, prop => true);
            }
        }

        private RelayCommand _navigateCommand = null;
        public ICommand NavigateCommand
        {
            get
            {
                // Cached in a field, like DownloadCommand.
                if (_navigateCommand == null)
                {
                    _navigateCommand = new RelayCommand(param =>
                    {
                        if (EventNavigateCommand != null)
                            EventNavigateCommand.Invoke(this, new EventArgs());
                    });
                }
                return _navigateCommand;
            }
        }

        private RelayCommand _qrCodeCommand = null;
        public ICommand QrCodeCommand1
        {
            get
            {
                if (_qrCodeCommand == null)
                {
                    _qrCodeCommand = new RelayCommand(param =>
                    {
                        // Asks for a .jpg destination first; cancelling the dialog skips the
                        // lookup entirely.
                        var saveDialog = new System.Windows.Forms.SaveFileDialog();
                        saveDialog.Filter = "(JPG图片)*.jpg|*.jpg";
                        if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Any exception from the lookup, the encoding or the save is caught
                            // and discarded, so a failure writes no file and shows no message.
                            try
                            {
                                // Looks up the media URL through TerminalPool's GetMediaUrl
                                // command, passing BaseModel2.Id, the page-model id, as a one-item
                                // string array, whatever FileEnum is.
                                string mediaUrl = TerminalPool.Read<string>(TerminalPool.CommandList["GetMediaUrl"].SetValue(new string[] { BaseModel2.Id.ToString() }, null));
                                // Encodes the URL in byte mode at scale 4, with the QR version
                                // fixed at 7 and error correction at level M, then saves the image
                                // under the chosen file name.
                                var encoder = new QRCodeEncoder();
                                encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                                encoder.QRCodeScale = 4;
                                encoder.QRCodeVersion = 7;
                                encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                                encoder.Encode(mediaUrl).Save(saveDialog.FileName);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    });
                }
                return _qrCodeCommand;
            }
        }

        public string ToolTip
        {
            // Name followed by Extend: "intro" and ".mp4" give "intro.mp4".
            get { return this.Name + this.Extend; }
        }
    }
}
