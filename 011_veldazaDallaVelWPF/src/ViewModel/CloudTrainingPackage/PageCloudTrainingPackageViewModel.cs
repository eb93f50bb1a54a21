/*
 * Backs a WPF page that lists the cloud training packages of the logged-in user's enterprise and
 * shows the resources of one package directory with their download state. On creation, the shared
 * instance subscribes to the static download pool's completion and removal events, shows the list
 * control and starts a background load. The load fills TrainingPackageList and gives each
 * directory the OpenCommand. Running that command finds the directory's package, sets each
 * resource's download state and switches to the item control. Later download events update
 * resources of whatever SelectedPackageDir is then, and ReturnListCommand switches back to the
 * list.
 */
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using System;
using System.Linq;
using veldaza.DallaVel.WPF.Model;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Model.CloudTrainingPackage;
using System.Collections.ObjectModel;
using veldaza.Transmission;
using System.Collections.Generic;
using veldaza.DallaVel.WPF.View.CloudTrainingPackage;
using log4net;

namespace veldaza.DallaVel.WPF.ViewModel.CloudTrainingPackage
{
    public class PageCloudTrainingPackageViewModel : BaseViewModel
    {
        public static PageCloudTrainingPackageViewModel _instance;
        /// <summary>
        /// Created on first read and reused afterwards, so the event subscriptions and the initial
        /// load in the constructor run once per instance; assigning a new value replaces the shared
        /// instance.
        /// </summary>
        public static PageCloudTrainingPackageViewModel Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new PageCloudTrainingPackageViewModel();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Bound to the UI, so items are added through the application dispatcher, not from the
        /// loading task's thread.
        /// </summary>
        private ObservableCollection<TrainingPackagesOutput> _trainingPackageList = new ObservableCollection<TrainingPackagesOutput>();
        public ObservableCollection<TrainingPackagesOutput> TrainingPackageList
        {
            get { return _trainingPackageList; }
            set
            {
                _trainingPackageList = value;
                RaisePropertyChanged("TrainingPackageList");
            }
        }

        private TrainingPackagesOutput _selectedPackage;
        public TrainingPackagesOutput SelectedPackage
        {
            get
            {
                return _selectedPackage;
            }
            set
            {
                _selectedPackage = value;
                RaisePropertyChanged("SelectedPackage");
            }
        }

        /// <summary>
        /// The directory whose resources are on screen; both download event handlers look only at
        /// this directory's resources.
        /// </summary>
        private TrainingPackagesDirsOutput _selectedPackageDir;
        public TrainingPackagesDirsOutput SelectedPackageDir
        {
            get
            {
                return _selectedPackageDir;
            }
            set
            {
                _selectedPackageDir = value;
                RaisePropertyChanged("SelectedPackageDir");
            }

        }
        /// <summary>
        /// The two views that ShowContentControl switches between: the package list and a single
        /// directory's items.
        /// </summary>
        public CloudTrainingPackageControl cloudTrainingPackageContraol = new CloudTrainingPackageControl();
        public CloudTrainingPackageItemControl cloudTrainingPackageItemControl = new CloudTrainingPackageItemControl();
        private ContentControl _showContentControl;
        public ContentControl ShowContentControl
        {
            get
            {
                return _showContentControl;
            }
            set
            {
                _showContentControl = value;
                RaisePropertyChanged("ShowContentControl");
            }
        }

        RelayCommand _returnCommand = null;
        RelayCommand _openCommand = null;

        /// <summary>
        /// Event subscriptions go to static events, so this instance stays reachable from the
        /// download pool for as long as the pool holds the handlers.
        /// </summary>
        public PageCloudTrainingPackageViewModel()
        {
            veldaza.Transmission.DownloadPool.DownloadCompleted += new EventHandler(DownloadPool_DownloadCompleted);
            veldaza.Transmission.DownloadPool.ReMoveComPleted += new EventHandler(DownloadPool_ReMoveComPleted);
            ShowContentControl = cloudTrainingPackageContraol;
            IntializeData();
        }
        /// <summary>
        /// The list is cleared on the calling thread, then the service call runs on a task so the
        /// page is not blocked while packages load.
        /// </summary>
        private void IntializeData()
        {
            TrainingPackageList.Clear();
            Task.Factory.StartNew(() =>
            {
                // The no-data message is hidden first and shown only for a successful, empty
                // result; a null result leaves it hidden with an empty list.
                IsNoDataVisibility = Visibility.Collapsed;
                var data = GetDataList<ResultResponseModel<List<TrainingPackagesOutput>>>("GetEPTPackages", new string[] { Globals.LoginUserInfo.EnterpriseId.ToString() });
                if (data != null && data.Result.Count == 0)
                {
                    IsNoDataVisibility = Visibility.Visible;
                }
                if (data != null)
                {
                    foreach (var item in data.Result)
                    {
                        // Invoke blocks the task until the item is added, so packages appear one
                        // by one in service order.
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            TrainingPackageList.Add(item);
                        }));
                        foreach (var dirModel in item.ptPackageDirs)
                        {
                            // Each directory carries this view model's command, so a directory
                            // template can open itself by passing its own model as the parameter.
                            dirModel.OpenCommand = OpenCommand;
                        }
                    }
                }
            });


        }
        /// <summary>
        /// The sender is the finished download; its Id is matched against each resource's
        /// PTResourceId in the selected directory, and only the first match is marked downloaded
        /// and given the local path.
        /// </summary>
        private void DownloadPool_DownloadCompleted(object sender, EventArgs e)
        {
            try
            {
                var model = sender as DownloadModel<object>;
                if (model != null)
                {
                    var res = SelectedPackageDir.PTDirRess.FirstOrDefault(d => d.PTResourceId == model.Id);
                    if (res != null)
                    {
                        res.IsDownloaded = true;
                        res.LocalPath = model.LocalPath;

                        Globals.ShowToolTip(string.Format("资源：{0}，下载完成。", model.Name));

                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception here is logged and not rethrown, so a failed update does not reach
                // the download pool.
                LogHelper.Error(ex);
            }

        }

        /// <summary>
        /// 下载取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownloadPool_ReMoveComPleted(object sender, EventArgs e)
        {
            try
            {
                var model = sender as DownloadModel<object>;
                if (model != null)
                {
                    foreach (var item in this.SelectedPackageDir.PTDirRess)
                    {
                        if (item != null)
                        {
                            if (item.Id == model.Id)
                            {
                                item.IsDownloadStarted = false;
                                break;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                ILog logger = LogManager.GetLogger("Error");
                logger.Error(ex.Message, ex);
            }
        }

        public ICommand ReturnListCommand
        {
            get
            {
                if (_returnCommand == null)
                {
                    // Only switches the view back; SelectedPackage and SelectedPackageDir keep
                    // their values.
                    _returnCommand = new RelayCommand((param) =>
                    {
                        ShowContentControl = cloudTrainingPackageContraol;
                    });
                }
                return _returnCommand;
            }
        }
        public ICommand OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    // The parameter must be a TrainingPackagesDirsOutput. Any other value, or a
                    // directory that no loaded package contains by reference, leaves the selection
                    // and view unchanged.
                    _openCommand = new RelayCommand((param) =>
                    {
                        if (param == null)
                        {
                            return;
                        }
                        var dirModel = param as TrainingPackagesDirsOutput;
                        if (dirModel != null)
                        {
                            // Uses reference equality, so it only finds directory objects taken
                            // from the current TrainingPackageList; after a refresh, older objects
                            // no longer match.
                            SelectedPackage = TrainingPackageList.FirstOrDefault(p => p.ptPackageDirs.Any(i => i == dirModel));
                            if (SelectedPackage != null)
                            {
                                SelectedTrainingPackageItem(dirModel);
                                ShowContentControl = cloudTrainingPackageItemControl;
                            }
                        }
                    });
                }
                return _openCommand;
            }
        }

        /// <summary>
        /// Marks the directory as selected and sets a download state for each non-report resource,
        /// in this order: found locally, then already queued in the download pool, then neither.
        /// For example, a resource with no local file but with a pool entry whose Id equals its
        /// PTResourceId gets IsDownloadStarted true and that pool entry as its DownloadModel.
        /// </summary>
        public void SelectedTrainingPackageItem(TrainingPackagesDirsOutput dirItemModel)
        {
            dirItemModel.IsSelected = true;
            this.SelectedPackageDir = dirItemModel;
            foreach (var resModel in dirItemModel.PTDirRess)
            {
                // Report resources are skipped, so none of their download fields are changed here.
                if (resModel.PTDirResType == PTDirResType.PTReport)
                {
                    continue;
                }
                var vm = CommonMethod.LocalFileIsExists(resModel.Hash, resModel.FileType, true, resModel.PTResourceId.Value);
                if (vm != null)
                {
                    resModel.LocalPath = vm.LocalPath;
                    resModel.IsDownloaded = true;
                }
                else
                {
                    var dmodel = DownloadPool.DownloadList.FirstOrDefault(d => d.Id == resModel.PTResourceId);
                    if (dmodel != null)
                    {

                        resModel.IsDownloadStarted = true;
                        resModel.DownloadModel = dmodel;
                    }
                    else
                    {
                        // Neither local nor queued, so any earlier local path or downloaded flag
                        // from a previous selection is cleared.
                        resModel.LocalPath = "";
                        resModel.IsDownloaded = false;
                    }
                }

            }


        }
        /// <summary>
        /// Reloads the package list from the service after the base refresh.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            IntializeData();
        }
    }
}
