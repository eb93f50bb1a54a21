/*
 * Dialog that collects the resources a user ticks across several tabs and hands them back as id
 * and type pairs. The constructor's module argument decides the layout: with 1 the teaching-space
 * tab is hidden and the opening tab is picked from the logged-in user's enterprise authorization
 * codes. On import the list is rebuilt from whichever tab is selected, each tab reading the ticked
 * items of its own shared view model instance. An empty result keeps the dialog open; otherwise
 * DialogResult is set and the caller reads CheckCloudResOrDir.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.ViewModel.CloudCoursePackage;
using veldaza.DallaVel.WPF.ViewModel.CourseSpace;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.View.CourseSpace
{
    /// <summary>
    /// AddCloudResource.xaml 的交互逻辑
    /// </summary>
    public partial class AddCloudResource : CustomerWindow
    {
        /// <summary>
        /// Filled by btnImport_Click and read by the caller after the dialog returns true; it is
        /// cleared at the start of every import attempt.
        /// </summary>
        public List<CloudResOrDir> CheckCloudResOrDir = new List<CloudResOrDir>();

        /// <summary>
        /// _module = 0 :教学空间 _module = 1 :备课区
        /// </summary>
        private int module { get; set; }

        public AddCloudResource(int _module)
        {
            module = _module;
            InitializeComponent();

            if (_module == 1)
            {
                tabCourseSpace.Visibility = Visibility.Collapsed;

                // The codes are checked in this order and the first match wins, so a user holding
                // several codes opens on the lowest of tabs 1 to 3; with none, the tab selected in
                // the XAML stays.
                if (Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00011"))//接入云立方课程
                {
                    tabControl.SelectedIndex = 1;
                }
                else if (Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00012")) //接入云立方资源
                {
                    tabControl.SelectedIndex = 2;
                }
                else if (Globals.LoginUserInfo.EnterpriseAuthClients.Contains("00013"))//接入云立方课件
                {
                    tabControl.SelectedIndex = 3;
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only presses within the top 50 device-independent pixels start a window drag, so
            // that strip acts as the title bar; DragMove returns once the button is released.
            if ((e.ButtonState == MouseButtonState.Pressed) && (e.GetPosition(this).Y <= 50))
            {
                this.DragMove();
            }
            base.OnMouseLeftButtonDown(e);
        }

        public void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps an earlier rejected attempt from leaving stale entries behind.
            CheckCloudResOrDir.Clear();
            if (tabCourseSpace.IsSelected)//教学空间
            {
                var resources = PageCourseSpaceViewModel.AddResourcesInstance.SelectedList.Where(r => r.IsChecked);
                foreach (var t in resources)
                {
                    CheckCloudResOrDir.Add(new CloudResOrDir()
                    {
                        Id = t.Id,
                        Type = (int)t.FileEnum
                    });
                }
            }
            else if (tabSchoolCourse.IsSelected)//学校课程
            {
                // While the school-course tab still shows the package list, packages themselves
                // can't be imported; the user must open one and pick files inside it. If the tab
                // shows neither known control, nothing is added and the empty-list message below
                // appears.
                if (ImportCloudCoursePackageViewModel.ImportResourceInstance.ShowSchoolCourseControl == ImportCloudCoursePackageViewModel.ImportResourceInstance.CloudCoursePackageControl)
                {
                    CustomerMssageBox.Info("不能导入课程包，请选择课程包内的文件！");
                    return;
                }

                if (ImportCloudCoursePackageViewModel.ImportResourceInstance.ShowSchoolCourseControl == ImportCloudCoursePackageViewModel.ImportResourceInstance.ImportResOrTaskCloudCoursePackageItemControl)
                {
                    IEnumerable<ResourceOrFolderModel> resources = null;
                    // The preparation area (module 1) reads IsSelected while the teaching space
                    // reads IsChecked, so an item marked only through the other flag is ignored.
                    if (module == 1)//备课区
                    {
                        resources = ImportCloudCoursePackageItemViewModel.Instance.ResourceOrFolderModelList.Where(r => r.IsSelected);
                    }
                    else //获取课件  列表展示的形式
                    {
                        resources = ImportCloudCoursePackageItemViewModel.Instance.ResourceOrFolderModelList.Where(r => r.IsChecked);
                    }
                    foreach (var t in resources)
                    {
                        CheckCloudResOrDir.Add(new CloudResOrDir()
                        {
                            Id = t.Id,
                            Type = (int)t.FileEnum
                        });
                    }
                }
            }
            else if (tabSchoolResource.IsSelected)//学校资源
            {
                var resources = SchoolResourceViewModel.AddResourcesInstance.ResList.Where(r => r.IsChecked);
                foreach (var t in resources)
                {
                    // School and public resource entries are always sent with Type 1, whereas the
                    // other tabs take the type from each item's FileEnum.
                    CheckCloudResOrDir.Add(new CloudResOrDir()
                    {
                        Id = t.Id,
                        Type = 1
                    });
                }
            }
            else if (tabCloudResource.IsSelected)//公共资源
            {
                var resources = PublicResourceViewModel.AddResourcesInstance.PublicResList.Where(r => r.IsChecked);
                foreach (var t in resources)
                {
                    CheckCloudResOrDir.Add(new CloudResOrDir()
                    {
                        Id = t.Id,
                        Type = 1
                    });
                }
            }
            if (CheckCloudResOrDir.Count() == 0)
            {
                CustomerMssageBox.Info("请勾选要导入的文件！");
                return;
            }
            // When shown with ShowDialog, setting DialogResult to true closes the window and
            // returns true to the caller; closing through WindowClose_Click leaves it unset.
            this.DialogResult = true;
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
