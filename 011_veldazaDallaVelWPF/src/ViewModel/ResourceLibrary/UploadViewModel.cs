/*
 * Backs a dialog that uploads a new library resource or edits an existing one. The constructor
 * starts two asynchronous loads, the major tree and the tag groups. It then either fills the
 * fields from the given ResInfo (edit mode) or starts from an empty ResInfo (upload mode).
 * FileUpload and ImageUpload fill the name, size, type and thumbnail from local files. Submit
 * checks the input and then either hands a VECResourcesPageModel to UploadPool with an
 * AddVECResources post-command, or rewrites the existing model and sends UpdateVECResources,
 * uploading a new thumbnail first when one was picked. SelectedMarjorID is shared state: the tree
 * selection command writes it, and tag loading, tree building and both submit paths read it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CloudResource;
using veldaza.DallaVel.WPF.View.Dialogs;
using veldaza.Communication;
using veldaza.Communication.Services;
using veldaza.Communication.Services.Model;
using veldaza.Transmission;
using log4net;
using ssk.Common;
using ssk.Model;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using SouceLoad = veldaza.ResLibrary.Control.SouceLoad;
using veldaza.PPTEditor;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    public class UploadViewModel : abstractBaseInfo
    {
        /// <summary>
        /// Chooses which branch SubmitExecute takes. Only the constructor sets it, and only to true
        /// when it is given a non-null ResInfo.
        /// </summary>
        private bool IsEdit = false;

        /// <summary>
        /// Supplies the dispatcher for the tag callback and is closed after a successful submit.
        /// SubmitExecute does nothing past validation while this is null.
        /// </summary>
        public Window window = null;
        #region 绑定属性

        private ObservableCollection<ResourceBagRadioButtonsModel> _RadioButtonsModel = null;
        /// <summary>
        /// The getter builds the default list on first read, so bindings and the lookups in the
        /// constructor and FileUploadExecute never see it null. Setting it to null only makes the
        /// next read rebuild the defaults.
        /// </summary>
        public ObservableCollection<ResourceBagRadioButtonsModel> RadioButtonsModel
        {
            get
            {
                PushRadioButtonsModel();
                return _RadioButtonsModel;
            }
            set
            {
                _RadioButtonsModel = value;
                NotifyPropertyChanged("RadioButtonsModel");
            }
        }

        public delegate void MessageDelegate(string message);

        /// <summary>
        /// SubmitExecute invokes this directly to report validation messages, so the owner must
        /// assign it before Submit can run.
        /// </summary>
        public MessageDelegate MyMessageDelegate;

        public void PushRadioButtonsModel()
        {

            // The null check makes repeated calls harmless; the list is built once with nine
            // entries. Each Extend string is what ends up in ResType, and the constructor matches
            // an existing resource's ResType back against it.
            if (_RadioButtonsModel == null)
            {
                _RadioButtonsModel = new ObservableCollection<ResourceBagRadioButtonsModel>();
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "图片",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Picture,
                        Extend = "img"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "视频",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Video,
                        Extend = "video"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "Unity3D",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Unity3d,
                        Extend = "unity3d"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "Word",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Word,
                        Extend = "word"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "Excel",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Excel,
                        Extend = "excel"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "PPT",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.PPt,
                        Extend = "ppt"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "PDF",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Pdf,
                        Extend = "pdf"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "动画",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Flash,
                        Extend = "flash"
                    }
                });
                _RadioButtonsModel.Add(new ResourceBagRadioButtonsModel()
                {
                    myName = "其他",
                    MyTypeEnum = new RadioCls
                    {
                        MyTypeEnum = FileTypeEnum.Other,
                        Extend = "other"
                    }
                });

            }

        }
        private ResourceBagRadioButtonsModel _BagRadioButtonsSelectItem;
        public ResourceBagRadioButtonsModel BagRadioButtonsSelectItem
        {
            get
            {
                return _BagRadioButtonsSelectItem;
            }
            set
            {
                // Picking a type clears the displayed file name and size. Callers that fill those
                // fields must therefore set this first, as FileUploadExecute and the constructor
                // do; otherwise the values would be wiped.
                _BagRadioButtonsSelectItem = value;
                DisPlayName = null;
                DisPlaySize = null;
                NotifyPropertyChanged("DisPlayName");
                NotifyPropertyChanged("DisPlaySize");
                // ChangeName itself is not changed; it is only re-announced so bound views
                // refresh.
                NotifyPropertyChanged("ChangeName");
                NotifyPropertyChanged("BagRadioButtonsSelectItem");
            }
        }
        /// <summary>
        /// Thumbnail preview. It is loaded over HTTP from PicturePath in edit mode, or from the
        /// locally picked image file.
        /// </summary>
        private BitmapImage _backGroundBrush;

        public BitmapImage BackGroundBrush
        {
            get
            {
                return _backGroundBrush;
            }
            set
            {
                _backGroundBrush = value;
                NotifyPropertyChanged("BackGroundBrush");
            }
        }
        private ResInfo _resInfo;
        public ResInfo resInfo
        {
            get
            {
                return _resInfo;
            }
            set
            {
                _resInfo = value;
                // Raises "ResInfo" while the property is named resInfo, so bindings listening for
                // this change must use that exact string.
                NotifyPropertyChanged("ResInfo");
            }
        }
        private string _disPlaySize;
        /// <summary>
        /// Human-readable size text produced by ConverterHelper.GetBufferSize from a byte count.
        /// </summary>
        public string DisPlaySize
        {
            get
            {
                return _disPlaySize;
            }
            set
            {
                _disPlaySize = value;
                NotifyPropertyChanged("DisPlaySize");
            }
        }
        private string _disPlayName;
        /// <summary>
        /// Holds the chosen file name with its extension. SubmitExecute treats an empty value as
        /// "no file chosen", and in edit mode the constructor fills it so that check passes.
        /// </summary>
        public string DisPlayName
        {
            get
            {
                return _disPlayName;
            }
            set
            {
                _disPlayName = value;
                NotifyPropertyChanged("DisPlayName");
            }
        }
        private string _ChangeName;
        /// <summary>
        /// The user-editable resource name without extension. It becomes the saved Name and must
        /// pass the illegal-character check in SubmitExecute.
        /// </summary>
        public string ChangeName
        {
            get
            {
                return _ChangeName;
            }
            set
            {
                _ChangeName = value;
                NotifyPropertyChanged("ChangeName");
            }
        }

        private string _ImageUrl;

        /// <summary>
        /// Either the remote PicturePath in edit mode or a local image path after ImageUpload. The
        /// upload path passes it on as the transfer's LocalThumbnail.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return _ImageUrl;
            }
            set
            {
                _ImageUrl = value;
                NotifyPropertyChanged("ImageUrl");
            }
        }

        private Visibility _PathVisibility = Visibility.Collapsed;

        public Visibility PathVisibility
        {
            get { return _PathVisibility; }
            set
            {
                _PathVisibility = value;
                NotifyPropertyChanged("PathVisibility");
            }
        }


        /// <summary>
        /// Set to Visible in both constructor branches.
        /// </summary>
        private Visibility _EditShowVisibility = Visibility.Visible;

        public Visibility EditShowVisibility
        {
            get
            {
                return _EditShowVisibility;
            }
            set
            {
                _EditShowVisibility = value;
                NotifyPropertyChanged("EditShowVisibility");
            }
        }
        /// <summary>
        /// NullThumbnailVisibility and ThumbnailVisibility are switched together so that only one
        /// of the empty placeholder and the preview shows.
        /// </summary>
        private Visibility _nullThumbnailVisibility = Visibility.Visible;

        public Visibility NullThumbnailVisibility
        {
            get { return _nullThumbnailVisibility; }
            set
            {
                _nullThumbnailVisibility = value;
                NotifyPropertyChanged("NullThumbnailVisibility");
            }
        }

        private Visibility _thumbnailVisibility = Visibility.Visible;

        public Visibility ThumbnailVisibility
        {
            get { return _thumbnailVisibility; }
            set
            {
                _thumbnailVisibility = value;
                NotifyPropertyChanged("ThumbnailVisibility");
            }
        }

        /// <summary>
        /// Shown while a thumbnail upload is running and hidden again when it completes.
        /// </summary>
        private Visibility _EditVisibility = Visibility.Collapsed;
        public Visibility EditVisibility
        {
            get
            {
                return _EditVisibility;
            }
            set
            {
                _EditVisibility = value;
                NotifyPropertyChanged("EditVisibility");
            }
        }

        /// <summary>
        /// Caption of the confirm button. The constructor switches it between the upload and edit
        /// wording.
        /// </summary>
        private string _EditShowContent = "确认上传";
        public string EditShowString
        {
            get
            {
                return _EditShowContent;
            }
            set
            {
                _EditShowContent = value;
                NotifyPropertyChanged("EditShowString");
            }
        }
        private ObservableCollection<MajorInfo> _majorInfoList = new ObservableCollection<MajorInfo>();

        /// <summary>
        /// Holds only the root majors; child majors hang off each node's own MajorInfoList.
        /// TreeViewBind replaces the whole collection on the UI thread.
        /// </summary>
        public ObservableCollection<MajorInfo> MajorInfoList
        {
            get
            {
                return _majorInfoList;
            }
            set
            {
                _majorInfoList = value;
                NotifyPropertyChanged("MajorInfoList");
            }
        }

        private int _selectedMarjorID;

        /// <summary>
        /// Raises no change notification. Later reads (tags, submit) simply pick up the latest
        /// value written by the tree selection command.
        /// </summary>
        public int SelectedMarjorID
        {
            get
            {
                return _selectedMarjorID;
            }
            set
            {
                _selectedMarjorID = value;
            }
        }

        private Visibility _isWaitVisibility = Visibility.Collapsed;
        /// <summary>
        /// Busy indicator, shown around the local add and the asynchronous update and thumbnail
        /// steps.
        /// </summary>
        public Visibility IsWaitVisibility
        {
            get
            {
                return _isWaitVisibility;
            }
            set
            {
                _isWaitVisibility = value;
                NotifyPropertyChanged("IsWaitVisibility");
            }
        }
        #region Tag

        private ObservableCollection<VECTagBindViewModel> vecTagBindViewModels = new ObservableCollection<VECTagBindViewModel>();
        public ObservableCollection<VECTagBindViewModel> VECTagBindViewModels
        {
            get
            {
                return vecTagBindViewModels;
            }
            set
            {
                vecTagBindViewModels = value;
                NotifyPropertyChanged("VECTagBindViewModels");
            }
        }
        /// <summary>
        /// Replaces the collection first, then fetches tag types for SelectedMarjorID and the
        /// user's enterprise. The callback builds one VECTagBindViewModel per tag type holding its
        /// tags. It runs through window.Dispatcher because it adds to collections bound on the UI
        /// thread, so window must already be set.
        /// </summary>
        public void BindTag()
        {
            VECTagBindViewModels = new ObservableCollection<VECTagBindViewModel>();
            Action<IList<VECTagTypeModel>> downloadAction = (typeModels) =>
            {
                window.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var typeModel in typeModels)
                    {
                        var viewModel = new VECTagBindViewModel()
                        {
                            VECTagTypeName = typeModel.Name
                        };
                        viewModel.UpLoadVECTagModels = new ObservableCollection<VECTagViewModel>();
                        foreach (var tag in typeModel.VECTags)
                        {
                            var tagViewModel = new VECTagViewModel()
                            {
                                Id = tag.Id,
                                Name = tag.Name,
                                TagTypeId = tag.TagTypeId
                            };
                            viewModel.UpLoadVECTagModels.Add(tagViewModel);
                        }
                        VECTagBindViewModels.Add(viewModel);
                    }
                }));
            };

            VECTagServices services = new VECTagServices();

            services.GetFullDataVECTagsAsync(SelectedMarjorID, Globals.LoginUserInfo.EnterpriseId, downloadAction);
        }

        #endregion
        /// <summary>
        /// The window is stored before BindTag runs because the tag callback uses its dispatcher.
        /// SelectedMarjorID is set before both loads because they read it.
        /// </summary>
        public UploadViewModel(Window _window, ResInfo resinfo,int selectMajorID)
        {
            window = _window;
            SelectedMarjorID = selectMajorID;

            TreeViewBind();
            BindTag();
           
            if (resinfo != null)
            {
                IsEdit = true;
                _resInfo = resinfo;
                ChangeName = resinfo.MyResourcesModel.Name;
                // If no radio entry's Extend equals the stored ResType, the selection stays null,
                // and the edit submit then leaves ResType as it was.
                BagRadioButtonsSelectItem = RadioButtonsModel.FirstOrDefault(P => P.MyTypeEnum.Extend == resinfo.MyResourcesModel.ResType);
                BackGroundBrush = ImageBrushCommand.GetHttpBitmapImage(resinfo.MyResourcesModel.PicturePath);
                // Type holds the extension with its dot, as AddLocalResource stores it, so a Name
                // of "Lesson" and a Type of ".pdf" display as "Lesson.pdf".
                DisPlayName = resInfo.MyResourcesModel.Name + resInfo.MyResourcesModel.Type;
                ImageUrl = resinfo.MyResourcesModel.PicturePath;
                EditShowString = "确认编辑";
                DisPlaySize = ConverterHelper.GetBufferSize(resinfo.MyResourcesModel.Size);
                EditShowVisibility = Visibility.Visible;//编辑
                NullThumbnailVisibility = Visibility.Collapsed;
                ThumbnailVisibility = Visibility.Visible;
            }
            else
            {
                EditShowString = "确认上传";
                EditShowVisibility = Visibility.Visible;
                NullThumbnailVisibility = Visibility.Visible;
                ThumbnailVisibility = Visibility.Collapsed;
                IsEdit = false;
                // Upload mode still needs a ResInfo, because a successful upload calls
                // resInfo.Fill.
                _resInfo = new ResInfo();
                resinfo = _resInfo;
            }
        }
        #endregion

        #region 树状图

        /// <summary>
        /// Loads all majors asynchronously and wraps each one in a MajorInfo, marking the one whose
        /// Id equals SelectedMarjorID as selected and expanded. It then expands its ancestors and
        /// nests the flat list on the UI thread. Any exception, including one rethrown by
        /// EndInvoke, is logged and leaves MajorInfoList unchanged.
        /// </summary>
        private void TreeViewBind()
        {
            TerminalPool.AsyncRead<IEnumerable<VECMajorModel>>(TerminalPool.CommandList["GetVECMajorsList"].SetValue(null), iar =>
            {
                try
                {
                    // This is the usual asynchronous delegate pattern: AsyncDelegate is the
                    // delegate the call began on, and EndInvoke returns its result or rethrows its
                    // exception.
                    var result = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                    var caller = (TerminalPool.OnRead<IEnumerable<VECMajorModel>>)result.AsyncDelegate;
                    var V_VECSubjectModelList = caller.EndInvoke(iar);
                    if (V_VECSubjectModelList != null)
                    {
                        ObservableCollection<MajorInfo> nodes = new ObservableCollection<MajorInfo>();

                        foreach (var majormodel in V_VECSubjectModelList)
                        {
                            MajorInfo majornode = new MajorInfo(majormodel, 1);

                            if (majornode.MyMajorModel.Id == SelectedMarjorID)
                            {
                                majornode.IsSelected = true;
                                majornode.IsExpanded = true;
                            }
                            // Every node starts at level 0; Bind raises nested nodes to 1.
                            majornode.Level = 0;
                            majornode.TreeViewItemOpenExpandelCommand = TreeViewItemOpenExpandelCommand;
                            nodes.Add(majornode);
                        }
                        // The ancestors are expanded on the flat list before nesting, because
                        // TreeParentIDBind looks up parents with a flat search.
                        TreeParentIDBind(nodes, SelectedMarjorID);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MajorInfoList = Bind(nodes);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    var Log = LogManager.GetLogger("Error");
                    Log.Error(ex.Message, ex);
                }
            });
        }

        /// <summary>
        /// A node with ParentId 0 becomes a root. Any other node is appended to the child list of
        /// the node FindDownward finds, so a parent listed before or after the child works the
        /// same, and a node whose parent is absent is dropped. For example, A(Id 1, Parent 0), B(2,
        /// 1) and C(3, 2) give root A, with B under A and C under B. Both B and C get Level 1,
        /// since the level is not derived from depth.
        /// </summary>
        private ObservableCollection<MajorInfo> Bind(ObservableCollection<MajorInfo> nodes)
        {
            ObservableCollection<MajorInfo> treenodes = new ObservableCollection<MajorInfo>();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].MyMajorModel.ParentId == 0)
                {
                    treenodes.Add(nodes[i]);
                }
                else
                {
                    MajorInfo fm = FindDownward(nodes, nodes[i].MyMajorModel.ParentId);
                    if (fm != null)
                    {
                        nodes[i].Level = 1;
                        fm.MajorInfoList.Add(nodes[i]);
                    }
                }
            }
            return treenodes;
        }

        /// <summary>
        /// Depth-first search that checks each node and then its subtree, returning the first node
        /// with a matching Id, or null when nothing matches or the list is null.
        /// </summary>
        private MajorInfo FindDownward(ObservableCollection<MajorInfo> nodes, int ParentId)
        {
            if (nodes == null)
                return null;
            else
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].MyMajorModel.Id == ParentId)
                    {
                        return nodes[i];
                    }
                    MajorInfo mn = FindDownward(nodes[i].MajorInfoList, ParentId);
                    if (mn != null)
                    {

                        return mn;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Walks up the parent chain through the flat list, expanding each node, and stops when no
        /// node has the requested Id. For example, with the selected Id 3 under 2 under 1, it
        /// expands 3, then 2, then 1, then finds no node 0 and stops.
        /// </summary>
        private void TreeParentIDBind(ObservableCollection<MajorInfo> nodes, int Id)
        {
            var majorNodel = nodes.FirstOrDefault(o => o.MyMajorModel.Id == Id);
            if (majorNodel != null)
            {
                majorNodel.IsExpanded = true;
                TreeParentIDBind(nodes, majorNodel.MyMajorModel.ParentId);
            }
        }
        #endregion

        #region Command

        #region 图片选择Command

        private RelayCommand _ImageUpload = null;
        public ICommand ImageUpload
        {
            get
            {
                if (_ImageUpload == null)
                    _ImageUpload = new RelayCommand(param => ImageUploadExecute(param));
                return _ImageUpload;
            }
        }

        /// <summary>
        /// Opens a picture picker. A chosen existing file becomes both the preview and
        /// editImageUrl, which marks a new thumbnail for the edit path. A load failure from
        /// getBitmapImage is shown in a message box, after editImageUrl and ImageUrl have already
        /// been set.
        /// </summary>
        private void ImageUploadExecute(object param)
        {
            System.Windows.Forms.OpenFileDialog _file = new System.Windows.Forms.OpenFileDialog();
            _file.Filter = FileDialogFilter.PictureFilter;
            if (_file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (File.Exists(_file.FileName))
                {
                    try
                    {
                        editImageUrl = _file.FileName;
                        ImageUrl = _file.FileName;
                        PathVisibility = Visibility.Visible;
                        BackGroundBrush = ImageBrushCommand.getBitmapImage(_file.FileName);
                        ThumbnailVisibility = Visibility.Visible;
                        NullThumbnailVisibility = Visibility.Collapsed;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }

            }
        }
        /// <summary>
        /// An empty value means no new thumbnail was picked, so the edit submit skips the thumbnail
        /// upload.
        /// </summary>
        private string editImageUrl = "";
        #endregion

        #region 上传文件Command

        private RelayCommand _FileUpload = null;
        public ICommand FileUpload
        {
            get
            {
                if (_FileUpload == null)
                    _FileUpload = new RelayCommand(param => FileUploadExecute(param));
                return _FileUpload;
            }
        }
        private System.Windows.Forms.OpenFileDialog file = null;
        /// <summary>
        /// After a file is picked, its lowercased extension selects the matching type radio. Name,
        /// path and size are filled only after that, because the BagRadioButtonsSelectItem setter
        /// clears the display name and size.
        /// </summary>
        private void FileUploadExecute(object param)
        {
            file = new System.Windows.Forms.OpenFileDialog();

            file.Filter = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", FileDialogFilter.AllFilter, FileDialogFilter.PictureFilter,
                FileDialogFilter.VideoFilter, FileDialogFilter.Unity3dFilter, FileDialogFilter.WordFilter, FileDialogFilter.ExcelFilter,
                FileDialogFilter.PPtFilter, FileDialogFilter.PdfFilter, FileDialogFilter.FlashFilter);
            if (file.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // For example, "Lesson.DOCX" gives "docx", which selects the Word entry, while the
                // name "Lesson" comes from the next line. Any unlisted extension falls to the
                // "other" entry.
                var extensions = Path.GetExtension(file.FileName).ToLower().Replace(".", "");
                var name = Path.GetFileNameWithoutExtension(file.FileName);
                switch (extensions)
                {
                    case "png":
                    case "jpg":
                    case "bmp":
                        BagRadioButtonsSelectItem =
                           RadioButtonsModel.FirstOrDefault(
                               model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Picture);
                        break;
                    case "avi":
                    case "mp4":
                        BagRadioButtonsSelectItem =
                             RadioButtonsModel.FirstOrDefault(
                                 model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Video);
                        break;
                    case "unity3d":
                        BagRadioButtonsSelectItem =
                             RadioButtonsModel.FirstOrDefault(
                                 model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Unity3d);
                        break;
                    case "doc":
                    case "docx":
                        BagRadioButtonsSelectItem =
                              RadioButtonsModel.FirstOrDefault(
                                  model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Word);
                        break;
                    case "xls":
                    case "xlsx":
                        BagRadioButtonsSelectItem =
                             RadioButtonsModel.FirstOrDefault(
                                 model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Excel);
                        break;
                    case "ppt":
                    case "pptx":
                        BagRadioButtonsSelectItem =
                             RadioButtonsModel.FirstOrDefault(
                                 model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.PPt);
                        break;
                    case "pdf":
                        BagRadioButtonsSelectItem =
                            RadioButtonsModel.FirstOrDefault(
                                model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Pdf);
                        break;
                    case "swf":
                        BagRadioButtonsSelectItem = RadioButtonsModel.FirstOrDefault(
                                model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Flash);
                        break;
                    default:
                        BagRadioButtonsSelectItem =
                            RadioButtonsModel.FirstOrDefault(
                                model => model.MyTypeEnum.MyTypeEnum == FileTypeEnum.Other);
                        break;
                }


                // DisPlayName keeps the extension ("Lesson.docx"), while ChangeName gets only the
                // bare name as an editable default.
                FileInfo info = new FileInfo(file.FileName);
                DisPlayName = info.Name;
                currentFilePath = file.FileName;
                ChangeName = name;
                DisPlaySize = ConverterHelper.GetBufferSize(info.Length);
            }
        }
        /// <summary>
        /// The file AddLocalResource will read. It stays empty until FileUploadExecute picks a
        /// file.
        /// </summary>
        private string currentFilePath = "";
        #endregion

        #region 确认上传
        private RelayCommand _Submit = null;
        public ICommand Submit
        {
            get
            {
                if (_Submit == null)
                {
                    _Submit = new RelayCommand(param => SubmitExecute(param));
                }
                return _Submit;
            }
        }
        /// <summary>
        /// For ".jgr" files it first checks a trailer and may refuse the file or ask for
        /// authorization. Then it builds the resource model and an upload job whose post-command
        /// adds the resource on the server, and hands the job to UploadPool. It returns null when
        /// the file is refused or building fails, and the caller then keeps the dialog open.
        /// </summary>
        private VECResourcesPageModel AddLocalResource(string path)
        {
            //bag资源安全判断
            if (Path.GetExtension(path).ToLower() == ".jgr")
            {
                using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate))
                {
                    // The trailer layout read here is an 8-byte marker at the very end, with a
                    // 32-byte identifier just before it. Both are compared by decoding the bytes
                    // as UTF-16 strings.
                    stream.Position = stream.Length - 8;
                    byte[] buf = new byte[8];
                    stream.Read(buf, 0, 8);
                    if (Encoding.Unicode.GetString(buf) == Encoding.Unicode.GetString(SouceLoad.BUFFER_NE) || Encoding.Unicode.GetString(buf) == Encoding.Unicode.GetString(SouceLoad.BUFFER_ND))
                    {
                        stream.Position = stream.Length - 40;
                        byte[] BUF_UUID = new byte[32];
                        stream.Read(BUF_UUID, 0, 32);
                        string resUUID = Encoding.Unicode.GetString(BUF_UUID);
                        string newUUID = Encoding.Unicode.GetString(SouceLoad.NEW_SECURITY);
                        // An identifier that differs from SouceLoad.NEW_SECURITY rejects the file
                        // with an error dialog owned by the main window.
                        if (resUUID != newUUID)
                        {
                            YunMessageBox msg = new YunMessageBox("", "上传失败!", "该资源由于版权保护不能上传，只能上传在这台电脑上授权的资源。", YunMessageBoxImageType.Error, true);
                            msg.Owner = Globals.mainWindowNew;
                            msg.ShowDialog();
                            return null;
                        }
                        else
                        {
                            // When the identifier matches but the app is not authorized, the
                            // authorization dialog is shown modally. Authorization is checked
                            // again below, so closing the dialog without authorizing still refuses
                            // the file.
                            if (!Globals.AuthValid)
                            {
                                View.More.Authorization auth = new View.More.Authorization();
                                auth.Owner = Globals.mainWindowNew;
                                auth.ShowDialog();
                            }
                        }
                        if (!Globals.AuthValid)
                            return null;

                    }
                }

            }

            try
            {

                VECResourcesPageModel resourcemodel = new VECResourcesPageModel();
             
                FileInfo info = new FileInfo(path);
                resourcemodel.ServerPath = path;
                resourcemodel.Size = (int)info.Length;
                resourcemodel.Name = ChangeName;
                resourcemodel.Type = info.Extension.ToLower();
                // MajorId is always 0 and the chosen major goes into MajorId2; the edit path
                // follows the same rule.
                resourcemodel.MajorId = 0;
                resourcemodel.MajorId2 = SelectedMarjorID;
                resourcemodel.EnterpriseId = Globals.LoginUserInfo.EnterpriseId;
                resourcemodel.Creator = Globals.LoginUserInfo.CustomerId;
                if (BagRadioButtonsSelectItem != null)
                    resourcemodel.ResType = BagRadioButtonsSelectItem.MyTypeEnum.Extend;
                // The transfer name defaults to the file name. Because SubmitExecute guarantees a
                // non-empty ChangeName, it is replaced by the user's name plus the extension, for
                // example "Lesson" + ".docx".
                TransMissionInfo _trans = new TransMissionInfo { Id = 0, Name = info.Name, LocalThumbnail = ImageUrl };
                if (!string.IsNullOrEmpty(ChangeName))
                {
                    _trans.Name = resourcemodel.Name + resourcemodel.Type;
                }
                _trans.LocalPath = path;
                // The lookup compares Extend with the raw extension, dot included and not
                // lowercased. When no entry matches, the transfer's type falls back to "other".
                FileTypeInfo _FileTypeInfo = Globals.FileTypeList.Find(model => model.Extend == Path.GetExtension(path));
                if (_FileTypeInfo == null)
                {
                    _trans.ResType = "other";
                }
                else
                {
                    _trans.ResType = _FileTypeInfo.ResType;
                }


                // PostCommands carries the AddVECResources call, with the model and logging
                // arguments, to be sent by the upload machinery. This method only hands the job to
                // UploadPool and returns the model at once.
                var _TransMission = new UploadModel<object>(_trans) { PostCommands = new CommandInfo[] { TerminalPool.CommandList["AddVECResources"].SetValue(null, resourcemodel, resourcemodel.Id.ToString(), 0).SetLogArgs(Globals.OperationSystem,Globals.SoftVersion,"共享资源库",_trans.Name, "", "") } };
                info = null;
                UploadPool.Add(_TransMission);
                return resourcemodel;
            }
            catch (Exception)
            {
                return null;
            }

        }
        /// <summary>
        /// The checks run in order: a file is chosen, a name is given, and the name has no illegal
        /// characters. The first failure shows its message and stops. Upload mode adds the local
        /// resource and closes the window on success; edit mode rewrites the existing model and
        /// then saves it, first uploading a new thumbnail when one was picked.
        /// </summary>
        private void SubmitExecute(object param)
        {
            if (string.IsNullOrEmpty(DisPlayName))
            {
                MyMessageDelegate("请选择一个需要上传的资源。");
            }

            else if (string.IsNullOrEmpty(ChangeName))
            {
                MyMessageDelegate("请输入资源名称。");
            }
            else if (CommonMethod.IsErrorStr(ChangeName, @"/,\,:,*,?,"",<,>,|,;"))
            {
                veldaza.UILibrary.Controls.CustomerMssageBox.Info("不能包含非法字符/\\:*?\"<>| ", null);
            }
            else
            {
                if (window != null)
                {
                    if (!IsEdit)
                    {
                        IsWaitVisibility = Visibility.Visible;

                        VECResourcesPageModel resourcemodel = AddLocalResource(currentFilePath);
                        IsWaitVisibility = Visibility.Collapsed;
                        if (resourcemodel != null)
                        {
                            // Copies the new model into resInfo so the dialog's owner can read the
                            // result after the window closes.
                            resInfo.Fill(resourcemodel);
                            window.Close();
                            Globals.ShowToolTip("正在上传资源");
                        }

                    }
                    else
                    {
                        // The existing model is changed in place before the server call, so these
                        // values stay on the object even if the update later fails.
                        resInfo.MyResourcesModel.Name = ChangeName;
                        resInfo.MyResourcesModel.MajorId = 0;
                        resInfo.MyResourcesModel.MajorId2 = SelectedMarjorID;
                        if (BagRadioButtonsSelectItem != null)
                            resInfo.MyResourcesModel.ResType = BagRadioButtonsSelectItem.MyTypeEnum.Extend;
                        resInfo.MyResourcesModel.Creator = Globals.LoginUserInfo.CustomerId;
                        resInfo.MyResourcesModel.EnterpriseId = Globals.LoginUserInfo.EnterpriseId;
                        // With a new thumbnail, the save is chained:
                        // uploadThumbnail_UploadCompleted stores the remote path and then calls
                        // updateRes.
                        if (!string.IsNullOrEmpty(editImageUrl))
                        {
                            UploadThumbnail(editImageUrl);
                        }
                        else
                        {
                            updateRes();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends UpdateVECResources with the current model. A positive return refreshes
        /// SchoolResourceViewModel, closes the window on the UI thread and shows a saved tooltip.
        /// Any other return or an exception leaves the dialog open.
        /// </summary>
        private void updateRes()
        {
            IsWaitVisibility = Visibility.Visible;

            TerminalPool.AsyncRead<int>(TerminalPool.CommandList["UpdateVECResources"].SetValue(null,
                resInfo.MyResourcesModel, resInfo.MyResourcesModel.Id.ToString(), 0), iar2 =>
                {
                    try
                    {
                        var result = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                        var caller = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                        var retValue = caller.EndInvoke(iar2);
                        IsWaitVisibility = Visibility.Collapsed;
                        if (retValue > 0)
                        {
                            SchoolResourceViewModel.Instance.SearchRes();
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                window.Close();
                            }));
                            Globals.ShowToolTip("保存成功");
                        }
                    }
                    catch (Exception ex)
                    {
                        var Log = LogManager.GetLogger("Error");
                        Log.Error(ex.Message, ex);
                    }
                });
        }

        private void UploadThumbnail(string path)
        {
            // The uploader is created and started on a Task so the caller is not held up. Its
            // three events drive the rest of the edit save.
            Task t = new Task(() =>
            {
                IsWaitVisibility = Visibility.Visible;

                veldaza.DallaVel.WPF.Command.UploadThumbnail uploadThumbnail = new veldaza.DallaVel.WPF.Command.UploadThumbnail();
                uploadThumbnail.UploadFaulted += uploadThumbnail_UploadFaulted;
                uploadThumbnail.Uploading += uploadThumbnail_Uploading;
                uploadThumbnail.UploadCompleted += uploadThumbnail_UploadCompleted;
                EditVisibility = Visibility.Visible;

                uploadThumbnail.Start(path);
            });
            t.Start();
        }

        /// <summary>
        /// Stores the path reported by the uploader as the resource's PicturePath, so the following
        /// update saves the new thumbnail together with the other edits.
        /// </summary>
        private void uploadThumbnail_UploadCompleted(object o, string path)
        {
            EditVisibility = Visibility.Collapsed;
            resInfo.MyResourcesModel.PicturePath = path;
            updateRes();
        }

        /// <summary>
        /// The progress value is ignored; each progress event just shows the uploading tooltip
        /// again.
        /// </summary>
        private void uploadThumbnail_Uploading(object o, double process)
        {
            Globals.ShowToolTip("正在上传缩略图");
        }

        /// <summary>
        /// Ends the chain: the busy indicator is hidden and updateRes is never called, so the
        /// edited fields are not saved.
        /// </summary>
        private void uploadThumbnail_UploadFaulted(object sender, EventArgs e)
        {
            Globals.ShowToolTip("缩略图上传失败。");
            IsWaitVisibility = Visibility.Collapsed;
        }

        #endregion

        #endregion

        #region 树状图绑定操作

        private RelayCommand _selectedItemChangedCommand = null;

        /// <summary>
        /// Takes the MajorInfo from the ExCommandParameter and stores its Id as the selected major
        /// used by the next submit. A null Parameter is ignored.
        /// </summary>
        public ICommand SelectedItemChangedCommand
        {
            get
            {
                if (_selectedItemChangedCommand == null)
                {
                    _selectedItemChangedCommand = new RelayCommand(param =>
                    {
                        ExCommandParameter exCommandParameter = param as ExCommandParameter;
                        if (exCommandParameter.Parameter == null)
                        {
                        }
                        else
                        {
                            MajorInfo root = exCommandParameter.Parameter as MajorInfo;
                            SelectedMarjorID = root.MyMajorModel.Id;
                        }

                    });
                }

                return _selectedItemChangedCommand;
            }
        }

        #region 树状图展开命令
        private RelayCommand _treeViewItemOpenExpandelCommand = null;

        /// <summary>
        /// Flips IsExpanded on the MajorInfo passed in. TreeViewBind assigns this command to every
        /// root-level node it builds.
        /// </summary>
        public ICommand TreeViewItemOpenExpandelCommand
        {
            get
            {
                if (_treeViewItemOpenExpandelCommand == null)
                {
                    _treeViewItemOpenExpandelCommand = new RelayCommand(param =>
                    {
                        ExCommandParameter exCommandParameter = param as ExCommandParameter;
                        MajorInfo root = exCommandParameter.Parameter as MajorInfo;
                        root.IsExpanded = !root.IsExpanded;
                    });
                }

                return _treeViewItemOpenExpandelCommand;
            }
        }
        #endregion
        #endregion
    }
}
