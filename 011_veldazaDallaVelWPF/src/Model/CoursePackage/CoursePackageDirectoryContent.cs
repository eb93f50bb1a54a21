/*
 * Holds one node of a course package's directory tree. Each node carries its own resources and a
 * list of child nodes of the same type, so a whole tree nests through
 * CubeCourseDirtectoryContents. The constructor creates both lists empty rather than leaving them
 * null.
 */
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 课程包目录列表
    /// </summary>
    public class CoursePackageDirectoryContent
    {
        public CoursePackageDirectoryContent()
        {
            // Creating both lists here lets code walk or add to a node it has just built without
            // null checks. A deserializer may still replace them with whatever the payload holds.
            CubeCourseDirtectoryContents = new List<CoursePackageDirectoryContent>();
            PackageResources = new List<CoursePackageResourceDto>();
        }
        /// <summary>
        /// 目录ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 目录名称
        /// </summary>
        public string Name { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// 是否包含自有资源
        /// </summary>
        public bool IsContainsCalnorexRes { get; set; }
        /// <summary>
        /// 资源信息
        /// </summary>
        public List<CoursePackageResourceDto> PackageResources { get; set; }

        /// <summary>
        /// 子目录
        /// </summary>
        public List<CoursePackageDirectoryContent> CubeCourseDirtectoryContents { get; set; }

    }

    /// <summary>
    /// 课程包资源DTO
    /// </summary>
    public class CoursePackageResourceDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string ResType { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Size and Creator are nullable, so a resource may come with neither set.
        /// </summary>
        public long? Size { get; set; }
        public int? Creator { get; set; }
        public string Url { get; set; }
        public string ResOwner { get; set; }
        public string Hash { get; set; }
    }
}
