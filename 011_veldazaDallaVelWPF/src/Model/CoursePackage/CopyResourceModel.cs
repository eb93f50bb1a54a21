using System;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    //课程资源拷贝
    [Serializable]
    public class CopyResourceModel
    {
        /// <summary>
        /// 文件夹或资源Id 课程资源文件夹Id 课程资源Id
        /// </summary>
        public int DirOrResId { get; set; }
        /// <summary>
        /// 文件夹或资源类型 1.课程资源文件夹 2.课程资源任务
        /// </summary>
        public int DirOrResType { get; set; }
    }
}
