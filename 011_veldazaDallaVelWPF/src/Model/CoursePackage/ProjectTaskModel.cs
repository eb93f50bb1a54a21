/*
 * Holds one course-package task as shown on the teacher side: identity, status, type, links,
 * timing and exam settings, plus download and upload models. TaskStatusContent, TaskTypeContent
 * and TaskTypeImage are computed on every read from TaskStatus and TaskType. A TaskStatus change
 * also announces TaskStatusContent, while a TaskType change announces only TaskType itself. All
 * commands are assigned from outside, and CloseCommand can be assigned only within this assembly.
 */
using System;
using System.Windows.Input;
using veldaza.DallaVel.WPF.Common;
using veldaza.Transmission;
using ssk.Model;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 工程任务资源
    /// </summary>
    public class ProjectTaskModel : abstractBaseInfo
    {
        /// <summary>
        /// The DownloadModel and UploadModel setters store the value without raising a change, so
        /// bound views see a replaced instance only when they read the property again.
        /// </summary>
        private DownloadModel<object> _downloadModel;
        public DownloadModel<object> DownloadModel
        {
            get { return _downloadModel; }
            set
            {
                _downloadModel = value;
            }
        }

        private UploadModel<object> _uploadModel;
        public UploadModel<object> UploadModel
        {
            get { return _uploadModel; }
            set 
            {
                _uploadModel = value;
            }
        }

        public int Id { get; set; }

        /// <summary>
        /// 课程包文件夹Id
        /// </summary>
        public int CoursePackageDirId { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public int TaskId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// StudentCount and SubmitCount are plain numbers taken from loaded data, and nothing here
        /// relates one to the other.
        /// </summary>
        public int StudentCount { get; set; }

        public int SubmitCount { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime UpdateDate { get; set; }

        private int _taskStatus;
        /// <summary>
        /// 任务状态 0未开始 1进行中 2已结束
        /// </summary>
        public int TaskStatus
        {
            get { return _taskStatus; }
            set
            {
                _taskStatus = value;
                NotifyPropertyChanged("TaskStatus");
                // TaskStatusContent is computed from TaskStatus, so it is announced here too;
                // without this, a bound status label would keep its old text.
                NotifyPropertyChanged("TaskStatusContent");
            }
        }

        private int _taskType;
        /// <summary>
        /// 任务类型 1.课堂练习（默认） 2.小组测评 3.课堂互动 4.考试
        /// </summary>
        public int TaskType
        {
            get { return _taskType; }
            set 
            {
                _taskType = value;
                // Only TaskType is announced, even though TaskTypeContent and TaskTypeImage are
                // computed from it.
                NotifyPropertyChanged("TaskType");
            }
        }

        public bool IsDel { get; set; }

        private string _originUrl;
        public string OriginUrl
        {
            get { return _originUrl; }
            set
            {
                _originUrl = value;
                // OriginUrl and LocalPath announce changes, so bound views update when they are
                // reassigned after loading.
                NotifyPropertyChanged("OriginUrl");
            }
        }

        public int ProjectId { get; set; }

        public string ProjectName { get; set; }

        private string _localPath;
        public string LocalPath
        {
            get
            {
                return _localPath;
            }
            set
            {
                _localPath = value;
                NotifyPropertyChanged("LocalPath");
            }
        }
        /// <summary>
        /// Url, QRUrl, ReportUrl and DetailUrl are plain strings with no notification, so
        /// reassigning them after binding is not shown.
        /// </summary>
        public string Url { get; set; }

        public string QRUrl { get; set; }

        public string ReportUrl { get; set; }

        public string DetailUrl { get; set; }

        public bool IsFinish { get; set; }

        /// <summary>
        /// 前置任务
        /// </summary>
        public bool IsTraingAgent { get; set; }

        /// <summary>
        /// 检验状态
        /// </summary>
        public bool IsValidate { get; set; }

        public int TimeToViewAnswer { get; set; }

        private bool? _isAllowRedo;
        /// <summary>
        /// 是否允许学生重做
        /// </summary>
        public bool IsAllowRedo
        {
            get
            {
                // A value that was never set reads as false, so such a task disallows redo. The
                // setter always stores a non-null value.
                return _isAllowRedo == null ? false : _isAllowRedo.Value;
            }
            set { _isAllowRedo = value; }
        }

        /// <summary>
        /// 时间限制
        /// </summary>
        public int TimeLimit { get; set; }

        /// <summary>
        /// 考试设置
        /// Type
        ///   0,
        ///       正常考  each2one
        ///   1,
        ///       分层考 Divide
        /// </summary>
        public int DiffType { get; set; }

        /// <summary>
        /// 选项和题目是否乱序
        /// Disorder
        ///   0,
        ///       乱序  True
        ///   1,
        ///       不乱序 False
        /// </summary>
        public int IsDisorder { get; set; }
        
        /// <summary>
        /// WPF pack URIs. These images must stay as resources in the veldaza.DallaVel.WPF assembly
        /// at these paths.
        /// </summary>
        private string jgwImage = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/CourseResource/task_practive.png";
        private string jgtImage = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/CourseResource/task_commend.png";
        private string jgeImage = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/CourseResource/task_interactive.png";
        private string jgsImage = "pack://application:,,,/veldaza.DallaVel.WPF;component/Resources/CourseResource/task_test.png";

        /// <summary>
        /// 0. 未开始 1.进行中 2.已结束
        /// </summary>
        public string TaskStatusContent
        {
            get
            {
                // Maps 0, 1 and 2 to their labels; any other value, such as 5 or -1, shows "其他".
                if (TaskStatus == 0)
                {
                    return "未开始";
                }
                else if (TaskStatus == 1)
                {
                    return "进行中";
                }
                else if (TaskStatus == 2)
                {
                    return "已结束";
                }
                else return "其他";
            }
        }

        public string TaskTypeContent
        {
            get
            {
                // Maps 1 to 4 to labels, where 1 reads "练习" and 4 reads "测试"; any other value
                // shows "其他".
                if (TaskType == 1)
                {
                    return "练习";
                }
                else if (TaskType == 2)
                {
                    return "小组测评";
                }
                else if (TaskType == 3)
                {
                    return "课堂互动";
                }
                else if (TaskType == 4)
                {
                    return "测试";
                }
                else return "其他";
            }
        }

        public string TaskTypeImage
        {
            get
            {
                // Picks the icon for types 1 to 4. Any other value, such as 0, falls back to the
                // type-1 image rather than to a separate default.
                if (TaskType == 1)
                {
                    return jgwImage;
                }
                else if (TaskType == 2)
                {
                    return jgtImage;
                }
                else if (TaskType == 3)
                {
                    return jgeImage;
                }
                else if (TaskType == 4)
                {
                    return jgsImage;
                }
                else return jgwImage;
            }
        }

        /// <summary>
        /// Starts true, so the end action stays enabled until something turns it off.
        /// </summary>
        private bool _isCourseEndEnable = true;
        /// <summary>
        /// 是否允许终结课程
        /// </summary>
        public bool IsCourseEndEnable 
        {
            get { return _isCourseEndEnable; }
            set 
            {
                _isCourseEndEnable = value;
                NotifyPropertyChanged("IsCourseEndEnable");
            }
        }

        public string ClientType
        {
            // Always "Teacher": a constant for bindings, not stored data.
            get { return "Teacher"; }
        }

        public ICommand BeginTaskCommand { get; set; }

        public ICommand EndTaskCommand { get; set; }

        public ICommand DeleteTaskCommand { get; set; }

        public ICommand EditorTaskCommand { get; set; }

        public ICommand QrCodeCommand { get; set; }

        public ICommand BeginEvaluateCommand { get; set; }

        public ICommand AgentCommand { get; set; }

        /// <summary>
        /// 打开图纸预览
        /// </summary>
        public ICommand ShowPreviewCommand { get; set; }

        /// <summary>
        /// 启动
        /// </summary>
        public ICommand StartCommand { get; set; }

        /// <summary>
        /// 打开任务练习得分
        /// </summary>
        public ICommand ShowScoreCommand { get; set; }

        /// <summary>
        /// 关闭注册
        /// </summary>
        public ICommand CloseCommand { get; internal set; }

        /// <summary>
        /// 导出Word命令
        /// </summary>
        public ICommand ExportWordCommand { get; set; }
    }
}
