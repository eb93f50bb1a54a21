/*
 * Lists the school's authorized cloud course packages in an import view and opens one package's
 * contents when a course is chosen. The list loads on a background task through GetDataList. Each
 * group is added to CloudAuthCoursePackageList on the UI dispatcher, and every course in it is
 * given this view model's OpenCommand. ShowSchoolCourseControl decides which control the view
 * shows: the package list at start, and the item control after OpenCommand runs. One shared
 * instance is reached through ImportResourceInstance.
 */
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
    public class ImportCloudCoursePackageViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for the lazily created shared instance. The setter can replace it, and a
        /// null value makes the next read build a new one.
        /// </summary>
        public static ImportCloudCoursePackageViewModel _importResourceInstance;
        public veldaza.DallaVel.WPF.View.CloudCoursePackage.ImportCloudCoursePackageControl _cloudCoursePackageControl = new View.CloudCoursePackage.ImportCloudCoursePackageControl();
        private ObservableCollection<veldaza.DallaVel.WPF.Model.CloudCoursePackage.GetSchoolAuthCoursesOutput> _cloudAuthCoursePackageList = new ObservableCollection<GetSchoolAuthCoursesOutput>();
        private veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse _currentSelectCoursePackage = null;
        private ContentControl _showSchoolCourseControl;
        private veldaza.DallaVel.WPF.Control.RelayCommand _openCommand = null;

        public static ImportCloudCoursePackageViewModel ImportResourceInstance
        {
            get
            {
                if (_importResourceInstance == null)
                {
                    _importResourceInstance = new ImportCloudCoursePackageViewModel();
                }
                return ImportCloudCoursePackageViewModel._importResourceInstance;
            }
            set { _importResourceInstance = value; }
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
        public ImportCloudCoursePackageControl CloudCoursePackageControl
        {
            get
            {
                // The control is recreated here only if the field has been set to null.
                if (this._cloudCoursePackageControl == null)
                {
                    this._cloudCoursePackageControl = new View.CloudCoursePackage.ImportCloudCoursePackageControl();
                }
                return _cloudCoursePackageControl;
            }
            set
            {
                _cloudCoursePackageControl = value;
                this.RaisePropertyChanged("CloudCoursePackageControl");
            }
        }

        public ImportCloudCoursePackageItemControl ImportResOrTaskCloudCoursePackageItemControl { get; set; }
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

        public int ImportType { get; set; } = 1;
        public ImportCloudCoursePackageViewModel()
        {
            // The list control is shown first, and IntializeData then starts loading without
            // waiting. The item control is created after loading starts, which is enough because
            // OpenCommand reads it only when the command runs.
            ShowSchoolCourseControl = CloudCoursePackageControl;

            IntializeData();
            ImportResOrTaskCloudCoursePackageItemControl = new ImportCloudCoursePackageItemControl();
        }
        private void IntializeData()
        {
            // The clear happens on the calling thread before the task starts, so a refresh drops
            // the old groups at once and the list refills as the task adds results.
            CloudAuthCoursePackageList.Clear();
            Task.Factory.StartNew(() =>
            {
                // A null result leaves the list empty.
                var moduleList = GetDataList<List<GetSchoolAuthCoursesOutput>>("GetSchoolAuthCourses", new string[] { "false" }, null);
                if (moduleList != null)
                {
                    foreach (var item in moduleList)
                    {
                        // Invoke runs each Add on the UI thread and waits for it, because a
                        // collection bound to the view must be changed on that thread. Groups
                        // appear in the order GetDataList returned them.
                        System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CloudAuthCoursePackageList.Add(item);
                        }));
                        if (item.SchoolAuthCourses != null)
                        {
                            foreach (var course in item.SchoolAuthCourses)
                            {
                                // Each course gets the shared OpenCommand so the view can invoke
                                // it from that course's item. The command expects the course as
                                // its parameter.
                                course.OpenCommand = OpenCommand;
                            }
                        }
                    }
                }
            }
            );
        }


        public ICommand OpenCommand
        {
            get
            {
                if (this._openCommand == null)
                {
                    this._openCommand = new veldaza.DallaVel.WPF.Control.RelayCommand(new Action<object>((object param) =>
                    {
                        // A null parameter is ignored.
                        if (param == null)
                            return;
                        veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse currentSelectItem = (param as veldaza.DallaVel.WPF.Model.CloudCoursePackage.SchoolAuthCourse);
                        // TrialStatus 2 stops here with a message that the trial period is over.
                        // Any other status opens the package.
                        if (currentSelectItem.TrialStatus == 2)
                        {
                            UILibrary.Controls.CustomerMssageBox.Info("试用期已过，您没有该权限!");
                            return;
                        }
                        // The item view model loads the package by id and name before the view
                        // switches to the item control.
                        ImportCloudCoursePackageItemViewModel.Instance.IntializeData(currentSelectItem.Id, currentSelectItem.Name);
                        ShowSchoolCourseControl = ImportResOrTaskCloudCoursePackageItemControl;
                    }));
                }
                return _openCommand;
            }
        }
        /// <summary>
        /// Refresh reloads the whole list after the base refresh. The shown control is not switched
        /// back.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();
            IntializeData();
        }
    }
}
