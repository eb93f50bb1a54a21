/*
 * Shares a course from a dialog: the user may pick a cover image, and the share command then runs
 * the request on a background task. If a cover was picked, it is uploaded first, and the upload's
 * completion handler stores the returned path and calls ShareCourse; otherwise ShareCourse runs
 * directly. ShareCourse sends a copy of the input through TerminalPool, then uses the UI
 * dispatcher to add the result to the school course library view, switch the main window to it and
 * close the dialog. The wait indicator is shown when the task starts and hidden on upload failure,
 * after the request returns, or on an exception.
 */
using veldaza.DallaVel.WPF.Command;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.SchoolCourseLibrary;
using veldaza.DallaVel.WPF.ViewModel.SchoolCourseLibrary;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using log4net;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse
{
    public class ShareCourseViewModel : BaseViewModel
    {
        ShareCourseInput _shareCourseInput;
        /// <summary>
        /// Set from the share command's parameter and used by ShareCourse to close the dialog after
        /// success.
        /// </summary>
        private Window shareWindow { get; set; }
        public ShareCourseInput ShareCourseInput
        {
            get
            {
                return _shareCourseInput;
            }
            set
            {
                _shareCourseInput = value;
                this.NotifyPropertyChanged("ShareCourseInput");
            }
        }

        /// <summary>
        /// An empty value means no cover was picked, so the share command skips the upload.
        /// </summary>
        private String ThumbnailPath { get; set; } = "";

        public ShareCourseViewModel(ShareCourseInput _shareCourseInput)
        {
            this.ShareCourseInput = _shareCourseInput;
        }

        private RelayCommand _browsePictureCommand;
        public ICommand BrowsePictureCommand
        {
            get
            {
                // The command is built on first access and the same instance is returned
                // afterwards.
                if (this._browsePictureCommand == null)
                {
                    this._browsePictureCommand = new RelayCommand(param =>
                    {
                        System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                        ofd.Filter = @"PNG(*.png)|*.png|JPG(*.jpg,*.jpeg)|*.jpg;*.jpeg";
                        if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // ImageBit, ThumbnailPath and the cover visibility change only after
                            // an existing file is chosen, so cancelling the dialog leaves all
                            // three unchanged.
                            if (System.IO.File.Exists(ofd.FileName))
                            {
                                ShareCourseInput.ImageBit = ImageBrushCommand.getBitmapImage(ofd.FileName);
                                this.ThumbnailPath = ofd.FileName;
                                ShareCourseInput.IsCourseCoverVisibility = Visibility.Collapsed;
                            }
                        }
                    });


                }
                return this._browsePictureCommand;
            }
        }

        private RelayCommand _shareCourseCommand;
        public ICommand ShareCourseCommand
        {
            get
            {
                if (this._shareCourseCommand == null)
                {
                    this._shareCourseCommand = new RelayCommand(param =>
                    {
                        // A null parameter ends the command at once, so shareWindow is only ever
                        // set from a real argument.
                        if (param == null)
                            return;
                        shareWindow = param as Window;
                        // shareWindow is already assigned before this check, so a click ignored
                        // here still updates it.
                        if (Globals.RepeatClick(300))
                            return;
                        // Invalid input does nothing at all: no task starts and the wait indicator
                        // is not shown.
                        if (ShareCourseInput.IsValidated)
                        {
                            // The task is created and then started, so the upload and the request
                            // run off the UI thread, and IsWaitVisibility is set from that thread.
                            System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                            {
                                this.IsWaitVisibility = Visibility.Visible;
                                // A picked cover is uploaded first; its completion shares the course
                                // with the uploaded path.
                                if (string.IsNullOrEmpty(this.ThumbnailPath))
                                {
                                    ShareCourse();
                                    return;
                                }
                                // Both handlers are attached before Start, so the share continues
                                // from UploadThumbnail_UploadCompleted rather than from this task.
                                UploadThumbnail uploadThumbnail = new UploadThumbnail();
                                uploadThumbnail.UploadCompleted += UploadThumbnail_UploadCompleted;
                                uploadThumbnail.UploadFaulted += UploadThumbnail_UploadFaulted;
                                try
                                {
                                    uploadThumbnail.Start(this.ThumbnailPath);
                                }
                                catch (Exception)
                                {
                                    // A synchronous exception from Start goes to the same faulted
                                    // handler, so the wait indicator is hidden either way.
                                    UploadThumbnail_UploadFaulted(uploadThumbnail, EventArgs.Empty);
                                }
                            });
                            task.Start();
                        }
                    });
                }
                return this._shareCourseCommand;
            }
        }

        /// <summary>
        /// 上传封面
        /// </summary>
        private void UploadThumbnail_UploadCompleted(object o, string path)
        {
            // The uploaded path replaces CourseImg before sharing, so the request carries that
            // path.
            this.ShareCourseInput.CourseImg = path;
            ShareCourse();
        }
        /// <summary>
        /// 上传封面错误
        /// </summary>
        private void UploadThumbnail_UploadFaulted(object sender, EventArgs e)
        {
            // Only the indicator is hidden; the dialog stays open and no share request is sent.
            this.IsWaitVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 进行共享
        /// </summary>
        private void ShareCourse()
        {
            try
            {
                // Only these four fields are copied into the request object; ImageBit and the
                // visibility flags are not sent.
                ShareCourseInput shareCourse = new ShareCourseInput()
                {
                    CourseId = this.ShareCourseInput.CourseId,
                    Title = this.ShareCourseInput.Title,
                    CourseExplain = this.ShareCourseInput.CourseExplain,
                    CourseImg = this.ShareCourseInput.CourseImg
                };
                // A null result counts as failure and produces the network error message below.
                ShareCourseDto shareCourseModel = TerminalPool.Read<ShareCourseDto>(TerminalPool.CommandList["ShareCourse"].SetValue(null, shareCourse).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群", this.ShareCourseInput.Title, "", ""));
                this.IsWaitVisibility = Visibility.Collapsed;
                if (shareCourseModel != null)
                {
                    // The returned dto gets the bitmap loaded from the local file.
                    shareCourseModel.ImageBit = this.ShareCourseInput.ImageBit;
                    // The UI updates are queued on the dispatcher because ShareCourse runs on the
                    // background task.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (PageSchoolCourseLibraryViewModel._instance != null)
                        {
                            PageSchoolCourseLibraryViewModel.Instance.IsNoDataVisibility = Visibility.Collapsed;
                            PageSchoolCourseLibraryViewModel.Instance.AddSchoolCourseLibraryView(shareCourseModel);
                        }
                        Globals.mainWindowNew.btSchoolCourseLibrary_Click(null, null);
                        // The dialog is closed only if its DialogResult has not already been set.
                        if (this.shareWindow != null && !this.shareWindow.DialogResult.HasValue)
                        {
                            this.shareWindow.DialogResult = true;
                            this.shareWindow.Close();
                        }
                    }));
                    // The tooltip is called on the task's thread after BeginInvoke is queued, not
                    // inside the dispatcher callback.
                    Globals.ShowToolTip("共享成功!");
                }
                else
                    CustomerMssageBox.Info("操作失败，请检查网络是否正常", null);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged and the indicator hidden; unlike a null result, no
                // message box is shown.
                ILog Mylg = log4net.LogManager.GetLogger("Error");
                Mylg.Error(ex.Message, ex);
                this.IsWaitVisibility = Visibility.Collapsed;
            }
        }
    }
}
