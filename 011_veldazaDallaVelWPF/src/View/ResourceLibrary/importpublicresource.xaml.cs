/*
 * Shows the public resource list used for adding resources, backed by the shared
 * PublicResourceViewModel.AddResourcesInstance. The constructor gives the view model a callback
 * that writes the total count into the text and the pager and scrolls the list to the top. It then
 * sets the view model as DataContext before InitializeComponent. Loading the control runs a
 * search, and each pager change turns the pager's one-based page into the zero-based PageIndex
 * before searching again.
 */
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Control.DataPager;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using System;
using System.Windows;
using System.Windows.Controls;
using veldaza.UILibrary.Controls;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// ImportPublicResource.xaml 的交互逻辑
    /// </summary>
    public partial class ImportPublicResource : UserControl
    {
        public ImportPublicResource()
        {
            // The isSearch flag is ignored, so every result refresh resets the pager total and
            // scroll position the same way.
            Action<int,bool> action = (totalCount,isSearch) =>{
                this.tbTotal.Text = totalCount.ToString();
                dataPager.TotalCount = totalCount;
                scrollCompany.ScrollToVerticalOffset(0);
            }; 
            Action<int> actionNum = (totalCount) => {
                this.tbTotal.Text = totalCount.ToString();
            };
            PublicResourceViewModel.AddResourcesInstance.pageChangeAction = action;
            // This count-only callback goes to PublicResourceViewModel.Instance, not to
            // AddResourcesInstance, and only updates the total text.
            PublicResourceViewModel.Instance.pageChangeNumAction = actionNum;
            this.DataContext = PublicResourceViewModel.AddResourcesInstance;
            InitializeComponent();
            this.Loaded += ImportPublicResource_Loaded;
        }

        private void ImportPublicResource_Loaded(object sender, RoutedEventArgs e)
        {
            PublicResourceViewModel.AddResourcesInstance.SearchRes();
        }

        private void DataPager_PageChanged(object sender, PageChangedEventArgs e)
        {
            // For example, pager page 1 becomes PageIndex 0 and page 3 becomes 2.
            PublicResourceViewModel.AddResourcesInstance.PageIndex = e.CurrentPageIndex - 1;
            PublicResourceViewModel.AddResourcesInstance.SearchRes();
        }

        private void CustomerCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var customerCheckBox = sender as CustomerCheckBox;
            // The value 60 is the collapsed height, and any other height counts as expanded, so
            // each click flips between the two states and their captions.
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
