/*
 * Drives the dialog that creates or edits a course's homework: a non-zero task id means edit, and
 * the constructor then fetches the existing name, content, status and images asynchronously. The
 * user can hold at most three images; AddImageCommand and RemoveImageCommand keep ImgsCount as the
 * number of free slots, and removed file ids are recorded in DelImgIds. ConfirmCommand shows the
 * loading overlay and calls UploadImage, which on a background task uploads each local image,
 * replaces its path with the returned one, then sends an edit or a create request. DialogResult
 * becomes true on success and on cancel; failures log and hide the overlay.
 */
namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    using veldaza.DallaVel.Model.Homework;
    using veldaza.DallaVel.WPF.Command;
    using veldaza.DallaVel.WPF.Model;
    using veldaza.Communication;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// 编辑课外作业业务逻辑
    /// </summary>
    public class CreateHomeworkViewModel : BaseViewModel
    {   
        /// <summary>
        /// Zero selects the create path in the constructor and in UploadImage; any other value is
        /// the task being edited.
        /// </summary>
        private int taskId { get; set; }
        private int courseId { get; set; }
        public TaskStauts Stauts { get; set; }
        /// <summary>
        /// File ids of images removed in this dialog; sent as the model's DelImgIds on save.
        /// </summary>
        public List<int> DelImgIds { get; set; }

        private string taskName;
        public string TaskName
        {
            get
            {
                return taskName;
            }
            set
            {
                taskName = value;
                RaisePropertyChanged("TaskName");
            }
        }
        private string taskContent;
        public string TaskContent
        {
            get
            {
                return taskContent;
            }
            set
            {
                taskContent = value;
                RaisePropertyChanged("TaskContent");
            }
        }
        /// <summary>
        /// Free image slots out of three; it is always recomputed as 3 minus TaskImgs.Count rather
        /// than adjusted by one.
        /// </summary>
        private int imgsCount = 3;
        public int ImgsCount
        {
            get
            {
                return imgsCount;
            }
            set
            {
                imgsCount = value;
                RaisePropertyChanged("ImgsCount");
            }
        }
        private Visibility loadingVisibility = Visibility.Collapsed;
        public Visibility LoadingVisibility
        {
            get
            {
                return loadingVisibility;
            }
            set
            {
                loadingVisibility = value;
                RaisePropertyChanged("LoadingVisibility");
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                dialogResult = value;
                RaisePropertyChanged("DialogResult");
            }
        }
        private ObservableCollection<TaskImgModel> taskImgs = new ObservableCollection<TaskImgModel>();
        public ObservableCollection<TaskImgModel> TaskImgs
        {
            get
            {
                return taskImgs;
            }
            set
            {
                taskImgs = value;
                RaisePropertyChanged("TaskImgs");
            }
        }

        veldaza.DallaVel.WPF.Control.RelayCommand _addImageCommand = null;
        veldaza.DallaVel.WPF.Control.RelayCommand _removeImageCommand = null;
        veldaza.DallaVel.WPF.Control.RelayCommand _confirmCommand = null;
        veldaza.DallaVel.WPF.Control.RelayCommand _cancelCommand = null;

        public CreateHomeworkViewModel(int courseId, int taskId)
        {
            this.taskId = taskId;
            this.courseId = courseId;

            DelImgIds = new List<int>();
            TaskImgs = new ObservableCollection<TaskImgModel>();

            // For a new task nothing is loaded, so the fields start empty with three free slots.
            if (this.taskId != 0)
            {
                TerminalPool.AsyncRead<ResultResponseModel<TaskCreateEditModel>>(TerminalPool.CommandList["TaskDetail"].SetValue(taskId.ToString()), (iar) =>
                {
                    try
                    {
                        // Asynchronous-delegate pattern: the callback recovers the delegate that
                        // AsyncRead invoked and calls EndInvoke on it to get the response or
                        // rethrow its exception, which the catch logs.
                        AsyncResult ar = (AsyncResult)iar;
                        TerminalPool.OnRead<ResultResponseModel<TaskCreateEditModel>> del = (TerminalPool.OnRead<ResultResponseModel<TaskCreateEditModel>>)ar.AsyncDelegate;
                        ResultResponseModel<TaskCreateEditModel> result = del.EndInvoke(iar);

                        if (result != null && result.Result != null)
                        {
                            // The callback runs on a worker thread, so bound properties and the
                            // collection are changed on the UI dispatcher.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Stauts = result.Result.Stauts;
                                TaskName = result.Result.TaskName;
                                TaskContent = result.Result.TaskContent;
                                foreach (TaskImgModel model in result.Result.TaskImgs)
                                {
                                    TaskImgs.Add(model);
                                }
                                // Two loaded images leave 1 free slot.
                                ImgsCount = 3 - TaskImgs.Count();
                            }), null);
                        }
                    }
                    catch (Exception ex)
                    {
                        ILog logerror = LogManager.GetLogger("Error");
                        logerror.Error(ex.Message, ex);
                    }
                });
            }
        }

        public System.Windows.Input.ICommand AddImageCommand
        {
            get
            {
                if (_addImageCommand == null)
                {
                    _addImageCommand = new veldaza.DallaVel.WPF.Control.RelayCommand((param) =>
                    {
                        try
                        {
                            // With no slots left the file dialog is not shown.
                            if (ImgsCount <= 0)
                                return;
                            System.Windows.Forms.OpenFileDialog ofDialog = new System.Windows.Forms.OpenFileDialog();
                            ofDialog.Filter = "图片|*.png;*.jpg;*.jpeg|PNG|*.png|JPG|*.jpg;*.jpeg";
                            if (ofDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                if (System.IO.File.Exists(ofDialog.FileName))
                                {
                                    // A path already in the list is not added again; ImgsCount is
                                    // recomputed either way.
                                    if (!TaskImgs.Any(m => m.Url == ofDialog.FileName))
                                    {
                                        TaskImgs.Add(new TaskImgModel()
                                        {
                                            FileId = 0,
                                            Url = ofDialog.FileName,
                                            Hash = ""
                                        });
                                    }
                                    ImgsCount = 3 - TaskImgs.Count();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ILog logerror = LogManager.GetLogger("Error");
                            logerror.Error(ex.Message, ex);
                        }
                    });
                }
                return _addImageCommand;
            }
        }

        public System.Windows.Input.ICommand RemoveImageCommand
        {
            get
            {
                if (_removeImageCommand == null)
                {
                    _removeImageCommand = new veldaza.DallaVel.WPF.Control.RelayCommand((param) =>
                    {
                        TaskImgModel existing = param as TaskImgModel;
                        // The file id is recorded before removal; for an image added in this
                        // dialog that id is 0.
                        DelImgIds.Add(existing.FileId);
                        TaskImgs.Remove(existing);
                        ImgsCount = 3 - TaskImgs.Count();
                    });
                }
                return _removeImageCommand;
            }
        }

        public System.Windows.Input.ICommand ConfirmCommand
        {
            get
            {
                if (_confirmCommand == null)
                {
                    _confirmCommand = new veldaza.DallaVel.WPF.Control.RelayCommand((p) =>
                    {
                        //显示loading
                        LoadingVisibility = Visibility.Visible;
                        // The overlay is shown before the background save begins; it is hidden by
                        // OnSaveFailed or by a successful create.
                        UploadImage();
                    });
                }
                return _confirmCommand;
            }
        }
        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new veldaza.DallaVel.WPF.Control.RelayCommand((p) =>
                    {
                        // Cancel sets the same DialogResult value a successful save does.
                        DialogResult = true;
                    });
                }
                return _cancelCommand;
            }
        }
        /// <summary>
        /// Set by UploadThumbnail_UploadFaulted and read after every image's upload has been
        /// started; reset at the start of each save.
        /// </summary>
        private bool uploadFailed;
        void UploadImage()
        {
            Task.Factory.StartNew(() =>
            {
                uploadFailed = false;
                TaskCreateEditModel model = new TaskCreateEditModel();
                model.TaskId = taskId;
                model.CourseId = courseId;
                model.TaskName = TaskName;
                model.TaskContent = TaskContent;
                model.Stauts = this.Stauts;
                // The model carries the same TaskImgModel objects as TaskImgs, so a Url replaced
                // by UploadThumbnail_UploadCompleted is also the Url the request holds.
                model.DelImgIds = this.DelImgIds;
                model.TaskImgs = new List<TaskImgModel>();
                foreach (TaskImgModel tim in TaskImgs)
                {
                    if (!string.IsNullOrEmpty(tim.Url) && !tim.Url.StartsWith("http"))//不是以http开头，为添加图片
                    {

                        UploadThumbnail command = new UploadThumbnail();
                        command.Tag = tim;
                        // The image is stored in Tag so the completion handler can find which
                        // entry to update.
                        command.UploadCompleted += UploadThumbnail_UploadCompleted;
                        command.UploadFaulted += UploadThumbnail_UploadFaulted;

                        command.Start(tim.Url);
                    }
                    model.TaskImgs.Add(tim);
                }
                // If a fault has been reported by this point, the save request is not sent.
                if (uploadFailed)
                {
                    OnSaveFailed();
                    return;
                }
                if (taskId != 0)
                {
                    // An existing task is saved with EditTask; the request carries log arguments
                    // describing the operation.
                    var result = TerminalPool.Read<ResultResponseModel<object>>(TerminalPool.CommandList["EditTask"].SetValue(null, model).
                        SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "创建课外作业", TaskName, "", ""));
                    // On a null or unsuccessful result the loading overlay is hidden.
                    if (result == null || !result.Success)
                        OnSaveFailed();
                    if (result != null)
                    {
                        if (result.Success)
                        {
                            // Success sets DialogResult to true on the UI dispatcher.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                DialogResult = true;
                            }), null);
                        }
                    }
                }
                else
                {
                    // A new task goes through CreateTask, whose response carries an integer
                    // result.
                    var command = TerminalPool.CommandList["CreateTask"].SetValue(null, model).
                        SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "创建课外作业", TaskName, "", "");
                    var result = TerminalPool.Read<ResultResponseModel<Int32>>(command);
                    if (result == null || !result.Success)
                        OnSaveFailed();
                    if (result != null)
                    {
                        if (result.Success)
                        {
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // On this path the overlay is hidden before DialogResult is set.
                                LoadingVisibility = Visibility.Collapsed;
                                DialogResult = true;
                            }), null);
                        }
                    }
                }
            }).ContinueWith(t =>
            {
                // Runs only if the background work threw; t.Exception is the AggregateException
                // wrapping what was thrown, and the overlay is hidden so the dialog can be used
                // again.
                ILog logerror = LogManager.GetLogger("Error");
                logerror.Error(t.Exception.Message, t.Exception);
                OnSaveFailed();
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void OnSaveFailed()
        {
            ILog logerror = LogManager.GetLogger("Error");
            logerror.Error("Saving homework failed.");
            // Callers run on worker threads, so the overlay is hidden through BeginInvoke, which
            // queues the change without waiting.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                LoadingVisibility = Visibility.Collapsed;
            }), null);
        }

        private void UploadThumbnail_UploadCompleted(object o, string path)
        {
            // Recovers the image entry from the sender's Tag and replaces its local path with the
            // path the upload reported.
            TaskImgModel param = (o as UploadThumbnail).Tag as TaskImgModel;
            param.Url = path;
            param.Hash = "";
        }

        /// <summary>
        /// A failed upload leaves the image's local path as it was, and the homework is not saved.
        /// </summary>
        private void UploadThumbnail_UploadFaulted(object sender, EventArgs e)
        {
            uploadFailed = true;
        }
    }
}
