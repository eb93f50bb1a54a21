/*
 * Drives the cloud course package page. It loads the school's authorized packages in the same way
 * as the import view and gives every course three commands: generate a course from the package,
 * open its contents, or copy it to the clipboard. ShowSchoolCourseControl switches between the
 * package list control and the package item control, both created once with the instance. The list
 * loads on a background task and is filled on the UI dispatcher. BuildCourseCommand works on
 * CurrentSelectCoursePackage and does nothing while that is null, so the package must first be
 * assigned through its property. OpenCommand and CopyCommand take the course as their parameter
 * instead.
 */
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CloudCoursePackage;
using veldaza.DallaVel.WPF.View.CloudCoursePackage;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse;

namespace veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage
{
    public class PageCloudCoursePackageViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for the shared instance, created on the first read of Instance.
        /// </summary>
        public static PageCloudCoursePackageViewModel _instance;
        private CloudCoursePackageControl _cloudCoursePackageControl = new CloudCoursePackageControl();
        private CloudCoursePackageItemControl _cloudCoursePackageItemControl = new CloudCoursePackageItemControl();
        private ObservableCollection<veldaza.DallaVel.WPF.Model.CloudCoursePackage.GetSchoolAuthCoursesOutput> _cloudAuthCoursePackageList = new ObservableCollection<GetSchoolAuthCoursesOutput>();
        private veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse _currentSelectCoursePackage = null;
        private ContentControl _showSchoolCourseControl;
        private veldaza.DallaVel.WPF.Control.RelayCommand _buildCourseCommand = null;
        private veldaza.DallaVel.WPF.Control.RelayCommand _openCommand = null;
        private veldaza.DallaVel.WPF.Control.RelayCommand _copyCommand = null;

        public static PageCloudCoursePackageViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PageCloudCoursePackageViewModel();
                }
                return PageCloudCoursePackageViewModel._instance;
            }
            set { _instance = value; }
        }

        public ContentControl ShowSchoolCourseControl
        {
            get
            {
                return _showSchoolCourseControl;
            }
            set
            {
                _showSchoolCourseControl = value;
                this.RaisePropertyChanged("ShowSchoolCourseControl");
            }
        }
        public CloudCoursePackageControl CloudCoursePackageControl
        {
            get
            {
                return _cloudCoursePackageControl;
            }
            set
            {
                _cloudCoursePackageControl = value;
                this.RaisePropertyChanged("CloudCoursePackageControl");
            }
        }

        public CloudCoursePackageItemControl CloudCoursePackageItemControl
        {
            get
            {
                return _cloudCoursePackageItemControl;
            }
            set
            {
                _cloudCoursePackageItemControl = value;
                this.RaisePropertyChanged("CloudCoursePackageItemControl");
            }
        }
        public ObservableCollection<GetSchoolAuthCoursesOutput> CloudAuthCoursePackageList
        {
            get
            {
                return _cloudAuthCoursePackageList;
            }
            set { _cloudAuthCoursePackageList = value; }
        }
        public veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse CurrentSelectCoursePackage
        {
            get { return _currentSelectCoursePackage; }
            set { _currentSelectCoursePackage = value; }
        }
        public PageCloudCoursePackageViewModel()
        {
            // The package list control is shown first, and the load starts without waiting.
            ShowSchoolCourseControl = CloudCoursePackageControl;

            IntializeData();
        }
        private void IntializeData()
        {
            // The list is cleared on the calling thread before the background load starts, so a
            // refresh empties the view at once.
            CloudAuthCoursePackageList.Clear();
            Task.Factory.StartNew(() =>
            {
                // A null result leaves the list empty.
                var moduleList = GetDataList<List<GetSchoolAuthCoursesOutput>>("GetSchoolAuthCourses", new string[] { "false" }, null);
                if (moduleList != null)
                {
                    foreach (var item in moduleList)
                    {
                        // Adding through the dispatcher keeps changes to the bound collection on
                        // the UI thread. Invoke waits for each Add to finish.
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CloudAuthCoursePackageList.Add(item);
                        }));
                        if (item.SchoolAuthCourses != null)
                        {
                            foreach (var course in item.SchoolAuthCourses)
                            {
                                // The command properties are read here on the background thread.
                                // Each getter builds its command on first read and then returns
                                // the cached instance, so the courses share the same command
                                // objects.
                                course.BuildCourseCommand = BuildCourseCommand;
                                course.OpenCommand = OpenCommand;
                                course.CopyCommand = CopyCommand;
                            }
                        }
                    }
                }
            }
                );
        }

        public ICommand BuildCourseCommand
        {
            get
            {

                if (this._buildCourseCommand == null)
                {
                    this._buildCourseCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        // Nothing happens while no package is selected. A true result from
                        // RepeatClick(300) also ends the command early, before any dialog opens.
                        if (CurrentSelectCoursePackage != null)
                        {
                            if (Globals.RepeatClick(300))
                            {
                                return;
                            }
                            // Only TrialStatus 0 may generate a course. Any other value shows the
                            // warning that trial and expired packages cannot generate courses.
                            if (CurrentSelectCoursePackage.TrialStatus != 0)
                            {
                                UILibrary.Controls.CustomerMssageBox.Warning("试用和过期课程包不能生成课程!");
                                return;
                            }
                            // The create dialog gets the package id and blocks until it closes.
                            CreateCourseWindow wnd = new CreateCourseWindow(CurrentSelectCoursePackage.Id);
                            wnd.ShowDialog();
                        }
                    }));
                }
                return _buildCourseCommand;
            }
        }
        public ICommand OpenCommand
        {
            get
            {
                if (this._openCommand == null)
                {
                    this._openCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        if (param == null)
                            return;
                        veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse currentSelectItem = (param as veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse);
                        // Only TrialStatus 2 is refused here, with a message that the trial period
                        // is over. A package with status 1 therefore still opens, even though
                        // BuildCourseCommand rejects it.
                        if (currentSelectItem.TrialStatus == 2)
                        {
                            UILibrary.Controls.CustomerMssageBox.Info("试用期已过，您没有该权限!");
                            return;
                        }
                        // The item view model also receives the trial status and end time before
                        // the page switches to the item control.
                        CloudCoursePackageItemViewModel.Instance.IntializeData(currentSelectItem.Id, currentSelectItem.Name, currentSelectItem.TrialStatus, currentSelectItem.EndDatetime);
                        ShowSchoolCourseControl = CloudCoursePackageItemControl;
                    }));
                }
                return _openCommand;
            }
        }
        public ICommand CopyCommand
        {
            get
            {
                if (this._copyCommand == null)
                {
                    this._copyCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        if (param == null)
                            return;

                        veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse currentSelectItem = (param as veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse);
                        // A parameter that is not a SchoolAuthCourse ends the command here.
                        if (currentSelectItem == null) return;
                        // The package goes onto the clipboard as a ResourceOrFolderModel carrying
                        // its id and name, with ParentId 0 and Type 0.
                        var item = new ResourceOrFolderModel()
                        {
                            Id = currentSelectItem.Id,
                            Name = currentSelectItem.Name,
                            ParentId = 0,
                            Type =0
                        };
                        // With copy set to false, the clipboard data is not kept after the
                        // application exits.
                        Clipboard.SetDataObject(item, false);


                    }));
                }
                return _copyCommand;
            }
        }
        /// <summary>
        /// Refresh reloads the list after the base refresh. The shown control is not switched back
        /// to the list.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            IntializeData();
        }
    }
}
