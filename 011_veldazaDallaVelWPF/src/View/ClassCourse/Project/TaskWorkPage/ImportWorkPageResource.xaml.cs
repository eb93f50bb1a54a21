/*
 * Provides a dialog for picking a resource to reference from a work page. The window passes itself
 * to ImportWorkPageResourceViewModel.GetWindowsResImportViewModel and binds the result as its data
 * context. Dragging within the top 50 pixels moves the window, and the close button closes it.
 */
using System.Windows;
using System.Windows.Input;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse.Project.TaskWorkPage;
using veldaza.UILibrary.Controls;
using System;

namespace veldaza.DallaVel.WPF.View.ClassCourse.Project.TaskWorkPage
{
    /// <summary>
    /// 作业本引用资源弹窗
    /// </summary>
    public partial class ImportWorkPageResource : CustomerWindow
    {
        /// <summary>
        /// 所选择的文件
        /// </summary>
        public FileInfoViewModel selectModel { get; set; }

        public ImportWorkPageResource()
        {
            InitializeComponent();
            this.ContentRendered += ImportWorkPageResource_ContentRendered;

            // This runs after InitializeComponent, so the view model is handed a window whose XAML
            // elements are already built.
            this.DataContext = ImportWorkPageResourceViewModel.GetWindowsResImportViewModel(this);
        }

        private void ImportWorkPageResource_ContentRendered(object sender, EventArgs e)
        {
           
        }

        public ImportWorkPageResource(FileTypeEnum fileTypeEnum)
            : this()
        {
            if (!Globals.IsInDesignMode(this))
            {
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // As in the other import dialog, only the top 50-pixel strip starts a drag.
            if (e.ButtonState == MouseButtonState.Pressed && e.GetPosition(this).Y <= 50)
            {
                DragMove();
            }
            base.OnMouseLeftButtonDown(e);
        }

        private void WindowClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This only delegates to the base class; the data context view model is not released or
        /// reset here.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
