/*
 * Drives a resource-library page that lists, searches, pages, downloads, opens and copies
 * resources, bound to one of two shared view models picked by the constructor flag. The
 * constructor hands the view model three callbacks that update the total count, the pager, the
 * scroll position and the tag rows. Download requests go through an authorization check for some
 * media types, then an asynchronous server query, then a local path check, and end in the download
 * pool. The other handlers manage UI details: expanding rows, mouse-wheel and touch scrolling,
 * tree focus and keyword search.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using veldaza.Communication;
using veldaza.Transmission;
using log4net;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ssk.Model;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// PublicResource.xaml 的交互逻辑
    /// </summary>
    public partial class PublicResource : Page
    {


        /// <summary>
        /// This is static, so it holds the view model of the most recently constructed page.
        /// </summary>
        public static PublicResourceViewModel currentPublicResourceViewModel;
        /// <summary>
        /// True binds the page to PublicResourceViewModel.Instance; false binds it to
        /// AddResourcesInstance. Only the Instance path also receives the tag-row callback.
        /// </summary>
        private bool from;
        public PublicResource(bool _from)
        {
            from = _from;
            // Runs after a search finishes. It writes the total into the label and the pager, and
            // scrolls the list back to the top so a new result set starts at its first item. The
            // isSearch argument is not used here.
            Action<int,bool> searchfinish = (totalCount,isSearch) =>
            {
                tbTotal.Text = totalCount.ToString();
                dataPager.TotalCount = totalCount;
                scrollCompany.ScrollToVerticalOffset(0);
            };
            // Decides whether each "more" checkbox is needed. A row no taller than 36 fits on one
            // line, so its toggle is hidden. The two click handlers are then called with null
            // arguments to set each row's starting collapsed or expanded state.
            Action ac = () =>
            {
                if (resPackageRow.ActualHeight <= 36)
                {
                    this.cheBoxMoreResPackage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.cheBoxMoreResPackage.Visibility = Visibility.Visible;
                }
                if (marjorRow.ActualHeight <= 36)
                {
                    this.cheBoxMoreMajor.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.cheBoxMoreMajor.Visibility = Visibility.Visible;
                }
                cheBoxMoreResPackage_Click(null, null);
                cheBoxMoreMajor_Click(null, null);
            };
            // Updates only the total label and leaves the pager and the scroll position alone.
            Action<int> pageChangeNumAction = (totalCount) =>
                {
                    tbTotal.Text = totalCount.ToString();
                };
            if (from)
            {

                PublicResourceViewModel.Instance.tagAction = ac;
                PublicResourceViewModel.Instance.pageChangeAction = searchfinish;
                PublicResourceViewModel.Instance.pageChangeNumAction = pageChangeNumAction;
                currentPublicResourceViewModel = PublicResourceViewModel.Instance;
            }
            else
            {

                PublicResourceViewModel.AddResourcesInstance.pageChangeAction = searchfinish;
                PublicResourceViewModel.AddResourcesInstance.pageChangeNumAction = pageChangeNumAction;
                currentPublicResourceViewModel = PublicResourceViewModel.AddResourcesInstance;
            }
            // The DataContext is assigned before InitializeComponent, so bindings see the view
            // model as soon as the XAML elements are created.
            this.DataContext = currentPublicResourceViewModel;
            InitializeComponent();
            this.Loaded += PublicResource_Loaded;




        }




        /// <summary>
        /// Chains to the main constructor, so all the view-model wiring happens first; only the
        /// extra action is stored here.
        /// </summary>
        public PublicResource(bool _from, Action _doubleAction)
            : this(_from)
        {

            this.doubleAction = _doubleAction;
        }

        private void PublicResource_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void tvCompany_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void DataPager_PageChanged(object sender, Control.DataPager.PageChangedEventArgs e)
        {
            // The pager counts pages from 1 and the view model from 0, so page 3 becomes PageIndex
            // 2 before the search is re-run.
            PublicResourceViewModel vm = from ? PublicResourceViewModel.Instance : PublicResourceViewModel.AddResourcesInstance;
            vm.PageIndex = e.CurrentPageIndex - 1;
            vm.SearchRes();
        }

        /// <summary>
        /// The menu item's Header text picks the operation that DownLoadOrPlay performs, and its
        /// DataContext supplies the resource.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuitem = sender as MenuItem;
            if (menuitem != null)
            {
                veldaza.DallaVel.Model.ResInfo resinfo = menuitem.DataContext as veldaza.DallaVel.Model.ResInfo;
                DownLoadOrPlay(resinfo, menuitem.Header);
            }
        }

        /// <summary>
        /// Same dispatch as the menu handler, but the operation text comes from the button's Tag.
        /// </summary>
        private void btnDownLoadOrPlay_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                veldaza.DallaVel.Model.ResInfo resinfo = btn.DataContext as veldaza.DallaVel.Model.ResInfo;
                DownLoadOrPlay(resinfo, btn.Tag);
            }
        }

        #region 选择 2 3 模型
        /// <summary>
        /// Holds the resource of the radio button most recently checked in the list, so code
        /// outside the page can read the current selection.
        /// </summary>
        public veldaza.DallaVel.Model.ResInfo CurrentSelectResinfo = null;
        private void CloudResource_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            if (btn != null)
            {
                CurrentSelectResinfo = btn.DataContext as veldaza.DallaVel.Model.ResInfo;
            }
        }

        #endregion

        /// <summary>
        /// 下载OpenPlayer
        /// </summary>
        /// <param name="resinfo"></param>
        /// <param name="o"></param>
        private void DownLoadOrPlay(veldaza.DallaVel.Model.ResInfo resinfo, object o)
        {
            try
            {
                if (o.ToString() == "下载")
                {
                    // Only .swf, .mp4 and .unity3d resources need authorization. The dialog is
                    // shown once, and the flag is checked again afterwards, so the download stops
                    // if the user did not authorize.
                    if (resinfo.Extend.Contains(".swf") || resinfo.Extend.Contains(".mp4") || resinfo.Extend.Contains(".unity3d"))
                    {

                        if (!Globals.AuthValid)
                        {
                            More.Authorization authorize = new More.Authorization();
                            authorize.Owner = Globals.mainWindowNew;
                            authorize.ShowDialog();
                        }
                        if (!Globals.AuthValid)
                        {
                            return;
                        }
                    }
                    // Asks the server whether this resource id may be downloaded. The callback
                    // recovers the OnRead delegate from the AsyncResult so that EndInvoke can
                    // return the boolean answer.
                    veldaza.Communication.TerminalPool.AsyncRead<bool>(veldaza.Communication.TerminalPool.CommandList["IsCanBeDownload"].SetValue(new string[] { resinfo.Id.ToString() }, null), iar2 =>
                    {
                        try
                        {
                            AsyncResult ar = (AsyncResult)iar2;
                            veldaza.Communication.TerminalPool.OnRead<bool> read = (veldaza.Communication.TerminalPool.OnRead<bool>)ar.AsyncDelegate;
                            bool v = read.EndInvoke(iar2);
                            if (v)
                            {
                                if (resinfo != null)
                                {
                                    // Resets the resource's click counter before the download
                                    // starts.
                                    resinfo.ClickCount = 0;
                                    // With no cache folder configured, or a configured folder that
                                    // no longer exists, the user picks a folder in a modal dialog.
                                    // The dialog is created through the page dispatcher. The
                                    // chosen folder is used for this download only and is not
                                    // written back to the config here.
                                    if (string.IsNullOrEmpty(Globals.config.CacheResource) || !System.IO.Directory.Exists(Globals.config.CacheResource))
                                    {
                                        //判断终端本地是否保存了下载路径。
                                        this.Dispatcher.Invoke((Action)(() =>
                                        {
                                            WindowSelectPath ws = new WindowSelectPath();
                                            ws.Owner = Globals.mainWindowNew;
                                            ws.ShowInTaskbar = false;
                                            ws.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                            var wsd = ws.ShowDialog();
                                            // A dialog closed without confirmation returns false
                                            // or null, and both cases cancel the download.
                                            if (wsd.HasValue ? wsd.Value : false)
                                            {
                                                // A null path means the resource name would resolve
                                                // outside the chosen folder, and the download is
                                                // skipped without any message.
                                                string localPath = GetPathInFolder(ws.Path, resinfo.Name + resinfo.Extend);
                                                if (localPath != null)
                                                {
                                                    //2.添加传输列表。
                                                    resinfo.IsVisRing = true;
                                                    DownloadModel(resinfo.Id, localPath, resinfo.Name, resinfo.Extend, resinfo.MyResourcesModel.HttpPath);
                                                }
                                            }
                                        }));
                                    }
                                    else
                                    {
                                        string localPath = GetPathInFolder(Globals.config.CacheResource, resinfo.Name + resinfo.Extend);
                                        if (localPath != null)
                                        {
                                            //2.添加传输列表。
                                            resinfo.IsVisRing = true;
                                            DownloadModel(resinfo.Id, localPath, resinfo.Name, resinfo.Extend, resinfo.MyResourcesModel.HttpPath);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The server refused the download, so the user only gets a tooltip
                                // and nothing is queued.
                                Globals.ShowToolTip("该资源尚未授权,无法下载!");
                            }
                        }
                        catch (Exception ex)
                        {
                            ILog loger = LogManager.GetLogger("Error");
                            loger.Error(ex.Message, ex);
                        }
                    });
                }
                else if (o.ToString() == "打开")
                {
                    try
                    {
                        // Both candidate paths are built first. A .jgr file with the same name
                        // takes priority over the file with its own extension, and if neither
                        // exists nothing opens.
                        string fileLocalPath = GetPathInFolder(Globals.config.CacheResource, resinfo.Name + resinfo.Extend);
                        string target = GetPathInFolder(Globals.config.CacheResource, resinfo.Name + ".jgr");
                        //判断是否使用jgr播放器的打开jgr资源。
                        if (System.IO.File.Exists(target))
                        {
                            //1.使用jgr播放器的打开jgr资源
                            CommonMethod.OpenPlayer(target);
                        }
                        else if (System.IO.File.Exists(fileLocalPath))
                        {
                            //2.播放md5的资源。
                            CommonMethod.OpenPlayer(fileLocalPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog loger = LogManager.GetLogger("Error");
                        loger.Error(ex.Message, ex);
                    }
                }
                else if(o.ToString() == "复制")
                {
                    // Marks the resource as public before placing it on the clipboard. Passing
                    // false to SetDataObject means the clipboard content is not kept after the
                    // application exits.
                    resinfo.IsPublic = true;
                    Clipboard.SetDataObject(resinfo, false);
                }
                else
                {
                    // Same file preference as "打开", but Explorer is launched with /select, which
                    // opens the containing folder with the file highlighted instead of playing it.
                    string fileLocalPath = GetPathInFolder(Globals.config.CacheResource, resinfo.Name + resinfo.Extend);
                    string target = GetPathInFolder(Globals.config.CacheResource, resinfo.Name + ".jgr");
                    //判断是否使用jgr播放器的打开jgr资源。
                    if (System.IO.File.Exists(target))
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = "explorer";
                        process.StartInfo.Arguments = "/select," + target;
                        process.Start();
                    }
                    else if (System.IO.File.Exists(fileLocalPath))
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = "explorer";
                        process.StartInfo.Arguments = "/select," + fileLocalPath;
                        process.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                ILog loger = LogManager.GetLogger("Error");
                loger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns folder\fileName only if that path normalizes to a location strictly inside
        /// folder, and null otherwise. Example: folder C:\Cache with a.mp4 gives root C:\Cache\ and
        /// full path C:\Cache\a.mp4, which starts with the root and is longer, so the call returns
        /// C:\Cache\a.mp4. A name like ..\a.mp4 resolves to C:\a.mp4 and returns null. An empty
        /// name resolves to the root itself, which has the same length, so it also returns null.
        /// </summary>
        private static string GetPathInFolder(string folder, string fileName)
        {
            string root = System.IO.Path.GetFullPath(folder + "\\");
            string combined = folder + "\\" + fileName;
            string fullPath = System.IO.Path.GetFullPath(combined);
            if (fullPath.Length <= root.Length || !fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            // The un-normalized combined string is returned, not fullPath.
            return combined;
        }

        /// <summary>
        /// Builds a transfer record from the resource fields and queues it. The tooltip appears
        /// before the record is queued, and the pool add is posted to the page's dispatcher with
        /// BeginInvoke rather than run inline.
        /// </summary>
        private void DownloadModel(int Id, string LocalPath, string Name, string ResType, string URL)
        {
            try
            {
                Globals.ShowToolTip(string.Format("资源：{0}，已添加到下载列表。", Name));
                TransMissionInfo Info = new TransMissionInfo();
                Info.Id = Id;
                Info.LocalPath = LocalPath;
                Info.Name = Name;
                Info.IsPublic = true;
                Info.ResType = ResType;
                Info.Url = URL;
                Info.OperationSystem = Globals.OperationSystem;
                Info.SystemVersion = Globals.SoftVersion;
                Info.ModuleName = "云立方资源库";
                Info.ObjectName = Name;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    DownloadPool.Add(new DownloadModel<Object>(Info));
                }));
            }
            catch (Exception ex)
            {
                ILog loger = LogManager.GetLogger("Error");
                loger.Error(ex.Message, ex);
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void CustomerCheckBox_Click(object sender, RoutedEventArgs e)
        {
            UILibrary.Controls.CustomerCheckBox chkBox = sender as UILibrary.Controls.CustomerCheckBox;
            // The tag list counts as collapsed only when MaxHeight is exactly 30. Any other value,
            // including the initial XAML value, makes this click collapse the list to 30.
            if (itemsControl_Tags.MaxHeight == 30)
            {
                itemsControl_Tags.MaxHeight = int.MaxValue;
                chkBox.Content = "收起选项";
            }
            else
            {
                itemsControl_Tags.MaxHeight = 30;
                chkBox.Content = "更多选项";
            }

        }

        /// <summary>
        /// Walks up from the element under the cursor to the enclosing tree item and focuses it, so
        /// a right click also focuses the item under the pointer. Marking the event handled stops
        /// further handling of this press.
        /// </summary>
        private void tvMajor_OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            veldaza.UILibrary.Controls.CustomerTreeViewItem treeViewItem =
                VisualUpwardSearch<veldaza.UILibrary.Controls.CustomerTreeViewItem>(e.OriginalSource
                    as DependencyObject) as veldaza.UILibrary.Controls.CustomerTreeViewItem;
            if (treeViewItem != null)
            {
                treeViewItem.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The match is on the exact runtime type, so subclasses of T are skipped. It returns null
        /// when no ancestor matches.
        /// </summary>
        DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }


        private void TxtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter copies the text box into the view model's keyword before running the search
            // command, because the command reads Keyword rather than the text box.
            if (e.Key == Key.Return)
            {
                PublicResourceViewModel vm = from ? PublicResourceViewModel.Instance : PublicResourceViewModel.AddResourcesInstance;
                vm.Keyword = TxtSearch.Text;
                vm.KeywordSearchCommand.Execute(null);
            }
        }

        /// <summary>
        /// On double click, a downloaded resource opens locally with the same .jgr preference as
        /// "打开". An mp4 that is not yet downloaded streams from its URL. Any other resource that is
        /// not yet downloaded starts the normal download flow, including the authorization check.
        /// </summary>
        private void RadioButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            if (btn != null)
            {
                veldaza.DallaVel.Model.ResInfo resinfo = btn.DataContext as veldaza.DallaVel.Model.ResInfo;
                //如果已经下载了  则播放下载之后的资源。
                if (resinfo.Downloaded)
                {

                    try
                    {

                        string fileLocalPath = GetPathInFolder(Globals.config.CacheResource, resinfo.Name + resinfo.Extend);
                        string target = GetPathInFolder(Globals.config.CacheResource, resinfo.Name + ".jgr");
                        //判断是否使用jgr播放器的打开jgr资源。
                        if (System.IO.File.Exists(target))
                        {
                            //1.使用jgr播放器的打开jgr资源
                            CommonMethod.OpenPlayer(target);
                        }
                        else if (System.IO.File.Exists(fileLocalPath))
                        {
                            //2.播放md5的资源。
                            CommonMethod.OpenPlayer(fileLocalPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog loger = LogManager.GetLogger("Error");
                        loger.Error(ex.Message, ex);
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

        /// <summary>
        /// A row whose ActualHeight is exactly 30 counts as collapsed and is expanded. For example,
        /// a row measuring 80 is capped at 30 and labelled "更多". The test uses the measured height,
        /// while CustomerCheckBox_Click tests MaxHeight.
        /// </summary>
        private void cheBoxMoreResPackage_Click(object sender, RoutedEventArgs e)
        {
            if (resPackageRow.ActualHeight == 30)
            {
                resPackageRow.MaxHeight = int.MaxValue;
                cheBoxMoreResPackage.Content = "收起";

            }
            else
            {
                resPackageRow.MaxHeight = 30;
                cheBoxMoreResPackage.Content = "更多";
            }
        }

        /// <summary>
        /// Same toggle as the resource-package row, applied to the major row.
        /// </summary>
        private void cheBoxMoreMajor_Click(object sender, RoutedEventArgs e)
        {
            if (marjorRow.ActualHeight == 30)
            {
                marjorRow.MaxHeight = int.MaxValue;
                cheBoxMoreMajor.Content = "收起";
            }
            else
            {
                marjorRow.MaxHeight = 30;
                cheBoxMoreMajor.Content = "更多";
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// UpdateLayout runs first so that VerticalOffset is current. A wheel delta of +120 scrolls
        /// 120 units toward the top. Any exception is swallowed so wheel input never breaks the
        /// page.
        /// </summary>
        private void WorkPageItem_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                scrollCompany.UpdateLayout();
                scrollCompany.ScrollToVerticalOffset(scrollCompany.VerticalOffset - e.Delta);
            }
            catch
            { }
        }

        /// <summary>
        /// MoveOffset is the total vertical drag since the last touch entered the list. StartPoint
        /// is the previous touch position, and each move measures from it.
        /// </summary>
        double MoveOffset = 0;
        TouchPoint StartPoint;
        /// <summary>
        /// Scrolls against the finger's motion. For example, moving from Y=200 to Y=170 gives an
        /// offset of -30, which raises the scroll offset by 30. StartPoint is then moved to the new
        /// point, so each event scrolls only by its own step. It relies on TouchEnter having set
        /// StartPoint first.
        /// </summary>
        private void Listbox_TouchMove(object sender, TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(null);
            double offset = point.Position.Y - StartPoint.Position.Y;
            scrollCompany.ScrollToVerticalOffset(scrollCompany.VerticalOffset - offset);
            MoveOffset += offset;
            StartPoint = point;
        }

        private void Listbox_TouchEnter(object sender, TouchEventArgs e)
        {
            // Both touch handlers pass null to GetTouchPoint, so their positions share one
            // reference frame and the differences between them are consistent.
            StartPoint = e.GetTouchPoint(null);
            MoveOffset = 0;
        }
        #region 未完全显示资源标签

        /// <summary>
        /// Filled in only by the two-argument constructor; otherwise it stays null.
        /// </summary>
        public Action doubleAction;
        #endregion
    }
}
