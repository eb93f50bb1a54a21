/*
 * Builds a list of local files to upload into a shared resource library and queues them for
 * upload. LoadingUploadList asks for the tag types of the selected subject. In the callback, each
 * file becomes an item with its size, thumbnail, tag groups pre-checked from selectTagId, and, for
 * .jgr files, a warning flag set from a trailing-bytes check. Submit checks every item and asks
 * for confirmation. Upload then turns each item into a resource record plus a transmission entry,
 * adds it to UploadPool, and closes window. The caller must assign window before uploading,
 * because message boxes are owned by it and Upload closes it.
 */
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.Model;
using veldaza.Communication;
using veldaza.Communication.Services;
using veldaza.Communication.Services.Model;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using log4net;
using Newtonsoft.Json;
using ssk.Common;
using ssk.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FileInfo = System.IO.FileInfo;
using SouceLoad = veldaza.ResLibrary.Control.SouceLoad;
namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    /// <summary>
    /// 上传文件列表视图模型
    /// </summary>
    public class UploadListViewModel : BaseViewModel, IDisposable
    {
        #region 声明变量

        /// <summary>
        /// 服务组件，用于获取标签
        /// </summary>
        VECTagServices vecTagServices = new VECTagServices();
        /// <summary>
        /// 从上下文创建上传列表需要用到的
        /// </summary>
        FrameworkElement element = new FrameworkElement();

        /// <summary>
        /// 当前所选的学科
        /// </summary>
        public VECMajorModel marjorModel;
        /// <summary>
        /// 当前所选的标签
        /// </summary>
        public IList<int> selectTagId;
        /// <summary>
        /// 要存储的文件
        /// </summary>
        public string[] files;
        /// <summary>
        /// 窗口
        /// </summary>
        public Window window = null;

        /// <summary>
        /// 文件数量提示
        /// </summary>
        string fileCountTip = null;
        /// <summary>
        /// 上传文件列表上传文件实体
        /// </summary>
        ObservableCollection<UploadListItemViewModel> uploadListItemViewModels = new ObservableCollection<UploadListItemViewModel>();
        /// <summary>
        /// 上传按钮可见性
        /// </summary>
        Visibility upButtonVisibility = Visibility.Collapsed;
        /// <summary>
        /// 上传按钮命令
        /// </summary>
        RelayCommand submit = null;

        #endregion

        #region 构造方法

        /// <summary>
        /// Only stores the subject, the preselected tag ids and the file paths; LoadingUploadList
        /// must be called afterwards to fill UploadListItemViewModels.
        /// </summary>
        public UploadListViewModel(VECMajorModel marjorModel, IList<int> selectTagId, string[] files)
        {
            this.marjorModel = marjorModel;
            this.selectTagId = selectTagId;
            this.files = files;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 上传文件列表上传文件实体
        /// </summary>
        public ObservableCollection<UploadListItemViewModel> UploadListItemViewModels
        {
            get { return uploadListItemViewModels; }
            set
            {
                uploadListItemViewModels = value;
                // Notifies bindings when the whole collection is replaced; adding or removing
                // items is reported by the ObservableCollection itself.
                this.RaisePropertyChanged("UploadListItemViewModels");
            }
        }
        /// <summary>
        /// 文件数量提示
        /// </summary>
        public string FileCountTip
        {
            get { return fileCountTip; }
            set
            {
                fileCountTip = value;
                this.RaisePropertyChanged("FileCountTip");
            }
        }
        /// <summary>
        /// 上传按钮可见性
        /// </summary>
        public Visibility UpButtonVisibility
        {
            // Starts Collapsed; Model_OnDelete switches it to Visible once the last item has been
            // removed.
            get { return upButtonVisibility; }
            set
            {
                upButtonVisibility = value;
                NotifyPropertyChanged("UpButtonVisibility");
            }
        }
        /// <summary>
        /// 上传按钮命令
        /// </summary>          
        public ICommand Submit
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                if (submit == null)
                {
                    submit = new RelayCommand((param) =>
                       {
                           bool isAllNotNull = true;
                           // Picks items whose path ends in .jgr, compared case-insensitively, so
                           // "Model.JGR" counts.
                           var jgResourceViewModels = UploadListItemViewModels.Where(x => System.IO.Path.GetExtension(x.FileName).ToLower() == ".jgr").ToList();
                           if (jgResourceViewModels.Count > 0)
                           {
                               // When any .jgr item is present, the modal authorization window,
                               // owned by the main window, is shown again and again until
                               // Globals.AuthValid reads true.
                               while (!Globals.AuthValid)
                               {
                                   Window window = new veldaza.DallaVel.WPF.View.More.Authorization();
                                   window.Owner = Globals.mainWindowNew;
                                   window.ShowDialog();
                               }
                           }
                           // The generic message covers failed item checks; an empty list replaces
                           // it with the no-files message.
                           string waringMessage = "数据验证不通过";
                           if (UploadListItemViewModels.Count == 0)
                           {
                               isAllNotNull = false;
                               waringMessage = "没有文件";
                           }
                           // Any item with a non-empty ErrorMessage blocks submission; a null
                           // message counts as no error, because ?. yields null and a null
                           // comparison with 0 is false.
                           if (UploadListItemViewModels.FirstOrDefault(x => x.ErrorMessage?.Length > 0) != null)
                           {
                               isAllNotNull = false;
                           }
                           // A .jgr item whose trailer check failed has its warning panel Visible,
                           // which also blocks submission.
                           if (UploadListItemViewModels.FirstOrDefault(x => x.CanNotUploadWarnPanelVisibility == Visibility.Visible) != null)
                           {
                               isAllNotNull = false;
                           }
                           if (isAllNotNull)
                           {
                               // Upload runs only after the user confirms in a question box owned
                               // by window.
                               bool resultQ = CustomerMssageBox.Question("请确定是否现在开始上传？", window);
                               if (resultQ) { Upload(); }
                           }
                           else
                           {
                               CustomerMssageBox.Warning(waringMessage, window);
                           }
                       });
                }
                return submit;
            }
        }
        #endregion

        #region 上传方法
        /// <summary>
        /// 上传文件方法
        /// </summary>
        private void Upload()
        {
            // An exception while building or queuing an item is logged to the "Error" logger and
            // not rethrown; items queued before it stay in UploadPool, and window is not closed.
            try
            {
                // Loops over a copy, so changes to the bound collection during the loop do not
                // disturb the enumeration.
                foreach (UploadListItemViewModel uploadListItemViewModel in UploadListItemViewModels.ToList())
                {
                    VECResourcesPageModel resource = new VECResourcesPageModel();
                    FileInfo fileInfo = new FileInfo(uploadListItemViewModel.FileName);
                    resource.ServerPath = uploadListItemViewModel.FileName;
                    resource.Size = (int)fileInfo.Length;
                    resource.Name = uploadListItemViewModel.ResName;
                    resource.Type = fileInfo.Extension.ToLower();
                    resource.MajorId = 0;
                    resource.MajorId2 = marjorModel.Id;
                    resource.EnterpriseId = Globals.LoginUserInfo.EnterpriseId;
                    resource.Creator = Globals.LoginUserInfo.CustomerId; ;
                    // The resource type is derived from the path and reused for the transmission
                    // entry below.
                    resource.ResType = ResTypeCommon.GetResType(uploadListItemViewModel.FileName);
                    resource.VECTagModels = new List<VECTagModel>();
                    // Flattens every checked tag from all tag groups of this item into one list;
                    // for example, two groups with one and two checked tags give three entries.
                    foreach (var item in uploadListItemViewModel.VECTagBindViewModels)
                    {
                        var vecTagViewModelList = item.UpLoadVECTagModels.Where(x => x.IsChecked == true);
                        foreach (VECTagViewModel modelTag in vecTagViewModelList)
                        {
                            var vecTagModel = new VECTagModel() { Id = modelTag.Id, Name = modelTag.Name, TagTypeId = modelTag.TagTypeId };
                            resource.VECTagModels.Add(vecTagModel);
                        }
                    }
                    var actionModels = new TransMissionInfo();
                    actionModels.Id = 0;
                    actionModels.Name = fileInfo.Name;
                    actionModels.LocalThumbnail = uploadListItemViewModel.ThumbnailPath;
                    actionModels.Name = System.IO.Path.GetFileName(uploadListItemViewModel.FileName);
                    actionModels.LocalPath = uploadListItemViewModel.FileName;
                    actionModels.ResType = resource.ResType;
                    // The AddVECResources terminal command, filled with the resource record and
                    // with log arguments naming the library and the file, is attached as this
                    // upload's PostCommands.
                    UploadModel<object> uploadModel = new UploadModel<object>(actionModels)
                    {
                        PostCommands = new CommandInfo[] { TerminalPool.CommandList["AddVECResources"].SetValue(null, resource, resource.Id.ToString()).SetLogArgs(Globals.OperationSystem,
                                       Globals.SoftVersion, "共享资源库", actionModels.Name, "", "") }
                    };
                    fileInfo = null;
                    // Only queues the upload; this method does not wait for any transfer.
                    UploadPool.Add(uploadModel);
                }
                // The dialog is closed only after every item has been queued.
                window.Close();
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 检测Jgr文件安全性
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool CheckJgrFileSecrity(string path)
        {
            // Defaults to true, so a file whose last 8 bytes match neither marker passes.
            bool isSecrity = true;
            using (var fileStream = new FileStream(path, FileMode.OpenOrCreate))
            {
                // Reads the last 8 bytes and compares them, decoded as UTF-16, with the two
                // SouceLoad marker constants.
                fileStream.Position = fileStream.Length - 8;
                byte[] buffer = new byte[8];
                fileStream.Read(buffer, 0, 8);
                if (Encoding.Unicode.GetString(buffer) == Encoding.Unicode.GetString(SouceLoad.BUFFER_NE) || Encoding.Unicode.GetString(buffer) == Encoding.Unicode.GetString(SouceLoad.BUFFER_ND))
                {
                    // When a marker matches, the 32 bytes just before it are compared with
                    // SouceLoad.NEW_SECURITY in the same way, and a mismatch fails the file. For
                    // example, in a 100-byte file the marker is read from offset 92 and the
                    // security block from offset 60.
                    fileStream.Position = fileStream.Length - 8 - 32;
                    byte[] buffer1 = new byte[32];
                    fileStream.Read(buffer1, 0, 32);
                    var securty = Encoding.Unicode.GetString(buffer1);
                    var newSecurty = Encoding.Unicode.GetString(SouceLoad.NEW_SECURITY);
                    if (securty != newSecurty)
                    {
                        isSecrity = false;
                    }
                }
            }
            return isSecrity;
        }
        /// <summary>
        /// 加载需要上传的文件列表
        /// </summary>
        public void LoadingUploadList()
        {
            // Runs when GetFullDataVECTagsAsync delivers the tag types. Item creation is wrapped
            // in element.Dispatcher.Invoke, so the bound collection is changed on the thread that
            // created this view model.
            var action = new Action<IList<VECTagTypeModel>>((typeModels) =>
            {
                foreach (var file in files)
                {
                    // Opens each file only to read its length for the size label, and releases it
                    // before the item is built.
                    FileStream stream = new FileStream(file, FileMode.Open);
                    string fileSize = "（" + ConverterHelper.GetBufferSize(stream.Length) + "）";
                    //释放文件
                    stream.Dispose();
                    stream.Close();
                    stream = null;
                    // Invoke is synchronous, so items are added in the order of files, and the
                    // count set after the loop includes all of them.
                    element.Dispatcher.Invoke(new Action(() =>
                    {
                        // Each item gets its own new tag groups, so checking a tag on one file
                        // does not check it on another.
                        ObservableCollection<VECTagBindViewModel> vecTagBindViewModels = CreateVECTagBindViewModel(typeModels);
                        UploadListItemViewModel model = new UploadListItemViewModel()
                        {
                            ResName = System.IO.Path.GetFileNameWithoutExtension(file),
                            FileExtension = System.IO.Path.GetExtension(file),
                            VECMajorName = marjorModel.Name,
                            FileSize = fileSize,
                            FileName = file
                        };
                        // For png, jpg and bmp files, the local helper writes a 150-pixel copy to
                        // the temp folder and sets ThumbnailPath. ResTypeCommon then sets ImageBit
                        // again, and the path from the first call is kept when ResTypeCommon
                        // returns null.
                        model.ImageBit = GetResCloudThumbnail(model);
                        string thumbnailPath = null;
                        model.ImageBit = ResTypeCommon.GetResCloudThumbnail(model.FileName, out thumbnailPath);
                        model.ThumbnailPath = thumbnailPath ?? model.ThumbnailPath;
                        model.VECTagBindViewModels = vecTagBindViewModels;
                        model.OnDelete += Model_OnDelete;
                        // A .jgr file shows the warning panel when the trailer check fails; other
                        // files keep the item's default panel state.
                        if (System.IO.Path.GetExtension(model.FileName).ToLower() == ".jgr")
                        {
                            if (!this.CheckJgrFileSecrity(model.FileName))
                            {
                                model.CanNotUploadWarnPanelVisibility = Visibility.Visible;
                            }
                            else
                            {
                                model.CanNotUploadWarnPanelVisibility = Visibility.Collapsed;
                            }
                        }
                        UploadListItemViewModels.Add(model);
                    }));
                }
                // For example, three files give "一共3个文件".
                FileCountTip = string.Format("一共{0}个文件", UploadListItemViewModels.Count);
            });
            // Tags are fetched for the base subject id mapped from the selected subject, which is
            // not necessarily the selected id itself.
            int id = SchoolResourceViewModel.Instance.GetBaseMajorId(this.marjorModel.Id);
            vecTagServices.GetFullDataVECTagsAsync(id, Globals.LoginUserInfo.EnterpriseId, action);
        }
        /// <summary>
        /// 上传文件删除监听事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Model_OnDelete(object sender, EventArgs e)
        {
            // The sender must be an UploadListItemViewModel; the count tip is refreshed after
            // removal.
            UploadListItemViewModels.Remove((UploadListItemViewModel)sender);
            FileCountTip = string.Format("一共{0}个文件", UploadListItemViewModels.Count);
            if (UploadListItemViewModels.Count == 0)
            {
                UpButtonVisibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 获取资源云
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private BitmapImage GetResCloudThumbnail(UploadListItemViewModel model)
        {
            BitmapImage bit = null;
            // Drops the dot and lowercases the extension, so "Photo.PNG" matches "png".
            switch (Path.GetExtension(model.FileName).Replace(".", "").ToLower())
            {
                case "png":
                case "jpg":
                case "bmp":
                    // The temp thumbnail name is a new GUID plus the original extension, so
                    // thumbnails made for the same file twice do not overwrite each other.
                    string thumbFileName = Globals.appDataPathTemp + Guid.NewGuid() + Path.GetExtension(model.FileName);
                    ImageHandler imageHandler = new ImageHandler();
                    imageHandler.SmallPic(model.FileName, thumbFileName, 150);
                    bit = BitmapImageHelper.GetImage(thumbFileName);
                    model.ThumbnailPath = thumbFileName;
                    break;
                case "avi":
                case "mp4":
                    // Types other than png, jpg and bmp get a fixed icon from the application's
                    // packed resources; unknown extensions fall through to the generic icon.
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_video.png"));
                    break;
                case "unity3d":
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_3d.png"));
                    break;
                case "doc":
                case "docx":
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_word.png"));
                    break;
                case "xls":
                case "xlsx":
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_excel.png"));
                    break;
                case "ppt":
                case "pptx":
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_ppt.png"));
                    break;
                case "pdf":
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_pdf.png"));
                    break;
                case "swf":
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_flash.png"));
                    break;
                default:
                    bit = new BitmapImage(new Uri("pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/ResCloudThumbnail_other.png"));
                    break;
            }
            return bit;
        }
        /// <summary>
        /// 创建VECTagBindViewModel
        /// </summary>
        /// <param name="typeModels"></param>
        private ObservableCollection<VECTagBindViewModel> CreateVECTagBindViewModel(IList<VECTagTypeModel> typeModels)
        {
            // Builds one group per tag type, named after the type and holding a view model for
            // each of its tags.
            ObservableCollection<VECTagBindViewModel> vecTagBindViewModels = new ObservableCollection<VECTagBindViewModel>();
            foreach (var item in typeModels)
            {
                VECTagBindViewModel vecTagBindViewModel = new VECTagBindViewModel()
                {
                    VECTagTypeName = item.Name,
                };
                vecTagBindViewModel.UpLoadVECTagModels = new ObservableCollection<VECTagViewModel>();
                foreach (var tag in item.VECTags)
                {
                    VECTagViewModel tagModel = new VECTagViewModel()
                    {
                        Id = tag.Id,
                        Name = tag.Name,
                        TagTypeId = tag.TagTypeId
                    };
                    // FirstOrDefault yields 0 when the id is absent, so a tag is pre-checked only
                    // when its nonzero Id appears in selectTagId; an Id of 0 is never pre-checked.
                    var selectId = selectTagId.FirstOrDefault(x => x == tagModel.Id);
                    if (selectId != 0)
                    {
                        tagModel.IsChecked = true;
                    }
                    vecTagBindViewModel.UpLoadVECTagModels.Add(tagModel);
                }
                vecTagBindViewModels.Add(vecTagBindViewModel);
            }
            return vecTagBindViewModels;
        }
        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
        }

        #endregion
    }
}
