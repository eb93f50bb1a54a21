/*
 * Window that lists files chosen for upload, with the list held by UploadListViewModel. Loading
 * the window fills the list, and closing it disposes the view model currently in the field.
 * Picking new files builds a new view model from the old one's major model and tag id plus the
 * chosen paths. It then rebinds the window to that model and reloads. Mouse-wheel input over the
 * list is turned into manual scrolling of scrollViewer.
 */
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using Calnorex.BaiDuBCE;
using veldaza.UILibrary.Controls;
using log4net;
using ssk.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// UploadList.xaml 的交互逻辑
    /// </summary>
    public partial class UploadList : veldaza.UILibrary.Controls.CustomerWindow
    {
        /// <summary>
        /// Replaced on every confirmed file selection; the Closed handler disposes whichever
        /// instance it holds at that moment.
        /// </summary>
        UploadListViewModel uploadListViewModel;
        public UploadList(UploadListViewModel uploadListViewModel)
        {
            InitializeComponent();
            this.uploadListViewModel = uploadListViewModel;
            this.DataContext = uploadListViewModel;           
            this.Closed += UploadList_Closed;
        }

        private void UploadList_Closed(object sender, EventArgs e)
        {
            uploadListViewModel.Dispose();
        }

        private void CustomerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            uploadListViewModel.LoadingUploadList();
        }

        private void listBoxSchool_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                scrollViewer.UpdateLayout();
                // Subtracting Delta scrolls up when the wheel turns away from the user, since
                // Delta is then positive. For example, a Delta of 120 lowers the offset by 120.
                // UpdateLayout runs first so VerticalOffset is current, and any exception is
                // ignored.
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            }
            catch
            {

            }
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {

        } 

        private void btSelectFile_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Multiselect = true;
            // Nine FileDialogFilter entries are joined with '|', the separator the dialog's filter
            // syntax uses.
            ofd.Filter = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", FileDialogFilter.AllFilter, FileDialogFilter.PictureFilter, 
                FileDialogFilter.VideoFilter,FileDialogFilter.Unity3dFilter, FileDialogFilter.WordFilter, FileDialogFilter.ExcelFilter,
                FileDialogFilter.PPtFilter, FileDialogFilter.PdfFilter, FileDialogFilter.FlashFilter);
            // Cancelling leaves the current list and view model unchanged.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The newly chosen files replace the listed ones; only marjorModel and selectTagId
                // carry over, and the new model is given this window.
                uploadListViewModel = new UploadListViewModel(uploadListViewModel.marjorModel, uploadListViewModel.selectTagId, ofd.FileNames);
                uploadListViewModel.window = this;
                this.DataContext = uploadListViewModel; 
                uploadListViewModel.LoadingUploadList();
            }
        }
    }
}
