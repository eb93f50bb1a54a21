/*
 * Declares the data shapes exchanged for training tasks. These are inputs for creating or updating
 * a task with its training-package directory, outputs for a group's evaluation, the task's edit
 * form and its resource detail, and per-student viewing records. Most types are plain property
 * bags. PTTaskResViewDto also tracks local download state with change notifications, and
 * PTTaskVideoDto formats its millisecond duration as text.
 */
using veldaza.DallaVel.WPF.Model.CloudTrainingPackage;
using ssk.Model;
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.TrainingTask
{
    /// <summary>
    /// 完成任务-增加实训包目录信息实体
    /// </summary>
    public class CompletePTTaskInput
    {
        /// <summary>
        /// 任务名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 课程ID
        /// </summary>
        public int CourseId { get; set; }

        #region 实训包目录信息（如入参为-1，则需要根据上面的信息，增加实训包信息）
        /// <summary>
        /// 实训包目录ID
        /// </summary>
        public int PTPackDirId { get; set; }

        /// <summary>
        /// 实训包目录名称
        /// </summary>
        public string PTPackDirName { get; set; }

        /// <summary>
        /// 实训包目录简介
        /// </summary>
        public string PTPackDirIntro { get; set; }
        #endregion

        #region 入使用分组信息
        /// <summary>
        /// 分组数量限制
        /// </summary>
        public int GroupLimitCount { get; set; }
        /// <summary>
        /// 报告分
        /// </summary>
        public int PTReportRate { get; set; }
        /// <summary>
        /// 过程分
        /// </summary>
        public int PTProcessRate { get; set; }
        #endregion
    }
    /// <summary>
    /// 完成任务-更新实训包目录信息实体
    /// </summary>
    public class CompleteUpdatePTTaskInput
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        public int CourseId { get; set; }

        /// <summary>
        /// 实训任务ID
        /// </summary>
        public int PTTaskId { get; set; }

        /// <summary>
        /// 实训包名
        /// </summary>
        public string Name { get; set; }

        #region 实训包目录信息（如入参为-1，则需要根据上面的信息，增加实训包信息）
        /// <summary>
        /// 实训包目录ID
        /// </summary>
        public int PTPackDirId { get; set; }

        /// <summary>
        /// 实训包目录名称
        /// </summary>
        public string PTPackDirName { get; set; }

        /// <summary>
        /// 实训包目录简介
        /// </summary>
        public string PTPackDirIntro { get; set; }
        #endregion

        #region 出使用分组信息
        /// <summary>
        /// 分组类型 0：随机分组，1自定义分组, 2锁定分组 ,3完全由学生手动选择
        /// </summary>
        public PTGroupTypeEnum PTGroupType { get; set; }
        /// <summary>
        /// 分组数量限制
        /// </summary>
        public int GroupLimitCount { get; set; }
        /// <summary>
        /// 报告分
        /// </summary>
        public int PTReportRate { get; set; }
        /// <summary>
        /// 过程分
        /// </summary>
        public int PTProcessRate { get; set; }
        #endregion
    }

    /// <summary>
    /// Evaluation data for one task group: its videos, the group score and comment, and a record
    /// for each member.
    /// </summary>
    public class GetGroupEvaluateItemOutput
    {
        public int PTTaskGroupId { get; set; }

        /// <summary>
        /// Like every list property in these types, this is null until the caller or a deserializer
        /// fills it, since no constructor creates it.
        /// </summary>
        public List<PTTaskVideoDto> Videos { get; set; }

        public decimal PTScore { get; set; }

        public string PTComment { get; set; }

        public List<TaskStuInfo> TaskStuInfoes { get; set; }
    }
    /// <summary>
    /// One video with its remote address, thumbnail and size, plus local copies and the addresses
    /// actually shown.
    /// </summary>
    public class PTTaskVideoDto
    {
        public int Id { get; set; }

        /// <summary>
        /// 视频地址
        /// </summary>
        public string VideoUrl { get; set; }

        /// <summary>
        /// 视频时长
        /// </summary>
        public long TimeLong { get; set; }

        /// <summary>
        /// 视频名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 视频缩略图地址
        /// </summary>
        public string VideoImgUrl { get; set; }

        /// <summary>
        /// 视频大小
        /// </summary>
        public decimal Size { get; set; }

        #region 本地地址
        /// <summary>
        /// Local counterparts of VideoUrl and VideoImgUrl; nothing in this class chooses between
        /// the remote and local pairs to fill ShowVideoUrl and ShowVideoImgUrl.
        /// </summary>
        public string LocalVideoUrl { get; set; }
        public string LocalVideoImgUrl { get; set; }

        /// <summary>
        /// Plain flag that this class never reads.
        /// </summary>
        public bool IsConnectSchoolServer { get; set; }

        public string ShowVideoUrl { get; set; }
        public string ShowVideoImgUrl { get; set; }

        /// <summary>
        /// Turns TimeLong into mm:ss below an hour and hh:mm:ss below a day, with each part padded
        /// to at least two digits by the #00 format. For example, 3725000 ms is 3725 s, which gives
        /// 01:02:05, and 45000 ms gives 00:45.
        /// </summary>
        public string VideoShowTime
        {
            get
            {
                // Integer division drops the remaining milliseconds, so 59999 ms counts as 59 s.
                long lTime = TimeLong / 1000;// 时长，毫秒
                int hour = 0;
                int minute = 0;
                int second = 0;
                if (Convert.ToSingle(lTime) >= 60 && Convert.ToSingle(lTime) < 3600)
                {
                    hour = 0;
                    minute = (int)lTime / 60;
                    second = (int)lTime - minute * 60;
                    return "时长：" + minute.ToString("#00") + ":" + second.ToString("#00");
                }
                else if (Convert.ToSingle(lTime) >= 3600 && Convert.ToSingle(lTime) < 86400)
                {
                    hour = (int)lTime / 3600;
                    minute = ((int)lTime - hour * 3600) / 60;
                    second = (int)lTime - hour * 3600 - minute * 60;
                    return "时长：" + hour.ToString("#00") + ":" + minute.ToString("#00") + ":" + second.ToString("#00");
                }
                else
                {
                    // Under 60 s all of the time goes to seconds. A day or more, and negative
                    // values, also land here and print the whole second count after 00:, so 90000
                    // s gives 00:90000.
                    hour = 0;
                    minute = 0;
                    second = (int)lTime;
                    return "时长：" + minute.ToString("#00") + ":" + second.ToString("#00");
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// One student in a group evaluation, with separate task, report and total scores as decimals,
    /// a text PTProcessS and an IsSign flag.
    /// </summary>
    public class TaskStuInfo
    {
        public long StuId { get; set; }
        public string StuImg { get; set; }
        public string StuName { get; set; }
        public int Gender { get; set; }
        public decimal PTScore { get; set; }
        public decimal PTReportScore { get; set; }
        public decimal PTTotalScore { get; set; }
        public string PTProcessS { get; set; }
        public bool IsSign { get; set; }
    }

    #region 手动点击任务构建操作实体
    /// <summary>
    /// 编辑实训任务的时候任务对象
    /// </summary>
    public class GetPTTaskForEditOutput
    {
        /// <summary>
        /// 实训任务Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 实训任务名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public CubeStatusEnum CubeStatus { get; set; }

        /// <summary>
        /// 课程ID
        /// </summary>
        public int CourseId { get; set; }

        /// <summary>
        /// 实训包ID
        /// </summary>
        public int PTPackId { get; set; }

        /// <summary>
        /// 实训包目录ID
        /// </summary>
        public int PTPackDirId { get; set; }

        /// <summary>
        /// 实训包目录名称
        /// </summary>
        public string PTPackDirName { get; set; }

        /// <summary>
        /// 实训包目录简介
        /// </summary>
        public string PTPackDirIntro { get; set; }

        /// <summary>
        /// 分组类型 0：随机分组，1自定义分组, 2锁定分组
        /// </summary>
        public PTGroupTypeEnum PTGroupType { get; set; }

        /// <summary>
        /// 分组数量限制
        /// </summary>
        public int GroupLimitCount { get; set; }

        /// <summary>
        /// 报告分
        /// </summary>
        public int PTReportRate { get; set; }

        /// <summary>
        /// 过程分
        /// </summary>
        public int PTProcessRate { get; set; }
    }

    /// <summary>
    /// 实训任务对应实训包的资源信息
    /// </summary>
    public class GetPTTaskResDetailOutput
    {
        /// <summary>
        /// 实训包目录名称
        /// </summary>
        public string PTPackDirName { get; set; }

        /// <summary>
        /// 实训包目录简介
        /// </summary>
        public string PTPackDirIntro { get; set; }

        /// <summary>
        /// 资源列表
        /// </summary>
        public List<PTTaskResViewDto> PTTaskRess { get; set; }

        /// <summary>
        /// Viewing records with one entry per student and resource, saying whether that resource
        /// was viewed.
        /// </summary>
        public List<PTTaskStuViewData> PTTaskStuViewDatas { get; set; }

        /// <summary>
        /// 学生的操作记录信息
        /// </summary>
        public List<PTTaskStuResView> PTTaskStuResViews { get; set; }
    }

    /// <summary>
    /// A resource listed under a task, with server metadata and local download state. It derives
    /// from abstractBaseInfo so its local-state properties can notify bound views, while the server
    /// fields are plain properties.
    /// </summary>
    public class PTTaskResViewDto : abstractBaseInfo
    {

        /// <summary>
        /// 资源ID
        /// </summary>
        public int? PTResourceId { get; set; }

        /// <summary>The id its download carries (the resource's id).</summary>
        public int Id => PTResourceId ?? 0;

        /// <summary>
        /// 本地资源ID
        /// </summary>
        public int? PTReportId { get; set; }

        /// <summary>
        /// 实训包资源目录资源类型
        /// </summary>
        public PTDirResType PTDirResType { get; set; }

        /// <summary>
        /// 资源浏览完成度
        /// </summary>
        public decimal ViewRate { get; set; }

        /// <summary>
        /// 查看人数
        /// </summary>
        public int ViewCount { get; set; }

        #region PTDirRes Base
        /// <summary>
        /// 资源名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 打开类型
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// 资源大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 资源地址
        /// </summary>
        public string FileUrl { get; set; }

        /// <summary>
        /// 资源哈希
        /// </summary>
        public string Hash { get; set; }
        #endregion

        #region 本地信息

        /// <summary>
        /// Download progress handle; it stays null until whoever starts the download assigns it.
        /// </summary>
        veldaza.Transmission.DownloadModel<object> _downloadModel;
        /// <summary>
        /// 进度条
        /// </summary>
        public veldaza.Transmission.DownloadModel<object> DownloadModel
        {
            get { return _downloadModel; }
            set
            {
                _downloadModel = value;
                NotifyPropertyChanged("DownloadModel");
            }
        }
        //是否已下载
        private bool _isDownloaded = false;
        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set
            {
                // Setting true clears IsDownloadStarted first, so these setters never leave both
                // flags true. Setting false leaves the started flag as it is.
                if (value)
                    IsDownloadStarted = false;
                _isDownloaded = value;
                NotifyPropertyChanged("IsDownloaded");
            }
        }
        //是否开始下载
        private bool _isDownloadStarted = false;
        public bool IsDownloadStarted
        {
            get { return _isDownloadStarted; }
            set
            {
                _isDownloadStarted = value;
                NotifyPropertyChanged("IsDownloadStarted");
            }
        }
        /// <summary>
        /// Where the resource was saved locally; null until assigned.
        /// </summary>
        private string _localPath;
        /// <summary>
        /// 下载到本地路径
        /// </summary>
        public string LocalPath
        {
            get { return _localPath; }
            set
            {
                _localPath = value;
                NotifyPropertyChanged("LocalPath");
            }
        }
        #endregion
    }

    /// <summary>
    /// Whether one user has viewed one resource; UserId may be null.
    /// </summary>
    public class PTTaskStuViewData
    {
        public int PTResourceId { get; set; }
        public bool IsView { get; set; }
        public long? UserId { get; set; }
        public string UserName { get; set; }
    }
    /// <summary>
    /// One user's viewing record for a resource, split into separate flags for the skill video,
    /// guide manual and work page.
    /// </summary>
    public class PTTaskStuResView
    {
        public long? UserId { get; set; }
        public string UserName { get; set; }
        public int PTResourceId { get; set; }
        public bool SkillVideoView { get; set; }
        public bool GuideManualView { get; set; }
        public bool WorkPageView { get; set; }
    }

    #endregion
}
