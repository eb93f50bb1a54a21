/*
 * Loads the current user's courses on a background task and adds them one at a time to an
 * observable collection for display, switching between a loading indicator and an empty-state
 * indicator as results arrive. Other components drive it through messenger strings that can
 * trigger a reload or open a student management page. Its commands open embedded web dialogs for
 * adding or editing courses and students, and call the course service to finish or delete a
 * course. After a finish, it broadcasts the updated course to other listeners.
 */
using GalaSoft.MvvmLight.Messaging;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.Model;
using veldaza.DallaVel.TrainingCenter.Model;
using veldaza.DallaVel.TrainingCenter.View;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System.Threading.Tasks;
using System.Threading;

namespace veldaza.DallaVel.TrainingCenter.ViewModel
{
    public class MyCoursesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Bound visibility of the loading indicator. It starts visible and collapses once the
        /// first course is added, when the list ends up empty, or when loading fails.
        /// </summary>
        private Visibility loadingVisibility;
        public Visibility LoadingVisibility
        {
            get { return this.loadingVisibility; }
            set
            {
                this.loadingVisibility = value;
                this.RaisePropertyChanged(() => LoadingVisibility);
            }
        }
        /// <summary>
        /// Bound visibility of the empty-state indicator. It is shown only when a load completes
        /// without adding any course.
        /// </summary>
        private Visibility nullVisibility;
        public Visibility NullVisibility
        {
            get { return nullVisibility; }
            set
            {
                nullVisibility = value;
                this.RaisePropertyChanged(() => NullVisibility);
            }
        }
        /// <summary>
        /// Raw course headers from the last service call. They are kept separately from the display
        /// models that are built from them.
        /// </summary>
        private List<CourseHeader> HeaderList = new List<CourseHeader>();
        private ObservableCollection<CourseHeaderModel> headerModels = new ObservableCollection<CourseHeaderModel>();
        public ObservableCollection<CourseHeaderModel> HeaderModels
        {
            set
            {
                this.headerModels = value;
                this.RaisePropertyChanged(() => HeaderModels);
            }
            get { return this.headerModels; }
        }
        /// <summary>
        /// Logs load failures. Command errors are shown to the user in message boxes instead.
        /// </summary>
        Logger logger = LogManager.GetCurrentClassLogger();
        public MyCoursesViewModel()
        {
            // Must run before the background task in InitData uses CheckBeginInvokeOnUI, so the
            // helper can capture the dispatcher of the thread that builds the view model.
            DispatcherHelper.Initialize();
            // Listens for string messages sent with the "NoticeClient" token; NoticeClient handles
            // them.
            Messenger.Default.Register<string>(this, "NoticeClient", NoticeClient);
            NullVisibility = Visibility.Collapsed;
            LoadingVisibility = Visibility.Visible;
            InitData();
        }

        /// <summary>
        /// Each call restarts the load, so a "refresh" message goes through here too.
        /// </summary>
        private void InitData()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    // Resets the indicators and clears the list on the UI thread before fetching,
                    // so a reload does not append to the old items.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { NullVisibility = Visibility.Collapsed; LoadingVisibility = Visibility.Visible; HeaderModels.Clear(); });// 加载时暂时隐藏UI
                    
                    CourseCore cc = new CourseCore();
                    HeaderList = cc.GetVirCourses();
                    // On a null result the task simply ends. The loading indicator stays visible
                    // and the empty-state indicator stays hidden.
                    if (HeaderList == null)
                    {
                        return;
                    }
                    // Items are added in ascending Id order. Each add is queued to the UI thread
                    // because the collection is bound to the view.
                    foreach (var item in HeaderList.OrderBy(x => x.Id))
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() => { HeaderModels.Add(ItemMapper.CourseHeader2CourseHeaderModel(item));
                        // Only the first successful add hides the loading indicator. Later adds
                        // see it already collapsed and skip this step.
                        if(LoadingVisibility== Visibility.Visible&&HeaderModels.Count>=1)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                        }
                        });
                        // The 20 ms pause between queued adds makes items appear progressively.
                        // For example, 50 courses take about one second to fill in.
                        System.Threading.Thread.Sleep(20);
                    }

                    // Queued after all the adds, so the count check sees the final list. Zero
                    // items swaps the loading indicator for the empty-state indicator.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (NullVisibility == Visibility.Collapsed && HeaderModels.Count <= 0)
                        {
                            LoadingVisibility = Visibility.Collapsed;
                            NullVisibility = Visibility.Visible;
                        }
                    });
                }).ContinueWith(t =>
                {
                    // Runs only when the task faults. It hides the loading indicator and logs the
                    // innermost exception message.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { LoadingVisibility = Visibility.Collapsed; });
                    logger.Error(t.Exception.GetBaseException().Message);
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                // Covers only exceptions thrown while starting the task; failures inside the task
                // reach the continuation instead.
                LoadingVisibility = Visibility.Collapsed;
                logger.Error(ex.Message);
            }
        }

        private void NoticeClient(string obj)
        {
            // Commands are matched case-insensitively, so "Refresh" and "REFRESH" both reload.
            if (obj.ToLower() == "refresh")
            {
                InitData();
                return;
            }
            else if (obj.ToLower()=="addusers")
            {
                // The student management address is formatted with the login token after any
                // "bearer " prefix is removed, then started as a process.
                ProcessStartInfo psi = new ProcessStartInfo(string.Format(Globals.StudentManage,Globals.LoginUser.Token.Replace("bearer ","")));
                Process.Start(psi);
            }

        }

        private GalaSoft.MvvmLight.Command.RelayCommand _addCourseCommand;
        public GalaSoft.MvvmLight.Command.RelayCommand AddCourseCommand
        {
            get
            {
                if (_addCourseCommand == null)
                {
                    // Unless the setter has supplied a command, each read of the property builds a
                    // new one.
                    return new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                    {
                        WebChome webChome = new WebChome();
                        // The add-course address is filled with the enterprise id and user id, in
                        // that order.
                        var url = string.Format(Globals.CourseAddUrl, Globals.LoginUser.EnterpriseId, Globals.LoginUser.UserId);
                        webChome.SetAddress(url);
                        // ShowDialog blocks until the user closes the web window.
                        webChome.ShowDialog();

                    });
                }
                return _addCourseCommand;
            }
            set { _addCourseCommand = value; }
        }

        RelayCommand<CourseHeaderModel> _editCourseCommand;
        /// <summary>
        /// 编辑课程
        /// </summary>
        public RelayCommand<CourseHeaderModel> EditCourseCommand
        {
            get
            {
                if (_editCourseCommand == null)
                {
                    return new RelayCommand<CourseHeaderModel>(p =>
                    {
                        WebChome webChome = new WebChome();
                        // Same as the add command, but the address also takes the selected
                        // course's Id as its third argument.
                        var url = string.Format(Globals.CourseEditUrl, Globals.LoginUser.EnterpriseId, Globals.LoginUser.UserId, p.Id);
                        webChome.SetAddress(url);
                        webChome.ShowDialog();
                    });
                }
                return _editCourseCommand;
            }
            set { _editCourseCommand = value; }
        }

        RelayCommand<CourseHeaderModel> _editStudentCommand;
        /// <summary>
        /// 编辑学员
        /// </summary>
        public RelayCommand<CourseHeaderModel> EditStudentCommand
        {
            get
            {
                if (_editStudentCommand == null)
                {
                    return new RelayCommand<CourseHeaderModel>(p =>
                    {
                        WebChome webChome = new WebChome();
                        // The student edit address needs only the course Id, not the user or
                        // enterprise.
                        var url = string.Format(Globals.StudentEditUrl, p.Id);
                        webChome.SetAddress(url);
                        webChome.ShowDialog();
                    });
                }
                return _editStudentCommand;
            }
            set { _editStudentCommand = value; }
        }

        RelayCommand<CourseHeaderModel> _finishCourseCommand;
        /// <summary>
        /// 结束课程
        /// </summary>
        public RelayCommand<CourseHeaderModel> FinishCourseCommand
        {
            get
            {
                if (_finishCourseCommand == null)
                {
                    return new RelayCommand<CourseHeaderModel>(p =>
                    {
                        try
                        {
                            // Nothing changes unless the user confirms the warning dialog.
                            if (JMessageBox.WarningDialog(true, "结束", "确认结束此课程吗？", null))
                            {
                                var core = new CourseCore();
                                // A false result from the service shows a failure message and
                                // leaves the model unchanged.
                                if (!core.FinishCourse(p.Id))
                                {
                                    JMessageBox.Show(true, "结束失败。");
                                    return;
                                }
                                // The local model is marked as ended only after the service
                                // succeeds. It is then sent with the "SelectedCourse" token so any
                                // listeners for that token receive the updated course.
                                p.IsEnd = 1;
                                Messenger.Default.Send<CourseHeaderModel>(p, "SelectedCourse");
                            }
                        }
                        catch (Exception ex)
                        {
                            JMessageBox.Show(true, ex.Message);
                        }
                    });
                }
                return _finishCourseCommand;
            }
            set { _finishCourseCommand = value; }
        }

        RelayCommand<CourseHeaderModel> _removeCourseCommand;
        /// <summary>
        /// 删除课程
        /// </summary>
        public RelayCommand<CourseHeaderModel> RemoveCourseCommand
        {
            get
            {
                if (_removeCourseCommand == null)
                {
                    return new RelayCommand<CourseHeaderModel>(p =>
                    {
                        try
                        {
                            // A course whose Id matches the login user's current CourseId is
                            // refused before any confirmation or service call.
                            if (Globals.LoginUser.CourseId == p.Id)
                            {
                                JMessageBox.Show(true,"当前课程实训项目中使用，不可删除。");
                                return;
                            }
                            if (JMessageBox.WarningDialog(true, "删除", "确认删除此课程吗？", null))
                            {
                                var core = new CourseCore();
                                if (!core.DelCourse(p.Id))
                                {
                                    JMessageBox.Show(true, "删除失败。");
                                    return;
                                }
                                // The course leaves the bound list only after the service reports
                                // a successful delete. Removing it here does not reload the other
                                // courses.
                                HeaderModels.Remove(p);
                            }
                        }
                        catch (Exception ex)
                        {
                            JMessageBox.Show(true,ex.Message);
                        }
                    });
                }
                return _removeCourseCommand;
            }
            set { _removeCourseCommand = value; }
        }
    }

    
}
