/*
 * Backs one entry in a list of files waiting to be uploaded: it holds the file's display data,
 * checks the resource name as it is set, lets the user pick a shrunk thumbnail, and hands deletion
 * to its owner through an event. The name rules and the thumbnail steps are the same as those in
 * UpdateWindowViewModel. The tag groups, the major name and the warning-panel visibility are plain
 * bindable properties that this class only stores.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

using System.Windows;
using System.Windows.Input;
using ssk.Common;
using ssk.IO;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using log4net;
using System.Windows.Media.Imaging;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    public class UploadListItemViewModel : BaseViewModel
    {
        public UploadListItemViewModel( ) { }

        /// <summary>
        /// Raised by the Delete command with this item as sender; the item does not remove itself,
        /// so the subscriber has to remove it from its list.
        /// </summary>
        public event EventHandler OnDelete;

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize { get; set; }

        private string fileName;
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
                NotifyPropertyChanged( "FileName" );
            }
        }

        /// <summary>
        /// 缩略图路径
        /// </summary>
        public string ThumbnailPath { get; set; }

        private BitmapImage imageBit;

        /// <summary>
        /// 缩略图
        /// </summary>
        public BitmapImage ImageBit
        {
            get
            {
                return imageBit;
            }
            set
            {
                imageBit = value;
                NotifyPropertyChanged( "ImageBit" );
            }
        }

        private string resName;
        /// <summary>
        /// 资源名称
        /// </summary>
        public string ResName
        {
            get
            {
                return resName;
            }
            set
            {
                resName = value;
                // The checks run in order and the first one that fails sets the message; a name
                // that passes all of them clears ErrorMessage to an empty string. ErrorMessage
                // stays null until ResName is first assigned.
                if ( string.IsNullOrWhiteSpace( resName ) )
                {
                    ErrorMessage = "资源名称不能为空";
                }
                else if ( resName.Length > 50 )
                {
                    ErrorMessage = string.Format( "资源名称不能超过50个字符，当前 {0} 个字符", resName.Length );
                }
                else if ( CommonMethod.IsErrorStr( resName, "/,\\,:,*,?,\",<,>,|,;" ) )
                {
                    ErrorMessage = "资源名称不能包含非法字符 /\\:*?\"<>| ";
                }
                else
                {
                    ErrorMessage = "";
                }
                RaisePropertyChanged( "ResName" );
            }
        }

        private string fileExtension;
        /// <summary>
        /// 文件名后缀
        /// </summary>
        public string FileExtension
        {
            get
            {
                return fileExtension;
            }
            set
            {
                fileExtension = value;
                NotifyPropertyChanged( "FileExtension" );
            }
        }

        private string vecMajorName;
        public string VECMajorName
        {
            get
            {
                return vecMajorName;
            }
            set
            {
                vecMajorName = value;
                RaisePropertyChanged( "VECMajorName" );
            }
        }

        private string errorMessage;

        /// <summary>
        /// 文件名不符合规范时 提示
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
                RaisePropertyChanged( "ErrorMessage" );
            }
        }

        /// <summary>
        /// Each entry groups the tags of one tag type, and setting a new collection raises a change
        /// notification so the bound list refreshes.
        /// </summary>
        private ObservableCollection<VECTagBindViewModel> vecTagBindViewModels = new ObservableCollection<VECTagBindViewModel>( );
        public ObservableCollection<VECTagBindViewModel> VECTagBindViewModels
        {
            get
            {
                return vecTagBindViewModels;
            }
            set
            {
                vecTagBindViewModels = value;
                RaisePropertyChanged( "VECTagBindViewModels" );
            }
        }

        /// <summary>
        /// Starts Collapsed, and nothing in this class changes it; the value must be set from
        /// outside.
        /// </summary>
        private Visibility canNotUploadWarnPanelVisibility = Visibility.Collapsed;
        /// <summary>
        /// 当存在错误时显示警告
        /// </summary>
        public Visibility CanNotUploadWarnPanelVisibility
        { 
            get
            {
                return canNotUploadWarnPanelVisibility;
            }
            set
            {
                canNotUploadWarnPanelVisibility = value;
                RaisePropertyChanged( "CanNotUploadWarnPanelVisibility" );
            }
        }

        RelayCommand selectThumbnail = null;
        public ICommand SelectThumbnail
        {
            get
            {
                if ( selectThumbnail == null )
                {
                    // On OK with an existing file, a shrunk copy (SmallPic is passed 150) is
                    // written to the temp folder under a new GUID name that keeps the extension.
                    // ThumbnailPath changes only after the preview loads, so a failure keeps the
                    // earlier choice. Errors are logged and shown in a message box, and Cancel
                    // does nothing.
                    selectThumbnail = new RelayCommand( new Action<object>( param => {
                        System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog( );
                        openFileDialog.Filter = FileDialogFilter.PictureFilter;
                        if ( openFileDialog.ShowDialog( ) == System.Windows.Forms.DialogResult.OK )
                        {
                            if ( System.IO.File.Exists( openFileDialog.FileName ) )
                            {
                                try
                                {
                                    string tempPath = Globals.appDataPathTemp + Guid.NewGuid( ) + Path.GetExtension( openFileDialog.FileName );
                                    ImageHandler imageHandler = new ImageHandler( );
                                    imageHandler.SmallPic( openFileDialog.FileName, tempPath, 150 );
                                    ImageBit = BitmapImageHelper.GetImage( tempPath );
                                    ThumbnailPath = tempPath;
                                }
                                catch ( Exception ex )
                                {
                                    LogManager.GetLogger( "Error" ).Error( ex.ToString( ), ex );
                                    System.Windows.MessageBox.Show( ex.Message );
                                }
                            }
                        }
                    } ) );
                }

                return selectThumbnail;
            }
        }

        RelayCommand delete = null;
        public ICommand Delete
        {
            get
            {
                if ( delete == null )
                {
                    delete = new RelayCommand( new Action<object>( param => {
                        // Raising the event without subscribers is skipped, so Delete does nothing
                        // when no owner has subscribed.
                        if ( OnDelete != null )
                        {
                            OnDelete( this, EventArgs.Empty );
                        }
                    } ) );
                }
                return delete;
            }
        }
    }
}
