using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.SchoolCourseLibrary
{
    /// <summary>
    /// A course together with its directory tree. ImageBit and IsCourseCoverVisibility raise no
    /// change notification, so they have to be set before the item is bound for the view to show
    /// them.
    /// </summary>
    public class GetMyCourseAllDirectorysOutput
    {
        /// <summary>
        /// Id
        /// </summary>   
        public int Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>  
        public string Name { get; set; }
        /// <summary>
        /// 教师姓名
        /// </summary>           
        public string TeacherName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 课程简介
        /// </summary>
        public string Summary { get; set; }
        /// <summary>
        /// 课程图片对象
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ImageBit { get; set; }

        /// <summary>
        /// 学校少课图片为空就是默认图片
        /// </summary>
        public System.Windows.Visibility IsCourseCoverVisibility { get; set; }

        /// <summary>
        /// 课程目录集合
        /// </summary>
        public List<MyCourseDirectoryDto> Children { get; set; }
    }

    /// <summary>
    /// One directory node. Children starts as an empty ObservableCollection, so nodes added to it
    /// appear in a bound tree. Assigning a new collection raises no notification.
    /// </summary>
    public class MyCourseDirectoryDto
    {
        /// <summary>
        /// ID
        /// </summary>            
        public int Id { get; set; }
        /// <summary>
        /// 课程目录名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 父级目录Id
        /// </summary>
        public int ParentId { get; set; }
        /// <summary>
        /// 目录类型。1视频目录，2非视频目录
        /// </summary>
        public int DirectoryType { get; set; }
        /// <summary>
        /// 选中课程目录的命令
        /// </summary>
        public System.Windows.Input.ICommand SelectedDirectoryCommand { get; set; }
        /// <summary>
        /// 课程目录的视频集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<MyCourseDirectoryDto> Children { get; set; } = new System.Collections.ObjectModel.ObservableCollection<MyCourseDirectoryDto>();
    }
}
