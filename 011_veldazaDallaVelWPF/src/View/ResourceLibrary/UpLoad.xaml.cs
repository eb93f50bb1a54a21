/*
 * Window for uploading a new resource or editing an existing one, with its logic in
 * UploadViewModel. Passing a ResInfo switches to edit mode: the add-resource row and panel are
 * hidden, the title changes, and ChangeName starts from the resource's name. Warnings raised by
 * the view model are shown through a delegate that calls CustomerMssageBox.Warning. The
 * DataContext is assigned only after the first render, so bindings are empty until then.
 */
using veldaza.UILibrary.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using veldaza.DallaVel.WPF.ViewModel.ResourceLibrary;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.WPF.View.ResourceLibrary
{
    /// <summary>
    /// UpLoad.xaml 的交互逻辑
    /// </summary>
    public partial class UpLoad : CustomerWindow
    {

        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        UploadViewModel uploadViewmodel;
        public UpLoad()
        {
            InitializeComponent(); 
        }

        public UpLoad(ResInfo resInfo,int selectMajorID, string title = "")
        {
            InitializeComponent();
            // The view model receives this window, the resource (null for a new upload) and the
            // selected major id.
            uploadViewmodel = new UploadViewModel(this, resInfo, selectMajorID);
            if (resInfo != null)
            {
                // A zero-pixel height hides the add-resource row while keeping the grid layout.
                addResRow.Height = new GridLength(0, GridUnitType.Pixel);
                uploadViewmodel.ChangeName = resInfo.Name;
                this.Title = "编辑资源";
                choiceResPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Title = "上传资源";
            }
            uploadViewmodel.MyMessageDelegate = MessageDialog;
            this.ContentRendered += UpLoad_ContentRendered;
        }

        private void UpLoad_ContentRendered(object sender, EventArgs e)
        {
            // Binding is deferred to ContentRendered, so the first frame is drawn without view
            // model data.
            this.DataContext = uploadViewmodel;
        }
         
        /// <summary>
        /// 提示信息
        /// </summary>
        private void MessageDialog(string messsage)
        {
            CustomerMssageBox.Warning(messsage);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            this.Close();
        }

        private void tvMajor_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void tvMajor_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           
        }

        
    }
}
