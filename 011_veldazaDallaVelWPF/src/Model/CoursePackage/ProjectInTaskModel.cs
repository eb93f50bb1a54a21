/*
 * Describes a project file inside a course-package task, with download and build flags and a local
 * path. Setting FileType also sets TaskType from the extension. No property here raises a change
 * notification.
 */
using ssk.Model;
using veldaza.Transmission;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 课程包任务中的工程
    /// </summary>
    public class ProjectInTaskModel : abstractBaseInfo
    {
        public int Id { get; set; }

        public int ParentId { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// 1.课堂练习（默认） 2.小组测评 3.课堂互动 4.考试
        /// </summary>
        public int TaskType { get; set; } 

        private string _fileType;
        public string FileType
        {
            get { return _fileType; }
            set
            {
                _fileType = value;
                // Matching is exact and case-sensitive: ".jgw" gives 1, ".jgt" gives 2 and ".jge"
                // gives 3. Any other value, null included, leaves TaskType as it was, and a later
                // direct assignment to TaskType overrides the mapping.
                switch (value)
                {
                    case ".jgw": TaskType = 1; break;
                    case ".jgt": TaskType = 2; break;
                    case ".jge": TaskType = 3; break;
                }
            }
        }

        /// <summary>
        /// 是否已下载
        /// </summary>
        public bool IsDownLoad { get; set; }

        /// <summary>
        /// 是否已生成
        /// </summary>
        public bool IsBuild { get; set; }

        public string LocalPath { get; set; }

        private DownloadModel<object> _downloadModel;
        public DownloadModel<object> DownloadModel
        {
            get { return _downloadModel; }
            set 
            {
                _downloadModel = value;
            }
        }
    }
}
