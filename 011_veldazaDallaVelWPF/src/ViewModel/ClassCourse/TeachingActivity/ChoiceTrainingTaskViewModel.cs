/*
 * Loads the training packages of the logged-in user's enterprise when the instance is created and
 * selects the first one. Choosing a package clears the directory selection only when that package
 * has no directories. Choosing a directory walks its resources and, for each one that is not a
 * report, records whether a local copy exists, a download is already queued, or neither. Because
 * the instance is shared, the loaded list and the selections persist across uses.
 */
using Microsoft.Win32;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model.CloudTrainingPackage;
using veldaza.Transmission;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.Communication;
using veldaza.Communication.Model;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    public class ChoiceTrainingTaskViewModel : BaseViewModel
    {
        /// <summary>
        /// Created on first access; since the constructor starts loading, that first access also
        /// triggers the request.
        /// </summary>
        public static ChoiceTrainingTaskViewModel _instance;
        public static ChoiceTrainingTaskViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ChoiceTrainingTaskViewModel();
                return _instance;
            }
            set { _instance = value; }
        }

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
            get { return _selectedPackage; }
            set
            {
                _selectedPackage = value;
                // When the new package has directories, the current directory selection is left
                // unchanged.
                if (_selectedPackage == null || _selectedPackage.ptPackageDirs == null || _selectedPackage.ptPackageDirs.Count == 0)
                    SelectedPackageDir = null;
                RaisePropertyChanged("SelectedPackage");
            }
        }
        private TrainingPackagesDirsOutput _selectedPackageDir;

        public TrainingPackagesDirsOutput SelectedPackageDir
        {
            get { return _selectedPackageDir; }
            set
            {
                _selectedPackageDir = value;
                RaisePropertyChanged("SelectedPackageDir");
                if (_selectedPackageDir != null)
                {
                    // Report resources are skipped and keep their existing download flags.
                    foreach (var resModel in _selectedPackageDir.PTDirRess)
                    {
                        if (resModel.PTDirResType != PTDirResType.PTReport)
                        {
                            // A local match by hash and file type takes priority: the resource
                            // gets that path, is marked downloaded, and the download pool is not
                            // checked.
                            var downloadModel = CommonMethod.LocalFileIsExists(resModel.Hash, resModel.FileType, true, resModel.PTResourceId.Value);
                            if (downloadModel != null)
                            {
                                resModel.LocalPath = downloadModel.LocalPath;
                                resModel.IsDownloaded = true;
                                continue;
                            }
                            // Otherwise a queued download with the same resource id is attached,
                            // so the resource shows the transfer already in progress.
                            var tDownloadModel = DownloadPool.DownloadList.FirstOrDefault(d => d.Id == resModel.PTResourceId);
                            if (tDownloadModel != null)
                            {
                                resModel.IsDownloadStarted = true;
                                resModel.DownloadModel = tDownloadModel;
                            }
                            else
                            {
                                // With neither a local file nor a queued download, the path and
                                // the downloaded flag are reset, clearing state left from an
                                // earlier selection.
                                resModel.LocalPath = "";
                                resModel.IsDownloaded = false;
                            }
                        }
                    }
                }
            }
        }
        public ChoiceTrainingTaskViewModel()
        {
            // Loading begins in the constructor.
            IntializeData();
        }
        private void IntializeData()
        {
            // Cleared before the request; a null response leaves the list empty and nothing
            // selected.
            TrainingPackageList.Clear();
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var response = GetDataList<ResultResponseModel<List<TrainingPackagesOutput>>>("GetEPTPackages", new string[] { Globals.LoginUserInfo.EnterpriseId.ToString() });
                if (response != null)
                {
                    foreach (var item in response.Result)
                        App.Current.Dispatcher.Invoke(new Action(() => { TrainingPackageList.Add(item); }));
                    if (TrainingPackageList.Count > 0)
                    {
                        // Both the item's IsSelected flag and SelectedPackage are set for the
                        // first package; this runs on the worker thread.
                        TrainingPackageList[0].IsSelected = true;
                        SelectedPackage = TrainingPackageList[0];
                    }
                }
            });
        }

    }
}
