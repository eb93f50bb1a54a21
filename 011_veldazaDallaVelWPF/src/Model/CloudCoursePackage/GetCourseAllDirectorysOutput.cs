using veldaza.DallaVel.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace veldaza.DallaVel.WPF.Model.CloudCoursePackage
{
    /// <summary>
    /// 获取课程类别信息
    /// </summary>
    public class GetCourseAllDirectorysOutput
    {
        /// <summary>
        /// DirectoryId
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// CourseDisplayName
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// CraeteDate
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// CourseDisplayIntro
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        /// CourseDirectoryList
        /// </summary>
        public List<CourseDirectoryDto> Children { get; set; }
    }
    /// <summary>
    /// A node of the course directory tree, where ParentId holds the parent node's Id. Children
    /// starts as an empty ObservableCollection, so it is non-null unless replaced, and additions
    /// update bound tree views.
    /// </summary>
    public class CourseDirectoryDto
    {
        /// <summary>
        /// DirectoryId
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// ParentId
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// DirectoryName
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ChildrenDirectoryList
        /// </summary>
        public ObservableCollection<CourseDirectoryDto> Children { get; set; } = new ObservableCollection<CourseDirectoryDto>();

        /// <summary>
        /// These commands are not created here and stay null until assigned.
        /// </summary>
        public ICommand SelectedDirectoryCommand { get; set; }
        public ICommand CopyCommand { get; set; }
    }
}
