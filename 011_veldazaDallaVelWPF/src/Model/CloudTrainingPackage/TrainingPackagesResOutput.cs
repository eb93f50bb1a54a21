/*
 * Holds one resource entry of a training package directory as a bindable item: its identity, file
 * metadata and download state. Setting DownloadModel, IsDownloaded, IsDownloadStarted or LocalPath
 * raises a change notification through abstractBaseInfo. The two download flags are linked only in
 * one direction: finishing a download clears the started flag.
 */
using veldaza.Transmission;
using ssk.Model;
using System;

namespace veldaza.DallaVel.WPF.Model.CloudTrainingPackage
{
    public  class TrainingPackagesResOutput:abstractBaseInfo
    {
        private DownloadModel<Object> _downloadModel;

        /// <summary>
        /// 资源ID
        /// </summary>
        public int? PTResourceId { get; set; }

        /// <summary>The id its download carries (the resource's id).</summary>
        public int Id => PTResourceId ?? 0;

        /// <summary>
        /// 报告ID
        /// </summary>
        public  int? PTReportId { get; set; }

        /// <summary>
        /// 资源类型
        /// </summary>
        public  PTDirResType PTDirResType { get; set; }
        
        /// <summary>
        /// 资源名称
        /// </summary>
        public  string Name { get; set; }

        /// <summary>
        /// 资源文件类型
        /// </summary>
        public  string FileType { get; set; }

        /// <summary>
        /// 资源文件大小
        /// </summary>
        public  long FileSize { get; set; }
        
        /// <summary>
        /// 资源文件URL
        /// </summary>
        public  string FileUrl { get; set; }

        /// <summary>
        /// 资源文件Hash
        /// </summary>
        public  string Hash { get; set; }

        /// <summary>
        /// 下载模型
        /// </summary>
        public DownloadModel<Object> DownloadModel
        {
            get { return _downloadModel; }
            set 
            { _downloadModel = value; 
                // Notifies so that bound views pick up a replaced download model.
                NotifyPropertyChanged("DownloadModel");
            }
        }

        private bool _isDownloaded = false;
        /// <summary>
        /// 是否已下载
        /// </summary>
        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set 
            {
                // Setting true first clears IsDownloadStarted, so listeners see the started flag
                // drop before the downloaded flag rises; setting false leaves the started flag as
                // it is.
                if (value)
                    IsDownloadStarted = false;
                _isDownloaded = value;
                NotifyPropertyChanged("IsDownloaded");
            }
        }

        private bool _isDownloadStarted = false;
        /// <summary>
        /// 是否已开始下载
        /// </summary>
        public bool IsDownloadStarted
        {
            get { return _isDownloadStarted; }
            set 
            { 
                // Setting this flag never changes IsDownloaded, so both can be true only until
                // IsDownloaded is next set to true.
                _isDownloadStarted = value;
                NotifyPropertyChanged("IsDownloadStarted"); 
            }
        }

        private string _localPath;
        /// <summary>
        /// 本地文件路径
        /// </summary>
        public  string LocalPath
        {
            get { return _localPath; }
            set 
            { 
                _localPath = value;
                // Notifies on every set, including null or unchanged paths.
                NotifyPropertyChanged("LocalPath");
            }
        }
    }
}
