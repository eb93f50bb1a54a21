/*
 * Shows the school resource list used for adding resources, backed by the shared
 * SchoolResourceViewModel.AddResourcesInstance. The constructor gives it a callback that writes
 * the total into the text and the pager and scrolls the list to the top, then sets it as
 * DataContext before InitializeComponent. Unlike the Loaded handler here, which is empty, searches
 * start from pager page changes, which turn the one-based page into the zero-based PageIndex.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Control.DataPager;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using veldaza.UILibrary.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// ImportSchoolResource.xaml 的交互逻辑
    /// </summary>
    public partial class ImportSchoolResource : UserControl
    {
        public ImportSchoolResource()
        {
            Action<int, bool> action = (totalCount, isSearch) =>
            {
                this.tbTotal.Text = totalCount.ToString();
                dataPager.TotalCount = totalCount;
                scrollCompany.ScrollToVerticalOffset(0);
            };
            // The shared instance keeps this callback, so it refers to the most recently
            // constructed control.
            SchoolResourceViewModel.AddResourcesInstance.pageChangeAction = action;
            this.DataContext = SchoolResourceViewModel.AddResourcesInstance;
            InitializeComponent();
            this.Loaded += ImportSchoolResource_Loaded;
        }

        private void ImportSchoolResource_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void DataPager_PageChanged(object sender, PageChangedEventArgs e)
        {
            // For example, pager page 2 becomes PageIndex 1 before SearchRes runs.
            SchoolResourceViewModel.AddResourcesInstance.PageIndex = e.CurrentPageIndex - 1;
            SchoolResourceViewModel.AddResourcesInstance.SearchRes();
        }

        private void CustomerCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var customerCheckBox = sender as CustomerCheckBox;
            // Height 60 means collapsed; clicking expands the list without limit and switches the
            // caption, or collapses it back.
            if (itemsControl_Tags.MaxHeight == 60)
            {
                itemsControl_Tags.MaxHeight = int.MaxValue;
                customerCheckBox.Content = "收起选项";
            }
            else
            {
                itemsControl_Tags.MaxHeight = 60;
                customerCheckBox.Content = "更多选项";
            }
        }

    }
}
