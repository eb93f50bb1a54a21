/*
 * Shows one page of a school resource library: a tree of majors, tag filters, a pager and a list
 * of resources, each of which can be downloaded, opened, copied, deleted or revealed in Explorer.
 * The constructor's flag chooses one of two shared view model instances. The page installs a
 * paging callback on that instance and sets it as DataContext before the XAML is built. Tree menu
 * clicks go through Action with a verb string, and resource buttons and menus go through
 * DownLoadOrPlay with the control's Header or Tag text. Server work goes through
 * TerminalPool.AsyncRead callbacks that end the call and marshal UI changes to the dispatcher, and
 * every local cache path is checked with IsInsideFolder before it is used.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.Model.WebModel;
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using veldaza.Communication;
using veldaza.Transmission;
using veldaza.UILibrary.Controls;
using log4net;
using ssk.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// SchoolResource.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class SchoolResource : Page
    {
        /// <summary>
        /// Static and shared by every instance of this page. The most recently constructed page
        /// sets it, while each instance's handlers use that instance's own view model.
        /// </summary>
        public static veldaza.DallaVel.WPF.ViewModel.ResourceLibrary.SchoolResourceViewModel currentSchoolResourceViewModel;
        /// <summary>
        /// Set by SchoolResource_Checked to the ResInfo behind the checked radio button; stays null
        /// until one is checked.
        /// </summary>
        public ResInfo CurrentSelectResinfo = null;
        /// <summary>
        /// True binds the page to Instance and shows the upload panel; false binds it to
        /// AddResourcesInstance and hides that panel.
        /// </summary>
        private bool from = false;
        private SchoolResourceViewModel pageViewModel;

        public SchoolResource(bool _from)
        {
            from = _from;
            // Paging callback the view model calls after a load: it shows the total, syncs the
            // pager and scrolls back to the top. The view model's PageIndex is zero-based and the
            // pager's is one-based, so PageIndex 0 shows as page 1.
            Action<int, bool> method = delegate (int totalCount, bool isSearch)
            {
                this.tbTotal.Text = totalCount.ToString();
                dataPager.TotalCount = totalCount;
                dataPager.PageIndex = pageViewModel.PageIndex + 1;
                this.scrollCompany.ScrollToVerticalOffset(0);
            };
            if (from)
            {
                // pageChangeAction is a single field on a shared instance, so each new page built
                // with the same flag overwrites the callback of any earlier page.
                ViewModel.ResourceLibrary.SchoolResourceViewModel.Instance.pageChangeAction = method;
                currentSchoolResourceViewModel = ViewModel.ResourceLibrary.SchoolResourceViewModel.Instance;
            }
            else
            {
                ViewModel.ResourceLibrary.SchoolResourceViewModel.AddResourcesInstance.pageChangeAction = method;
                currentSchoolResourceViewModel = ViewModel.ResourceLibrary.SchoolResourceViewModel.AddResourcesInstance;
            }
            pageViewModel = currentSchoolResourceViewModel;
            // DataContext is assigned before InitializeComponent so bindings declared in the XAML
            // resolve against the view model when the page is first built.
            this.DataContext = pageViewModel;
            this.InitializeComponent();
            this.Loaded += SchoolResource_Loaded;
        }

        public Action doubleAction;
        /// <summary>
        /// Runs the main constructor first, so the view model and callback are set up before
        /// doubleAction is stored.
        /// </summary>
        public SchoolResource(bool _from, Action _doubleAction):this(_from)
        {
            doubleAction = _doubleAction;
        }

        /// <summary>
        /// The upload panel is only visible on pages built with from = true, so btnUpLoad_Click
        /// only runs on pages whose view model is Instance.
        /// </summary>
        private void SchoolResource_Loaded(object sender, RoutedEventArgs e)
        {
            if (from)
            {
                spUpload.Visibility = Visibility.Visible;
            }
            else
            {
                spUpload.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Ignores senders that are not a VECResourcesPageModel. Otherwise it reloads the list
        /// through the view model and shows a toast with the uploaded resource's name.
        /// </summary>
        private void UploadPool_UploadCompleted(object sender, EventArgs e)
        {
            VECResourcesPageModel model = sender as VECResourcesPageModel;
            if (model == null)
                return;
            pageViewModel.ReLoadAndRemoveLocalData();
            Globals.ShowToolTip(string.Format("资源：{0}，上传完成。", model?.Name));
        }

        /// <summary>
        /// Clears the busy ring on the first listed resource whose Id matches the removed download.
        /// It also sets LocalName to name plus file type; for example, Name "Lesson1" with FileType
        /// ".mp4" gives "Lesson1.mp4".
        /// </summary>
        private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
        {
            DownloadModel<object> dModel = sender as DownloadModel<object>;
            foreach(ResInfo res in pageViewModel.ResList)
            {
                if(res!=null && res.Id==dModel.Id)
                {
                    res.IsVisRing = false;
                    res.LocalName = res.Name + dModel.FileType;
                    break;
                }
            }
        }

        /// <summary>
        /// Marks the matching resource as downloaded, which makes RadioButton_MouseDoubleClick open
        /// the local file instead of downloading again. Nothing happens if the resource is no
        /// longer in the current ResList, for example after a page change.
        /// </summary>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            DownloadModel<object> dModel = sender as DownloadModel<object>;
            ResInfo res = null;
            if (dModel.IsPublic)
            {
                res = pageViewModel.ResList.FirstOrDefault(x => x.Id == dModel.Id);
            }
            else
            {
                res = pageViewModel.ResList.FirstOrDefault(x => x.Id == dModel.Id);
            }
            if (res != null)
            {
                res.IsVisRing = false;
                res.Downloaded = true;
                res.LocalName = res.Name + dModel.FileType;
                Globals.ShowToolTip(string.Format("资源：{0}，下载完成。", res.Name));
            }
        }

        private void tvMajor_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void tvMajor_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        /// <summary>
        /// Right-clicking a node focuses its tree item so that node is the one the context menu
        /// acts on; marking the event handled stops further processing of the press.
        /// </summary>
        private void tvMajor_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            CustomerTreeViewItem item = VisualUpwardSearch<CustomerTreeViewItem>(e.OriginalSource as DependencyObject) as CustomerTreeViewItem;

            if (item != null)
            {
                item.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// 帮助函数：指定对象源往上游寻找某种类型对象
        /// </summary>
        private DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // Matches the exact runtime type only, so subclasses of T are skipped. It returns null
            // once it passes the visual root, and the caller casts the result.
            while (source != null && source.GetType() != typeof(T))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source;
        }

        private void TreeMenuItemAdd_Click(object sender, RoutedEventArgs e)
        {
            Action(sender, "Add");
        }

        private void TreeMenuItemDel_Click(object sender, RoutedEventArgs e)
        {
            Action(sender, "Del");
        }

        private void TreeMenuItemUpdate_Click(object sender, RoutedEventArgs e)
        {
            Action(sender, "Update");
        }

        /// <summary>
        /// type:Add/Del/Update
        /// </summary>
        private void Action(object sender, string name)
        {
            // The clicked menu item inherits the MajorInfo of the tree node it was opened on, so
            // model is that node.
            System.Windows.Controls.Control _sender = sender as System.Windows.Controls.Control;
            MajorInfo model = _sender.DataContext as MajorInfo;

            switch (name)
            {
                case "Add":
                    // The new child takes the clicked node's Id as ParentId, with -1 mapped to 0,
                    // which the code below treats as a top-level major. Its Level is one deeper
                    // than the clicked node.
                    MajorInfo newModel = new MajorInfo()
                    {
                        MyMajorModel = new VECMajorModel() { 
                            ParentId = model.MyMajorModel.Id == -1 ? 0 : model.MyMajorModel.Id, 
                            EnterpriseId = veldaza.DallaVel.WPF.Globals.LoginUserInfo.EnterpriseId, 
                            IsDel = false, 
                            UpdateTime = DateTime.Now.Ticks 
                        },
                        Level = model.Level + 1,
                        IsSelected = false
                    };
                    // The dialog edits newModel.MyMajorModel. On OK, its MajorModel supplies the
                    // Id and ParentId used below.
                    CreateMajorWindow addMajorwindow = new CreateMajorWindow(newModel.MyMajorModel);
                    addMajorwindow.Owner = Globals.mainWindowNew;
                    addMajorwindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    addMajorwindow.ShowDialog();
                    if (addMajorwindow.DialogResult.HasValue && addMajorwindow.DialogResult.Value)
                    {
                        VECMajorModel majorModel = addMajorwindow.MajorModel;
                        // The expand command is copied from the view model so the new node can
                        // expand like the existing ones.
                        newModel.TreeViewItemOpenExpandelCommand = pageViewModel.TreeViewItemOpenExpandelCommand;
                        newModel.Id = majorModel.Id;
                        model.IsExpanded = true;
                        Application.Current.Dispatcher.Invoke(new Action(delegate {
                            // A ParentId of 0 puts the node in the root collection; any other
                            // value adds it under the clicked node, which was just expanded to
                            // show it.
                            if (majorModel.ParentId == 0)
                            {
                                pageViewModel.MajorModels.Add(newModel);
                            }
                            else
                            {
                                model.MajorInfoList.Add(newModel);                                
                            }
                        }));
                    }
                    break;
                case "Del":
                    if (CustomerMssageBox.Question("是否确定删除该分类？"))
                    {
                        // Sends DeleteVECMajor with the major's Id, plus log arguments naming the
                        // module and the major.
                        TerminalPool.AsyncRead<int>(TerminalPool.CommandList["DeleteVECMajor"].SetValue(
                            new string[] { model.MyMajorModel.Id.ToString() }).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion,
                            "共享资源库", model.MajorName, "", ""),
                        delegate (IAsyncResult iar2)
                        {
                            try
                            {
                                // The IAsyncResult is cast to the remoting AsyncResult to recover
                                // the delegate. EndInvoke on that delegate returns the server's
                                // int or rethrows its exception, which the catch below logs.
                                System.Runtime.Remoting.Messaging.AsyncResult ar = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                                TerminalPool.OnRead<int> d = (TerminalPool.OnRead<int>)ar.AsyncDelegate;
                                int result = d.EndInvoke(iar2);
                                // A nonzero result removes the node from wherever it sits in the
                                // tree, on the UI thread because the tree collections are bound.
                                if (result != 0)
                                    Application.Current.Dispatcher.Invoke(new Action(delegate {
                                        RemoveTreeItem(pageViewModel.MajorModels, model.MyMajorModel.Id);
                                    }));
                            }
                            catch (Exception ex)
                            {
                                ILog Log = LogManager.GetLogger("Error");
                                Log.Error(ex.Message, ex);
                            }
                        });
                    }
                    break;
                case "Update":
                    // Opens the same dialog in edit mode; on OK only the name is copied back into
                    // the displayed node.
                    CreateMajorWindow updateMajorwindow = new CreateMajorWindow(model.MyMajorModel, true);
                    updateMajorwindow.Title = "编辑专业";
                    updateMajorwindow.Owner = Globals.mainWindowNew;
                    updateMajorwindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    updateMajorwindow.ShowDialog();
                    if (updateMajorwindow.DialogResult.HasValue && updateMajorwindow.DialogResult.Value)
                    {
                        model.MajorName = updateMajorwindow.MajorModel.Name;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Searches depth first. It removes the first match at this level, or recurses into each
        /// child's list and stops after the first child subtree that reports a removal. The removed
        /// item is returned only from the level where it was found.
        /// </summary>
        private MajorInfo RemoveTreeItem(System.Collections.ObjectModel.ObservableCollection<MajorInfo> majorInfoList, int majorId)
        {
            MajorInfo model = majorInfoList.FirstOrDefault(m => m.MyMajorModel.Id == majorId);
            if (model != null)
            {
                majorInfoList.Remove(model);
                return model;
            }
            else
            {
                foreach(MajorInfo minfo in majorInfoList)
                {
                    var m1 = RemoveTreeItem(minfo.MajorInfoList, majorId);
                    if (m1 != null)
                        break;
                }
            }
            return null;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                ResInfo resinfo = mi.DataContext as ResInfo;
                // Menu items pass their Header as the verb, while buttons pass their Tag.
                DownLoadOrPlay(resinfo, mi.Header);
            }
        }

        private void btnDownLoadOrPlay_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                ResInfo resinfo = btn.DataContext as ResInfo;
                DownLoadOrPlay(resinfo, btn.Tag);
            }
        }

        /// <summary>
        /// Chooses the action by the text of o: "下载" downloads, "打开" opens, "复制" copies, "删除"
        /// deletes, and any text without its own branch reveals the file in Explorer. A null o
        /// throws inside the try, and the outer catch logs it.
        /// </summary>
        private void DownLoadOrPlay(ResInfo resinfo, object o)
        {
            try
            {
                if (o.ToString() == "下载")
                {
                    // .jgr resources need valid authorization. If it is missing, the authorization
                    // window opens, and the flag is tested again so that authorizing there lets
                    // the download continue.
                    if (resinfo.Extend.Contains(".jgr"))
                    {
                        if (!Globals.AuthValid)
                        {
                            View.More.Authorization autWin = new View.More.Authorization();
                            autWin.Owner = Globals.mainWindowNew;
                            autWin.ShowDialog();
                        }
                        if (!Globals.AuthValid)
                            return;
                    }
                    // Asks the server whether this resource may be downloaded; a false result only
                    // shows a "not authorized" toast.
                    TerminalPool.AsyncRead<bool>(TerminalPool.CommandList["IsCanBeDownload"].SetValue(new string[] { resinfo.Id.ToString() }),
                        delegate (IAsyncResult iar2)
                        {
                            try
                            {
                                System.Runtime.Remoting.Messaging.AsyncResult ar = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                                TerminalPool.OnRead<bool> d = (TerminalPool.OnRead<bool>)ar.AsyncDelegate;
                                bool result = d.EndInvoke(iar2);
                                if (result)
                                {
                                    if (resinfo != null)
                                    {
                                        resinfo.ClickCount = 0;
                                        // When no cache folder is configured or it does not exist,
                                        // the user picks a folder. The dialog is shown through the
                                        // page's dispatcher, and that folder is used for this
                                        // download's path.
                                        if (string.IsNullOrEmpty(Globals.config.CacheResource) || !System.IO.Directory.Exists(Globals.config.CacheResource))
                                        {
                                            this.Dispatcher.Invoke(new Action(delegate () {
                                                WindowSelectPath wspath = new WindowSelectPath();
                                                wspath.Owner = Globals.mainWindowNew;
                                                wspath.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                                wspath.ShowInTaskbar = false;
                                                if (wspath.ShowDialog() == true)
                                                {
                                                    // For example, folder D:\Res, Name "Lesson1" and
                                                    // Extend ".mp4" give D:\Res\Lesson1.mp4.
                                                    string selectedPath = wspath.Path + @"\" + resinfo.Name + resinfo.Extend;
                                                    // Skips the download when the resource name would
                                                    // resolve outside the chosen folder.
                                                    if (IsInsideFolder(wspath.Path, selectedPath))
                                                    {
                                                        // The busy ring is turned on here and cleared by the
                                                        // download completion or removal handlers.
                                                        resinfo.IsVisRing = true;
                                                        DownloadModel(resinfo.Id, selectedPath, resinfo.Name, resinfo.Extend, resinfo.MyResourcesModel.HttpPath);
                                                    }
                                                }
                                            }));
                                        }
                                        else
                                        {
                                            string cachePath = Globals.config.CacheResource + @"\" + resinfo.Name + resinfo.Extend;
                                            if (IsInsideFolder(Globals.config.CacheResource, cachePath))
                                            {
                                                resinfo.IsVisRing = true;
                                                DownloadModel(resinfo.Id, cachePath, resinfo.Name, resinfo.Extend, resinfo.MyResourcesModel.HttpPath);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Globals.ShowToolTip("该资源尚未授权,无法下载!");
                                }
                            }
                            catch (Exception ex)
                            {
                                ILog Log = LogManager.GetLogger("Error");
                                Log.Error(ex.Message, ex);
                            }
                        });
                }
                else if (o.ToString() == "打开")
                {
                    try
                    {
                        // Opening prefers a .jgr copy in the cache folder over a file with the
                        // resource's own extension; if neither exists, nothing happens.
                        string localPath = Globals.config.CacheResource + @"\" + resinfo.Name + resinfo.Extend;
                        string localJgrPath = Globals.config.CacheResource + @"\" + resinfo.Name + ".jgr";
                        if(File.Exists(localJgrPath) && IsInsideFolder(Globals.config.CacheResource, localJgrPath))
                        {
                            CommonMethod.OpenPlayer(localJgrPath);
                        }
                        else if(File.Exists(localPath) && IsInsideFolder(Globals.config.CacheResource, localPath))
                        {
                            CommonMethod.OpenPlayer(localPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog Log = LogManager.GetLogger("Error");
                        Log.Error(ex.Message, ex);
                    }
                }
                else if (o.ToString() == "复制")
                {
                    // Puts the ResInfo object itself on the clipboard.
                    Clipboard.SetDataObject(resinfo);
                }
                else if (o.ToString() == "修改")
                {
                    MajorInfo selectInfo = pageViewModel.MajorModels.FirstOrDefault(p => p.MyMajorModel.Id == resinfo.MyResourcesModel.MajorId);
                    MajorInfo majorInfo =
                           pageViewModel.MajorModels.FirstOrDefault(p => p.MyMajorModel.Id == resinfo.MyResourcesModel.MajorId);
                }
                else if (o.ToString() == "删除")
                {
                    if (CustomerMssageBox.Question("是否确定删除?"))
                    {
                        // Deletes the resource on the server by its Id. A positive result reloads
                        // the list; zero or less shows a toast that the user may not delete it.
                        TerminalPool.AsyncRead<int>(TerminalPool.CommandList["DeleteVECResourcesBase64"]
                            .SetValue(new string[] { resinfo.MyResourcesModel.Id.ToString() }, null, resinfo.MyResourcesModel.Id.ToString(),0),
                            delegate (IAsyncResult iar2)
                            {
                                try
                                {
                                    System.Runtime.Remoting.Messaging.AsyncResult ar = (System.Runtime.Remoting.Messaging.AsyncResult)iar2;
                                    TerminalPool.OnRead<int> d = (TerminalPool.OnRead<int>)ar.AsyncDelegate;
                                    int result = d.EndInvoke(iar2);
                                    this.Dispatcher.Invoke(new Action(delegate () { 
                                        if (result > 0)
                                        {
                                            pageViewModel.ReLoadAndRemoveLocalData();
                                        }
                                        else
                                        {
                                            Globals.ShowToolTip("该资源您没有授权删除！");
                                        }
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    ILog Log = LogManager.GetLogger("Error");
                                    Log.Error(ex.Message, ex);
                                }
                            });
                    }
                }
                else
                {
                    // Public resources are looked up under their own extension and other resources
                    // under .jgr.
                    string path = null;
                    if(resinfo.IsPublic)
                    {
                        path = Globals.config.CacheResource + @"\" + resinfo.Name + resinfo.Extend;
                    }
                    else
                    {
                        path = Globals.config.CacheResource + @"\" + resinfo.Name + ".jgr";
                    }
                    if (File.Exists(path) && IsInsideFolder(Globals.config.CacheResource, path))
                    {
                        Process p = new Process();
                        p.StartInfo.FileName = "explorer";
                        // Explorer's "/select," argument opens the containing folder with the file
                        // highlighted.
                        p.StartInfo.Arguments = "/select," + path;
                        p.Start();
                    }
                }
            }
            catch(Exception ex)
            {
                ILog Log = LogManager.GetLogger("Error");
                Log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Appending a backslash makes the root end with a separator, so C:\CacheOther\a.mp4 does
        /// not match folder C:\Cache. GetFullPath resolves "..", so C:\Cache\..\x.mp4 becomes
        /// C:\x.mp4 and fails. The length test rejects the folder itself, and the comparison
        /// ignores case like Windows paths do. Invalid path characters make GetFullPath throw,
        /// which the callers' catch blocks log.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder + @"\");
            string full = Path.GetFullPath(path);
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds the transfer record for a download, always marked non-public and tagged with this
        /// module's name for logging. The pool add is posted with BeginInvoke, so the "added to
        /// download list" toast appears before the item is actually queued.
        /// </summary>
        private void DownloadModel(int Id, string LocalPath, string Name, string ResType, string URL)
        {
            try
            {
                Globals.ShowToolTip(string.Format("资源：{0}，已添加到下载列表。", Name));
                TransMissionInfo Info = new TransMissionInfo();
                Info.Id = Id; Info.LocalPath = LocalPath;
                Info.Name = Name; Info.IsPublic = false;
                Info.ResType = ResType; Info.Url = URL;
                Info.OperationSystem = Globals.OperationSystem;
                Info.SystemVersion = Globals.SoftVersion;
                Info.ModuleName = "共享资源库";
                Info.ObjectName = Name;
                Dispatcher.BeginInvoke(new Action(() => {
                    DownloadModel<object> model = new DownloadModel<object>(Info);
                    DownloadPool.Add(model);
                }));
            }
            catch (Exception ex)
            {
                ILog Log = LogManager.GetLogger("Error");
                Log.Error(ex.Message, ex);
            }
        }

        private void DataPager_PageChanged(object sender, Control.DataPager.PageChangedEventArgs e)
        {
            // The pager counts from 1 and the view model from 0, so page 3 becomes PageIndex 2
            // before the search reloads.
            pageViewModel.PageIndex = e.CurrentPageIndex - 1;
            pageViewModel.SearchRes();
        }

        /// <summary>
        /// Sends the resource model to the server. When the callback ends the call, the displayed
        /// name is refreshed from the model whatever the result. The thumbnail is reloaded only on
        /// a positive result with a non-blank PicturePath, on the UI thread because ImageBit is
        /// bound.
        /// </summary>
        public void UpdateModel(ResInfo model)
        {
            try
            {
                TerminalPool.AsyncRead<int>(TerminalPool.CommandList["UpdateVECResourcesFromLibrary"].SetValue(null, model.MyResourcesModel),
                    delegate (IAsyncResult iar)
                    {
                        try
                        {
                            System.Runtime.Remoting.Messaging.AsyncResult ar = (System.Runtime.Remoting.Messaging.AsyncResult)iar;
                            TerminalPool.OnRead<int> d = (TerminalPool.OnRead<int>)ar.AsyncDelegate;
                            int result = d.EndInvoke(iar);
                            model.Name = model.MyResourcesModel.Name;
                            if(result>0 && !string.IsNullOrWhiteSpace(model.MyResourcesModel.PicturePath))
                            {
                                Dispatcher.Invoke(new Action(delegate () {
                                    model.ImageBit = ImageBrushCommand.GetHttpBitmapImage(model.MyResourcesModel.PicturePath);
                                }));
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            ILog Log = LogManager.GetLogger("Error");
                            Log.Error(ex.Message, ex);
                        }
                    });
            }
            catch (Exception ex)
            {
                ILog Log = LogManager.GetLogger("Error");
                Log.Error(ex.Message, ex);
            }
        }

        private void UploadThumbnail_UploadCompleted(object o, string path)
        {
            // The upload control's Tag carries the ResInfo it belongs to; the new picture path is
            // stored on the model before it is sent to the server.
            var resInfo = (o as UploadThumbnail).Tag as ResInfo;
            resInfo.MyResourcesModel.PicturePath =path;            
            UpdateModel(resInfo);
        }

        private void menuItemOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            ResInfo resinfo = mi.DataContext as ResInfo;

            // This menu reveals only the file with the resource's own extension, not a .jgr copy.
            string path = Globals.config.CacheResource + @"\" + resinfo.Name + resinfo.Extend;
            if (File.Exists(path) && IsInsideFolder(Globals.config.CacheResource, path))
            {
                Process p = new Process();
                p.StartInfo.FileName = "explorer";
                p.StartInfo.Arguments = "/select," + path;
                p.Start();
            }
        }

        private void btnUpLoad_Click(object sender, RoutedEventArgs e)
        {
            // Several files may be picked, and the filter groups are joined with "|" into a single
            // filter string.
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Multiselect = true;
            ofd.Filter = FileDialogFilter.AllFilter +"|"+FileDialogFilter.PictureFilter + "|" + FileDialogFilter.VideoFilter + "|" +
            FileDialogFilter.Unity3dFilter + "|" + FileDialogFilter.WordFilter + "|" 
            + FileDialogFilter.ExcelFilter+"|"+FileDialogFilter.PPtFilter+ "|"+FileDialogFilter.PdfFilter + "|"+FileDialogFilter.FlashFilter;
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // When no major is selected, model stays null and is passed to the upload list as
                // is.
                VECMajorModel model = null;
                if (SchoolResourceViewModel.Instance.SelectMajorInfo != null)
                {
                    model = SchoolResourceViewModel.Instance.SelectMajorInfo.MyMajorModel;
                }

                // Collects the Id of every checked tag across all tag groups of Instance; these
                // tags go with the uploaded files.
                IList<int> tagId = new List<int>();
                foreach (var item in SchoolResourceViewModel.Instance.VECTagBindViewModels)
                {
                    foreach (var item2 in item.VECTagModels.Where(x => x.IsChecked == true).ToList())
                    {
                        tagId.Add(item2.TagId);
                    }
                }

                var themeListViewModel = new UploadListViewModel(model, tagId, ofd.FileNames);
                UploadList uploadThemeListWindow = new UploadList(themeListViewModel);
                themeListViewModel.window = uploadThemeListWindow;
                uploadThemeListWindow.Owner = Globals.mainWindowNew;
                uploadThemeListWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Modal, so the page waits here until the upload list window closes.
                uploadThemeListWindow.ShowDialog();
                uploadThemeListWindow = null;
            }
        }

        private void SchoolResource_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                CurrentSelectResinfo = rb.DataContext as ResInfo;
            }
        }

        /// <summary>
        /// Double-clicking a downloaded resource opens its local file, .jgr first. An undownloaded
        /// .mp4 (compared case-insensitively) is streamed from its URL, and any other type starts
        /// the same download path as the download button.
        /// </summary>
        private void RadioButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            if (btn != null)
            {
                ResInfo resinfo = btn.DataContext as ResInfo;
                if (resinfo.Downloaded)
                {
                    try
                    {
                        string localPath = Globals.config.CacheResource + @"\" + resinfo.Name + resinfo.Extend;
                        string localJgrPath = Globals.config.CacheResource + @"\" + resinfo.Name + ".jgr";
                        if(File.Exists(localJgrPath) && IsInsideFolder(Globals.config.CacheResource, localJgrPath))
                        {
                            CommonMethod.OpenPlayer(localJgrPath);
                        }
                        else if (File.Exists(localPath) && IsInsideFolder(Globals.config.CacheResource, localPath))
                        {
                            CommonMethod.OpenPlayer(localPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog Log = LogManager.GetLogger("Error");
                        Log.Error(ex.Message, ex);
                    }
                }
                else
                {
                    if (resinfo.Extend.ToLower() == ".mp4")
                    {
                        CommonMethod.PlayerVideo(resinfo.URL, resinfo.Name);
                    }
                    else
                    {
                        DownLoadOrPlay(resinfo, "下载");
                    }
                }
            }            
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            
        } 

        private void CustomerCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CustomerCheckBox ccb = sender as CustomerCheckBox;
            // MaxHeight 60 is the collapsed state; clicking switches between 60 and unlimited and
            // swaps the button text.
            if (itemsControl_Tags.MaxHeight == 60)
            {
                itemsControl_Tags.MaxHeight = int.MaxValue;
                ccb.Content = "收起选项";
            }
            else
            {
                itemsControl_Tags.MaxHeight = 60;
                ccb.Content = "更多选项";
            }
        }

        private void btTagEdit_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the mode as a string: "0" means not editing and "1" means
            // editing; each click flips it with the panel and the label.
            if (this.btTagEdit.Tag.ToString() == "0")
            {
                gridTagEdit.Visibility = Visibility.Visible;
                btTagEdit.Content = "退出编辑";
                btTagEdit.Tag = "1";
            }
            else
            {
                gridTagEdit.Visibility = Visibility.Collapsed;
                btTagEdit.Content = "编辑标签";
                btTagEdit.Tag = "0";
            }
        }

        private void TxtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key==Key.Return)
            {
                // The typed text is written to Keyword before the command runs, so the search does
                // not wait on the binding. The search goes to this page's view model.
                pageViewModel.Keyword = TxtSearch.Text;
                pageViewModel.KeywordSearchCommand.Execute(null);
            }
        }

        private void toggle_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton tb = sender as System.Windows.Controls.Primitives.ToggleButton;
            // A ContextMenu is not part of the visual tree and does not inherit DataContext, so
            // the toggle's ResInfo is copied in before opening; the menu handlers read it back
            // from DataContext.
            tb.ContextMenu.DataContext = tb.DataContext;
            tb.ContextMenu.IsOpen = true;
        }
    }
}
