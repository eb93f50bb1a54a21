/*
 * Shows a teacher the submissions for one task and records a grade and comment for each of them.
 * The constructor fetches the students who submitted and the comment templates once, then builds
 * three filter entries. Choosing a filter rebuilds TaskSubmitStudents from the cached students and
 * selects its first entry. CommentCommand copies a template into the selected student's comment.
 * ConfirmCommand sends that student's grade, comment and share flag, then refetches the students
 * and rebuilds the filtered list so the filter counts match the server.
 */
using veldaza.DallaVel.Model.Homework;
using veldaza.DallaVel.WPF.Control;
using veldaza.DallaVel.WPF.Model;
using veldaza.Communication;
using veldaza.UILibrary.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.ViewModel.ClassCourse.TeachingActivity
{
    public class HomeworkAppraiseViewModel : BaseViewModel
    {
        /// <summary>
        /// Task whose submissions are shown; it is reused to refetch the students after each
        /// successful submit.
        /// </summary>
        int taskId;
        public ObservableCollection<KeyValuePair> HomeworkTypes
        {
            get { return homeworkTypes; }
            set
            {
                homeworkTypes = value;
                RaisePropertyChanged("HomeworkTypes");
            }
        }
        /// <summary>
        /// Any non-null assignment, including the one at the end of the constructor, rebuilds the
        /// visible list through InitHomework, so students must already be loaded when this is set.
        /// </summary>
        public KeyValuePair HomeworkType
        {
            get { return homeworkType; }
            set
            {
                homeworkType = value;
                RaisePropertyChanged("HomeworkType");
                if (HomeworkType != null)
                {
                    InitHomework();
                }
            }
        }
        public ObservableCollection<KeyValuePair> CommentTemps
        {
            get { return commentTemps; }
            set
            {
                commentTemps = value;
                RaisePropertyChanged("CommentTemps");
            }
        }
        public ObservableCollection<TaskSubmitStudentModel> TaskSubmitStudents
        {
            get { return taskSubmitStudents; }
            set
            {
                taskSubmitStudents = value;
                RaisePropertyChanged("TaskSubmitStudents");
            }
        }
        public TaskSubmitStudentModel TaskSubmitStudent
        {
            get { return taskSubmitStudent; }
            set
            {
                taskSubmitStudent = value;
                RaisePropertyChanged("TaskSubmitStudent");
            }
        }
        ObservableCollection<KeyValuePair> homeworkTypes = new ObservableCollection<KeyValuePair>();
        KeyValuePair homeworkType = new KeyValuePair();
        ObservableCollection<KeyValuePair> commentTemps = new ObservableCollection<KeyValuePair>();
        ObservableCollection<TaskSubmitStudentModel> taskSubmitStudents = new ObservableCollection<TaskSubmitStudentModel>();
        TaskSubmitStudentModel taskSubmitStudent = new TaskSubmitStudentModel();
        /// <summary>
        /// Unfiltered cache of the server's submission list; InitHomework only reads it, and only a
        /// fetch replaces it.
        /// </summary>
        List<TaskSubmitStudentsOutput> students = new List<TaskSubmitStudentsOutput>();
        public HomeworkAppraiseViewModel(int taskId)
        {
            TaskSubmitStudents = new ObservableCollection<TaskSubmitStudentModel>();
            TaskSubmitStudent = new TaskSubmitStudentModel();
            CommentTemps = new ObservableCollection<KeyValuePair>();
            this.taskId = taskId;
            // Fetched synchronously; when the read returns null the cache stays an empty list and
            // every filter shows nothing.
            var r = TerminalPool.Read<ResultResponseModel<List<TaskSubmitStudentsOutput>>>(TerminalPool.CommandList["GetSubTaskStudents"].SetValue(taskId.ToString()));
            if (r != null) { students = r.Result; }
            var r2 = TerminalPool.Read<ResultResponseModel<List<string>>>(TerminalPool.CommandList["TeacherCommentTemp"].SetValue(taskId.ToString()));
            if (r2 != null)
            {
                foreach (var i in r2.Result)
                {
                    // A template carries only its text, in Value; the key stays empty and
                    // CommentCommand reads Value alone.
                    CommentTemps.Add(new KeyValuePair() { Key = "", Value = i, Count = 0 });
                }
            }
            HomeworkTypes = new ObservableCollection<KeyValuePair>();
            // Key "-1" means no filtering; the other keys are parsed as integers and compared with
            // each student's Statue.
            HomeworkTypes.Add(new KeyValuePair() { Key = "-1", Value = "全部", Count = 0 });
            HomeworkTypes.Add(new KeyValuePair() { Key = "0", Value = "未提交", Count = 0 });
            HomeworkTypes.Add(new KeyValuePair() { Key = "1", Value = "未评价", Count = 0 });
            // Must come last: the setter runs InitHomework, which needs students and HomeworkTypes
            // already in place.
            HomeworkType = HomeworkTypes.First();
        }
        void InitHomework()
        {
            try
            {
                // The list is rebuilt from fresh models copied out of the cache, so grade or
                // comment edits not yet submitted are dropped when the filter changes.
                TaskSubmitStudents.Clear();
                if (HomeworkType.Key == "-1")
                {
                    foreach (var s in students)
                    {
                        TaskSubmitStudents.Add(new TaskSubmitStudentModel()
                        {
                            TaskReplayId = s.TaskReplayId,
                            TaskId = s.TaskId,
                            StuId = s.StuId,
                            StuName = s.StuName,
                            StuHead = s.StuHead,
                            StuNumber = s.StuNumber,
                            Gender = s.Gender,
                            ReplayTime = s.ReplayTime,
                            ReplayTimeS = s.ReplayTimeS,
                            JobContent = s.JobContent,
                            JobImgs = s.JobImgs,
                            TeacherGrade = s.TeacherGrade,
                            TeacherComment = s.TeacherComment,
                            TeacherCommentTimeS = s.TeacherCommentTimeS,
                            Statue = s.Statue,
                            IsShare = s.IsShare
                        });
                    }
                }
                else
                {
                    // For example, with the filter keyed "1", only students whose Statue is 1 are
                    // copied.
                    foreach (var s in students.Where(x => x.Statue == int.Parse(HomeworkType.Key)))
                    {
                        TaskSubmitStudents.Add(new TaskSubmitStudentModel()
                        {
                            TaskReplayId = s.TaskReplayId,
                            TaskId = s.TaskId,
                            StuId = s.StuId,
                            StuName = s.StuName,
                            StuHead = s.StuHead,
                            StuNumber = s.StuNumber,
                            Gender = s.Gender,
                            ReplayTime = s.ReplayTime,
                            ReplayTimeS = s.ReplayTimeS,
                            JobContent = s.JobContent,
                            JobImgs = s.JobImgs,
                            TeacherGrade = s.TeacherGrade,
                            TeacherComment = s.TeacherComment,
                            TeacherCommentTimeS = s.TeacherCommentTimeS,
                            Statue = s.Statue,
                            IsShare = s.IsShare
                        });
                    }
                }
                // When the filter matches no student, a blank model is selected, so
                // TaskSubmitStudent does not become null.
                TaskSubmitStudent = TaskSubmitStudents.Any() ? TaskSubmitStudents.FirstOrDefault() : new TaskSubmitStudentModel();
                foreach (var item in HomeworkTypes)
                {
                    // Counts come from the whole cache, not from the filtered list, and the "-1"
                    // entry keeps its count of 0. For example, three students with Statue 0 and
                    // two with Statue 1 give counts of 3 and 2.
                    if (item != null && item.Key != "-1")
                        item.Count = students.Count(x => x.Statue == int.Parse(item.Key));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        RelayCommand _commentCommand = null;
        public ICommand CommentCommand
        {
            get
            {
                if (_commentCommand == null)
                {
                    // The parameter is a template entry. Its text replaces the selected student's
                    // comment rather than being appended to it, and any other parameter type is
                    // ignored.
                    _commentCommand = new RelayCommand((p) =>
                    {
                        var comment = p as KeyValuePair;
                        if (comment != null)
                        {
                            TaskSubmitStudent.TeacherComment = comment.Value;
                        }
                    });
                }
                return _commentCommand;
            }
        }
        RelayCommand _confirmCommand = null;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_confirmCommand == null)
                {
                    _confirmCommand = new RelayCommand((p) =>
                    {
                        try
                        {
                            // A grade is required; the comment may be null and is sent as it is.
                            if (TaskSubmitStudent.TeacherGrade == null)
                            {
                                CustomerMssageBox.Info("请编写评分等级");
                                return;
                            }
                            var submitComment = new SubmitCommentModel();
                            submitComment.TaskReplayId = TaskSubmitStudent.TaskReplayId;
                            submitComment.TeacherGrade = TaskSubmitStudent.TeacherGrade;
                            submitComment.TeacherComment = TaskSubmitStudent.TeacherComment;
                            submitComment.IsShare = TaskSubmitStudent.IsShare;
                            // The comment time is taken from this machine's local clock at the
                            // moment of submitting.
                            submitComment.TeacherCommentTime = DateTime.Now;
                            // The log arguments record the action label and the graded student's
                            // name, along with the system and version.
                            var r = TerminalPool.Read<ResultResponseModel<int?>>(TerminalPool.CommandList["SubmitComment"].SetValue(obj: submitComment).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "提交作业评分", TaskSubmitStudent.StuName, "", ""));
                            if (r != null)
                            {
                                if (r.Success)
                                {
                                    CustomerMssageBox.Info("提交完成");
                                    // On success the whole cache is refetched and the list
                                    // rebuilt. This refreshes the filter counts and moves the
                                    // selection back to the first student of the current filter.
                                    var res = TerminalPool.Read<ResultResponseModel<List<TaskSubmitStudentsOutput>>>(TerminalPool.CommandList["GetSubTaskStudents"].SetValue(taskId.ToString()));
                                    if (res != null) { students = res.Result; }
                                    InitHomework();
                                }
                            }
                            else
                            {
                                // Only a null response shows this message; a response whose
                                // Success is false shows nothing.
                                CustomerMssageBox.Info("提交异常");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception during the submit or the refresh ends up here and is
                            // reported with the same message.
                            CustomerMssageBox.Info("提交异常");
                        }
                    });
                }
                return _confirmCommand;
            }
        }
    }
}
