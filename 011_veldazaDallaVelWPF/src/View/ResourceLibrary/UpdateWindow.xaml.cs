/*
 * Hosts an update form for an existing resource. The data constructor stores the resource and
 * hooks Loaded. On Loaded, it builds an UpdateWindowViewModel from the resource's id, name, image,
 * formatted size, file extension and chosen major, makes it the DataContext and calls Bind. A
 * popup holding the major picker opens and closes from its button. Clicking the window or the
 * list, or moving the window, closes it.
 */
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using veldaza.UILibrary.Controls;
using ssk.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// UpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWindow : CustomerWindow
    {
        ResInfo resInfo = null;
        int selectMajorID;
        string marjorName = null;
        /// <summary>
        /// This constructor hooks no Loaded handler, so no view model or DataContext is ever
        /// created for it.
        /// </summary>
        public UpdateWindow()
        {
            InitializeComponent();
        }

        public UpdateWindow(ResInfo resInfo, int selectMajorID, string marjorName, string title = "")
        {
            this.resInfo = resInfo;
            this.selectMajorID = selectMajorID;
            this.marjorName = marjorName;
            InitializeComponent();
            // The Loaded handler reads resInfo and its MyResourcesModel directly, so a null
            // resource makes it throw when the window loads.
            this.Loaded += UpdateWindow_Loaded;
            // A Popup does not follow its window when the window moves, so it is closed instead of
            // being left floating in the old place.
            this.LocationChanged += UpdateWindow_LocationChanged;
        }

        private void UpdateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ResourceLibrary.UpdateWindowViewModel uwViewModel = new ViewModel.ResourceLibrary.UpdateWindowViewModel(this);
            uwViewModel.Id = resInfo.Id;
            uwViewModel.ResName = resInfo.Name;
            uwViewModel.ImageBit = resInfo.ImageBit;
            // The size is wrapped in full-width parentheses for display, for example a size
            // formatted as "2MB" becomes （2MB）.
            string fileSize = "（" + ConverterHelper.GetBufferSize(resInfo.MyResourcesModel.Size) + "）";
           
            uwViewModel.FileSize = fileSize;
            uwViewModel.UpdateResInfo = resInfo; 
            uwViewModel.FileExtension=System.IO.Path.GetExtension(resInfo.LocalName);
            // A MajorId2 of zero falls back to MajorId: with MajorId 3 and MajorId2 0 the
            // selection is 3, and with MajorId2 7 it is 7.
            uwViewModel.SelectedMarjorID = resInfo.MyResourcesModel.MajorId2 == 0?resInfo.MyResourcesModel.MajorId:resInfo.MyResourcesModel.MajorId2;
            this.DataContext = uwViewModel;
            // Bind runs after DataContext is set, so whatever it loads is seen by bindings that
            // already point at this view model.
            uwViewModel.Bind();
        }

        private void CustomerWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popupTreeView.IsOpen = false;
        }

        private void UpdateWindow_LocationChanged(object sender, EventArgs e)
        {
            popupTreeView.IsOpen = false;
        }

        private void btMarjor_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popupTreeView.IsOpen = !popupTreeView.IsOpen;
        }

        private void CustomerButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CustomerListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popupTreeView.IsOpen = false;
        }

        private void CustomerListBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {

        }
    }
}
