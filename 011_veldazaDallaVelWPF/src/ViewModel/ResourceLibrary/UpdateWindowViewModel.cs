/*
 * Backs a window that edits an existing resource: it checks the resource name as it is typed, lets
 * the user pick and shrink a thumbnail, loads the major tree and the tag groups from services, and
 * saves the changes. Bind starts an asynchronous major request; its callback builds the tree,
 * expands the path to SelectedMarjorID, publishes the tree on the UI dispatcher and then calls
 * BindTag. BindTag chains three requests (the resource's current tag ids, then the tag types for
 * the selected major's top-level ancestor, then filling the tag groups), so Id, SelectedMarjorID
 * and window must be set before Bind runs. Submit uploads a chosen thumbnail first and only saves
 * from that upload's completion handler; otherwise it saves directly. The parameterless
 * constructor leaves window null, but BindTag and updateRes call window.Dispatcher.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using System.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using ssk.Common;
using ssk.IO;
using log4net;
using System.Windows;
using System.Windows.Forms;
using veldaza.Communication.Services;
using veldaza.DallaVel.WPF.Control;
using System.Threading.Tasks;
using veldaza.Communication.Services.Model;
using RelayCommand = veldaza.DallaVel.WPF.Control.RelayCommand;

namespace veldaza.DallaVel.WPF.ViewModel.ResourceLibrary
{
    public class UpdateWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// 空构造
        /// </summary>
        public UpdateWindowViewModel() { }

        /// <summary>
        /// 当前窗口
        /// </summary>
        public Window window = null;

        /// <summary>
        /// 切换窗口用
        /// </summary>
        /// <param name="window"></param>
        public UpdateWindowViewModel( Window window )
        {
            // Kept so the asynchronous callbacks in BindTag and updateRes can marshal onto this
            // window's dispatcher and so a successful save can close it.
            this.window = window;
        }

        /// <summary>
        /// 资源ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize { get; set; }

        /// <summary>
        /// 保存的资源信息类
        /// </summary>
        public ResInfo UpdateResInfo { get; set; }

        /// <summary>
        /// 保存当前文件的标签
        /// </summary>
        private IList<int> SelectTagId { get; set; }

        /// <summary>
        /// Id of the top-level ancestor of the selected major, computed by GetBaseMajorId inside
        /// BindTag and passed to the tag service to choose which tag types load.
        /// </summary>
        private int baseMarjorId { get; set; }

        /// <summary>
        /// 修改的文件专业ID （ 学科 ）
        /// </summary>
        private int _selectedMarjorID = 0;
        /// <summary>
        /// Raises no change notification. TreeViewBind reads it to preselect and expand the
        /// matching tree node, SelectedItemChangedCommand overwrites it, and updateRes saves it as
        /// MajorId2.
        /// </summary>
        public int SelectedMarjorID
        {
            get { return _selectedMarjorID; }
            set
            {
                _selectedMarjorID = value;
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
                // The rules are checked in order and the first one that fails sets the message;
                // for example, a 51-character name gives the "当前 51 个字符" message even if it also
                // holds illegal characters. A non-empty ErrorMessage is what makes SubmitExecute
                // refuse to save.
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

        private VECTagServices vecTagServices = new VECTagServices( );
        private FrameworkElement element = new FrameworkElement( );
        
        /// <summary>
        /// Starts as "全部" to match the root entry that TreeViewBind inserts with Id 0 and marks as
        /// selected.
        /// </summary>
        private string vecMajorName = "全部";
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
        /// Replaced by a new collection on every BindTag call, and each entry groups the tags of
        /// one tag type; GetCheckedTagModels reads the check marks from it when saving.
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
                NotifyPropertyChanged( "VECTagBindViewModels" );
            }
        }

        /// <summary>
        /// 专业下拉框的集合
        /// </summary>
        private ObservableCollection<MajorInfo> _majorInfoList = new ObservableCollection<MajorInfo>( );

        public ObservableCollection<MajorInfo> MajorInfoList
        {
            get { return _majorInfoList; }
            set
            {
                _majorInfoList = value;
                NotifyPropertyChanged( "MajorInfoList" );
            }
        }

        veldaza.DallaVel.WPF.Control.RelayCommand selectThumbnail = null;
        public ICommand SelectThumbnail
        {
            get
            {
                if ( selectThumbnail == null )
                {
                    // On OK with an existing file, writes a shrunk copy (SmallPic is passed 150)
                    // to the temp folder under a new GUID name that keeps the source extension, so
                    // repeated picks never overwrite each other. ThumbnailPath is set only after
                    // the copy and preview both succeed, so a failure leaves the previous choice
                    // in place. Cancel does nothing, and errors are logged and shown in a message
                    // box.
                    selectThumbnail = new veldaza.DallaVel.WPF.Control.RelayCommand( new Action<object>( param => {
                        OpenFileDialog openFileDialog = new OpenFileDialog( );
                        openFileDialog.Filter = FileDialogFilter.PictureFilter;
                        if ( openFileDialog.ShowDialog( ) == DialogResult.OK )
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
                                catch( Exception ex )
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


        RelayCommand _treeViewItemOpenExpandelCommand = null;
        public ICommand TreeViewItemOpenExpandelCommand
        {
            get
            {
                if ( _treeViewItemOpenExpandelCommand == null )
                    _treeViewItemOpenExpandelCommand = new RelayCommand( new Action<object>( param => {
                        var ex = param as ExCommandParameter;
                        var majorInfo = ex.Parameter as MajorInfo;
                        majorInfo.IsExpanded = !majorInfo.IsExpanded;
                    } ) );
                return _treeViewItemOpenExpandelCommand;
            }
        }


        RelayCommand _selectedItemChangedCommand = null;
        public ICommand SelectedItemChangedCommand
        {
            get
            {
                if ( _selectedItemChangedCommand == null )
                    _selectedItemChangedCommand = new RelayCommand( new Action<object>( param => {
                        var ex = param as ExCommandParameter;
                        // A null parameter, which means no node is selected, is ignored. Otherwise
                        // the major id and display name are updated and the tags are reloaded,
                        // because the tag types depend on the new major's top-level ancestor.
                        if ( ex.Parameter == null )
                            return;
                        var majorInfo = ex.Parameter as MajorInfo;
                        SelectedMarjorID = majorInfo.MyMajorModel.Id;
                        VECMajorName = majorInfo.MajorName;
                        BindTag( );
                    } ) );
                return _selectedItemChangedCommand;
            }
        }
            

        RelayCommand _Submit = null;
        public ICommand Submit
        {
            get
            {
                if ( _Submit == null )
                    _Submit = new RelayCommand( new Action<object>( param => SubmitExecute( param ) ) );
                return _Submit;
            }
        }

        /// <summary>
        /// 获取绑定的列表中被选择的对象集合
        /// </summary>
        /// <returns></returns>
        private List<VECTagModel> GetCheckedTagModels( )
        {
            // Flattens the checked tags of all groups into new models; each model's TagTypeId
            // comes from the group's Id, not from the tag's own TagTypeId. The list is empty when
            // nothing is checked.
            List<VECTagModel> list = new List<VECTagModel>( );
            foreach ( var v in VECTagBindViewModels )
            {
                var item = v.UpLoadVECTagModels.Where( x => x.IsChecked );
                foreach ( var it in item )
                {
                    var model = new VECTagModel( );
                    model.Id = it.Id;
                    model.TagTypeId = v.Id;
                    model.Name = it.Name;
                    list.Add( model );
                }
            }
            return list;
        }

        /// <summary>
        /// 更新资源
        /// </summary>
        private void updateRes( )
        {
            // MajorId is cleared to 0 and the chosen major goes into MajorId2; the enterprise and
            // the creator are taken from the logged-in user.
            UpdateResInfo.MyResourcesModel.Name = this.ResName;
            UpdateResInfo.MyResourcesModel.MajorId = 0;
            UpdateResInfo.MyResourcesModel.MajorId2 = this.SelectedMarjorID;
            UpdateResInfo.MyResourcesModel.EnterpriseId = Globals.LoginUserInfo.EnterpriseId;
            UpdateResInfo.MyResourcesModel.Creator = Globals.LoginUserInfo.CustomerId;
            Action<int> actionUpdateCompleted = new Action<int>( id => {
                // A returned id greater than 0 counts as success. Success refreshes the shared
                // resource list, closes the window through its dispatcher and shows a tooltip.
                // Failure shows a tooltip and hides the wait overlay so the user can edit and
                // submit again.
                if ( id > 0 )
                {
                    SchoolResourceViewModel.Instance.SearchRes( );
                    window.Dispatcher.Invoke( new Action( ( ) => {
                        window.Close( );
                    } ) );
                    Globals.ShowToolTip( "保存成功" );
                }
                else
                {
                    Globals.ShowToolTip( "保存失败" );
                    window.Dispatcher.Invoke( new Action( ( ) => {
                        IsWaitVisibility = System.Windows.Visibility.Collapsed;
                    } ) );
                }                
            } );

            // The checked tags are collected just before the call, so they reflect the check boxes
            // at submit time rather than at load time.
            List<VECTagModel> list = GetCheckedTagModels( );
            UpdateResInfo.MyResourcesModel.VECTagModels = list;
            VECResourceServices r = new VECResourceServices( );
            r.UpdateVECResources( UpdateResInfo.MyResourcesModel, actionUpdateCompleted, Globals.OperationSystem, Globals.SoftVersion, "共享资源库", ResName );
        }

        /// <summary>
        /// 上传缩略图
        /// </summary>
        /// <param name="path">路径</param>
        private void UploadThumbnail( string path )
        {
            // The upload runs on a new task. Both handlers are attached before Start so no outcome
            // is missed, and the resource itself is saved only from the completion handler.
            Task task = new Task(() => {
                UploadThumbnail command = new UploadThumbnail();
                command.UploadFaulted += uploadThumbnail_UploadFaulted;
                command.UploadCompleted += uploadThumbnail_UploadCompleted;
                command.Start( path );
            } );

            task.Start();

        }

        private void uploadThumbnail_UploadCompleted( object o, string path )
        {
            // Stores the server path returned by the upload before saving, so the update sends the
            // new thumbnail.
            UpdateResInfo.MyResourcesModel.PicturePath = path;
            updateRes( );
        }

        private void uploadThumbnail_UploadFaulted( object sender, EventArgs e )
        {
            Globals.ShowToolTip( "缩略图上传失败。" );
            // The resource is not saved when the thumbnail upload fails; the overlay is only
            // hidden so the user can retry.
            IsWaitVisibility = System.Windows.Visibility.Collapsed;
        }


        /// <summary>
        /// 保存资源
        /// </summary>
        /// <param name="param"></param>
        private void SubmitExecute( object param )
        {
            // Saving proceeds only when ErrorMessage is empty. The wait overlay is shown before
            // any asynchronous work; only the failure paths hide it again, and success closes the
            // window instead.
            bool boolMarjorID = true;
            if ( !string.IsNullOrWhiteSpace( ErrorMessage ) )
            {
                boolMarjorID = false;
            }
            if (boolMarjorID)
            {
                IsWaitVisibility = System.Windows.Visibility.Visible;
                if ( !string.IsNullOrEmpty( ThumbnailPath ) )
                {
                    UploadThumbnail( ThumbnailPath );
                }
                else
                {
                    updateRes( );
                }
            }
            
        }

        /// <summary>
        /// 绑定专业树
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<MajorInfo> Bind( ObservableCollection<MajorInfo> nodes )
        {
            // Turns the flat list into a tree: nodes with ParentId 0 become roots, and every other
            // node is attached under the parent that FindDownward finds anywhere in the flat list
            // or under it. Example: A(Id 1, Parent 0), B(2, Parent 1), C(3, Parent 2) gives A as a
            // root, B under A and C under B, each child at Level 1 whatever its depth. A node
            // whose parent is missing is left out of the tree.
            ObservableCollection<MajorInfo> nodeList = new ObservableCollection<MajorInfo>( );

            for ( int i = 0; i < nodes.Count; i++ )
            {
                if ( nodes[i].MyMajorModel.ParentId == 0 )
                    nodeList.Add( nodes[i] );
                else
                {
                    MajorInfo parent = FindDownward( nodes, nodes[i].MyMajorModel.ParentId );
                    if ( parent != null )
                    {
                        nodes[i].Level = 1;
                        parent.MajorInfoList.Add( nodes[i] );
                    }
                }
            }
            return nodeList;
        }

        /// <summary>
        /// A depth-first search that returns the first node with the given Id. It returns null for
        /// a null list or when nothing matches.
        /// </summary>
        private MajorInfo FindDownward( ObservableCollection<MajorInfo> nodes, int ParentId )
        {
            if ( nodes == null )
                return null;
            for ( int i = 0; i < nodes.Count; i++ )
            {
                if ( nodes[i].MyMajorModel.Id == ParentId )
                    return nodes[i];
                MajorInfo node = FindDownward( nodes[i].MajorInfoList, ParentId );
                if ( node != null )
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Expands the node with the given Id, then repeats with its ParentId, searching only the
        /// flat list. With the chain A(1) ← B(2) ← C(3) and Id 3, it expands C, B and A, then stops
        /// at ParentId 0 because no node has that Id.
        /// </summary>
        private void TreeParentIDBind( ObservableCollection<MajorInfo> nodes, int Id )
        {
            MajorInfo item = nodes.FirstOrDefault( o => o.MyMajorModel.Id == Id );
            if ( item != null )
            {
                item.IsExpanded = true;
                TreeParentIDBind( nodes, item.MyMajorModel.ParentId );
            }
        }


        /// <summary>
        /// Public entry point. TreeViewBind reads SelectedMarjorID and BindTag reads Id, so both
        /// need their values first.
        /// </summary>
        public void Bind( )
        {
            TreeViewBind( );
        }

        private void TreeViewBind( )
        {
            // Every returned major becomes a node at Level 0, with Bind later lowering children to
            // Level 1. The node matching SelectedMarjorID is selected and expanded, and its name
            // is shown.
            Action<IList<VECMajorModel>> actionGetVECMajorCompleted = new Action<IList<VECMajorModel>>( result => {
                ObservableCollection<MajorInfo> nodes = new ObservableCollection<MajorInfo>( );
                foreach ( VECMajorModel item in result )
                {
                    MajorInfo majorInfo = new MajorInfo( item, 1 );
                    if ( majorInfo.MyMajorModel.Id == SelectedMarjorID )
                    {
                        majorInfo.IsSelected = true;
                        majorInfo.IsExpanded = true;
                        VECMajorName = majorInfo.MajorName;
                    }
                    majorInfo.Level = 0;
                    majorInfo.TreeViewItemOpenExpandelCommand = TreeViewItemOpenExpandelCommand;
                    nodes.Add( majorInfo );
                }
                TreeParentIDBind( nodes, SelectedMarjorID );
                // The tree is built and assigned on the application dispatcher because
                // MajorInfoList is bound. The "全部" node (Id 0, ParentId -1, Level -1) goes in
                // front. BindTag runs only after this Invoke returns, so GetBaseMajorId sees the
                // finished tree.
                System.Windows.Application.Current.Dispatcher.Invoke( new Action(()=> {
                    MajorInfoList = Bind( nodes );
                    MajorInfoList.Insert( 0, new MajorInfo( ) { Level = -1, MajorType = 1, MyMajorModel = new VECMajorModel( ) { Id = 0, ParentId = -1, Name = "全部" }, IsSelected = true, IsExpanded = true} );
                } ) );
                BindTag( );
            } );
            VECMajorServices majorServices = new VECMajorServices( );
            majorServices.GetVECMajorsList( actionGetVECMajorCompleted );
        }

        private void BindTag( )
        {
            // The new collection is published before any request is made, and the callback fills
            // it only if it is still the current one. A slower response from an earlier call, such
            // as after a quick change of selection, is therefore dropped instead of mixing in old
            // tags.
            ObservableCollection<VECTagBindViewModel> targetTagBindViewModels = new ObservableCollection<VECTagBindViewModel>( );
            VECTagBindViewModels = targetTagBindViewModels;
            Action<IList<VECTagTypeModel>> actionFillTagType = new Action<IList<VECTagTypeModel>>( typeModels => {
                window.Dispatcher.Invoke( new Action( ( ) => {
                    if ( targetTagBindViewModels != VECTagBindViewModels )
                        return;
                    foreach ( var item in typeModels )
                    {
                        VECTagBindViewModel viewModel = new VECTagBindViewModel( ) { VECTagTypeName = item.Name };

                        viewModel.UpLoadVECTagModels = new ObservableCollection<VECTagViewModel>( );
                        foreach ( var tag in item.VECTags )
                        {
                            VECTagViewModel tagModel = new VECTagViewModel( ) { Id = tag.Id, Name = tag.Name, TagTypeId = tag.TagTypeId };
                            // A tag starts checked when its id is among the resource's existing
                            // tag ids; if no list came back, every tag starts unchecked.
                            if ( SelectTagId != null && SelectTagId.FirstOrDefault( x => x == tagModel.Id ) != 0 )
                            {
                                tagModel.IsChecked = true;
                            }
                            viewModel.UpLoadVECTagModels.Add( tagModel );
                        }

                        // Tag types without any tags are not shown.
                        if ( viewModel.UpLoadVECTagModels.Count > 0 )
                            targetTagBindViewModels.Add( viewModel );
                    }
                } ) );

            } );
            VECTagServices vecTagServices = new VECTagServices( );
            Action<IList<int>> actionGetResTag = new Action<IList<int>>( list => {
                // The base major is worked out here, after the resource's tags arrive, so it uses
                // the tree and the SelectedMarjorID current at that moment.
                SelectTagId = list;
                baseMarjorId = GetBaseMajorId( SelectedMarjorID );
                vecTagServices.GetFullDataVECTagsAsync( baseMarjorId, Globals.LoginUserInfo.EnterpriseId, actionFillTagType );
            } );

            vecTagServices.GetResourceTagList( Id, actionGetResTag );
        }

        /// <summary>
        /// 判断集合和集合下面的子集合有无此Id
        /// </summary>
        /// <param name="id">要匹配的 Id</param>
        /// <param name="list">匹配的集合</param>
        /// <returns>是否含有</returns>
        private bool Find( int id, IList<MajorInfo> list )
        {
            // Recursively searches the children depth-first by MajorInfo.Id and stops at the first
            // match. An empty list returns false.
            bool b = false;
            foreach ( MajorInfo info in list )
            {
                if ( info.Id == id )
                {
                    return true;
                }
                b = Find( id, info.MajorInfoList );
                if ( b )
                {
                    break;
                }
            }
            return b;
        }

        /// <summary>
        /// 获取专业树中判断第一级的Id
        /// </summary>
        /// <param name="selectMajorId">当前目录下对于的 专业Id</param>
        /// <returns></returns>
        public int GetBaseMajorId( int selectMajorId )
        {
            // Returns the Id of the top-level entry that either is selectMajorId or holds it
            // somewhere below, or 0 if none does. Example: with A(1) holding B(2), which holds
            // C(3), the value 3 does not match A, but Find locates it under A, so the result is 1.
            int baseMajorId = 0;
            foreach ( var item in MajorInfoList )
            {
                if ( item.Id == selectMajorId )
                {
                    baseMajorId = item.Id;
                    break;
                }
                else
                {
                    bool b = Find( selectMajorId, item.MajorInfoList );
                    if ( b )
                    {
                        baseMajorId = item.Id;
                        break;
                    }
                }
            }
            return baseMajorId;
        }

    }

}
