/*
 * Backs the course editing view. It holds the course being edited, lets the user pick and crop a
 * new cover, and saves the course through the remote UpdateCourse command. When a cover was
 * picked, saving has two background steps: the cropped file is uploaded first, and only the
 * upload's completion handler calls SaveModel with the returned image path. Without a new cover,
 * SaveModel runs directly. ThumbnailPath is the state shared between the browse command and the
 * save path.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model.CoursePackage.Student;
using veldaza.DallaVel.WPF.View.ClassCourse.CreateCourse;
using veldaza.UILibrary.Controls;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.DallaVel.Model;
using System.Collections.ObjectModel;
using System.IO;
using veldaza.Communication;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    /// <summary>
    /// 编辑课程模型
    /// </summary>
    public class EditorCourseViewModel : BaseViewModel
    {
        private MyCourseInfo _myCourseInfo;
        /// <summary>
        /// Raises change notification so bindings refresh when the course is replaced; the save
        /// path reads IsValidated and the edited fields from here.
        /// </summary>
        public MyCourseInfo myCourseInfo { 
            get { return _myCourseInfo; }
            set { _myCourseInfo = value; NotifyPropertyChanged("myCourseInfo"); }
        }
        /// <summary>
        /// Empty means no new cover was picked. A non-empty value makes the save upload this file
        /// first. It is reset to empty once the upload completes.
        /// </summary>
        private string ThumbnailPath { get; set; } = "";
        public ObservableCollection<CourseStudentModel> SelectStudentList
        {
            get { return _selectStudentList; }
            set { _selectStudentList = value; }
        }
        ObservableCollection<CourseStudentModel> _selectStudentList = new ObservableCollection<CourseStudentModel>();
        public EditorCourseViewModel(MyCourseInfo courseInfo)
        {
                // Assigned through the property so the view is notified of the initial course.
                myCourseInfo = courseInfo;
               
        }
        #region 浏览图片
        private RelayCommand _browsePictureCommand;
        public ICommand BrowsePictureCommand
        {
            get
            {
                if (_browsePictureCommand == null)
                {
                    // Built on the first read of the property and cached in the field, so every
                    // binding gets the same command instance.
                    _browsePictureCommand = new RelayCommand(param =>
                    {
                        //弹出图片编辑界面
                        System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                        // One combined image entry comes first, followed by separate PNG and JPG
                        // entries.
                        openFileDialog.Filter = "图片|*.png;*.jpg;*.jpeg|PNG|*.png|JPG|*.jpg;*.jpeg";
                        System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.OK)
                        {

                            string path = openFileDialog.FileName;
                            // Only an existing file is passed on to the cropping window.
                            if (File.Exists(path))
                            {
                                ImageCuttingWindow imgcuttWn = new ImageCuttingWindow(path);
                                imgcuttWn.ShowDialog();
                                // Only a confirmed crop changes the preview and ThumbnailPath;
                                // cancelling keeps the previous cover and any earlier pick.
                                if (imgcuttWn.DialogResult.Value)
                                {
                                    // The preview and the later upload both use the cropped output
                                    // file, not the file originally chosen.
                                    myCourseInfo.ImageBit = ImageBrushCommand.getBitmapImage(imgcuttWn.ImgCutSavaPath);
                                    ThumbnailPath = imgcuttWn.ImgCutSavaPath;
                                }
                            }
                        }
                    });
                }
                return _browsePictureCommand;
            }
        }
        #endregion
        #region 保存课程
        private RelayCommand _saveCourseCommand;
        public ICommand SaveCourseCommand
        {
            get
            {
                if (_saveCourseCommand == null)
                {
                    _saveCourseCommand = new RelayCommand(param =>
                    {
                        // A true result from Globals.RepeatClick(250) drops this invocation
                        // entirely.
                        if (Globals.RepeatClick(250))
                            return;
                        // An invalid course is not saved and no message is shown here.
                        if (myCourseInfo.IsValidated)
                         EditorCourse();
                    });
                }
                return _saveCourseCommand;
            }
        }
        #endregion
        #region 编辑课程
        private void EditorCourse()
        {
            try
            {
                // The request carries only Id, Title, IsJoin, CourseImg and IsView. CourseImg
                // starts as the current image URL and is replaced after a successful upload.
                CubeCourseInfo webMyCourseModel = new CubeCourseInfo
                {
                    Id = myCourseInfo.Id,
                    Title = myCourseInfo.Title,
                    IsJoin = myCourseInfo.IsJoin,
                    CourseImg = myCourseInfo.CourseImg
                };
                webMyCourseModel.IsView = myCourseInfo.IsView;
               
                // A whitespace-only path counts the same as no new cover.
                if (!string.IsNullOrWhiteSpace(ThumbnailPath) )
                {
                    //主线1.上传图片在上传数据
                    Task task = new Task(() =>
                    {
                        IsWaitVisibility = Visibility.Visible;
                        //执行上传缩略图
                        UploadThumbnail uploadCommand = new UploadThumbnail();
                        // Tag carries the request to UploadThumbnail_UploadCompleted, which
                        // finishes and saves it.
                        uploadCommand.Tag = webMyCourseModel;
                        uploadCommand.UploadCompleted += UploadThumbnail_UploadCompleted;
                        uploadCommand.UploadFaulted += UploadThumbnail_UploadFaulted;
                        try
                        {
                            // An exception thrown synchronously by Start goes to the same fault
                            // handler, so the wait indicator is hidden and an error is shown.
                            uploadCommand.Start(ThumbnailPath);
                        }
                        catch (Exception)
                        {
                            UploadThumbnail_UploadFaulted(uploadCommand, EventArgs.Empty);
                        }
                    });
                    task.Start();
                }
               else
                  SaveModel(webMyCourseModel);//保存数据
            }
            catch (Exception ex)
            {
                var logError = log4net.LogManager.GetLogger("Error");
                logError.Error(ex.Message, ex);
            }
        }
        private void UploadThumbnail_UploadCompleted(object o,string path)
        {
            CubeCourseInfo webMyCourseModel = (o as UploadThumbnail).Tag as CubeCourseInfo;
            // The uploaded path is written to both the request and the edited course before the
            // save result is known.
            webMyCourseModel.CourseImg = myCourseInfo.CourseImg = path;
            // Clearing here means a later save does not re-upload the same file.
            ThumbnailPath = "";
            SaveModel(webMyCourseModel);
        }
        /// <summary>
        /// ThumbnailPath is left unchanged here, so the next save uploads the cover again.
        /// </summary>
        private void UploadThumbnail_UploadFaulted(object sender, EventArgs e)
        {
            IsWaitVisibility = Visibility.Collapsed;
            CustomerMssageBox.Error("保存失败", (Window)null);
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        private void SaveModel(CubeCourseInfo cubeCourseModel)
        {
            // The server call runs on a thread-pool task, and the wait indicator is toggled from
            // that thread.
            Task.Factory.StartNew(()=> {
                IsWaitVisibility = Visibility.Visible;
                int resultId = TerminalPool.Read<int>(TerminalPool.CommandList["UpdateCourse"].SetValue((string[])null, cubeCourseModel).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", cubeCourseModel.Title, "", ""));
                IsWaitVisibility = Visibility.Collapsed;
                // A returned id of 0 counts as failure; any other value counts as success.
                if (resultId == 0)
                {
                    CustomerMssageBox.Error("保存失败", (Window)null);
                }
                else
                {
                  
                    // On success, Title, IsJoin and ImageBit are copied onto the course selected
                    // in PageMyCourseViewModel. IsView and CourseImg are not copied.
                    PageMyCourseViewModel.Instance.SelectedCourseInfo.Title = myCourseInfo.Title;
                    PageMyCourseViewModel.Instance.SelectedCourseInfo.IsJoin = myCourseInfo.IsJoin;
                    PageMyCourseViewModel.Instance.SelectedCourseInfo.ImageBit = myCourseInfo.ImageBit;
                    CustomerMssageBox.Succes("保存成功", (Window)null);
                }
                   
            });
        }
        #endregion
    }
}
