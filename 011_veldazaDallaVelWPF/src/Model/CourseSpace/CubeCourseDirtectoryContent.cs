/*
 * Describes a course space's directory tree, where each CubeCourseDirtectoryContent holds its own
 * resource list and its child directories. Unlike the course package tree, no constructor creates
 * these lists, so either may be null on a node built in code or read from a payload that lacks
 * them. VECResourcesDto carries the full resource record. Most of its fields are nullable, so an
 * absent value stays distinct from zero or false.
 */
using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.CourseSpace
{
    /// <summary>
    /// 课程目录列表
    /// </summary>
    public class CubeCourseDirtectoryContent
    {
        /// <summary>
        /// 目录ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 目录名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否包含自有资源
        /// </summary>
        public bool IsContainsCalnorexRes { get; set; }
        /// <summary>
        ///资源信息
        /// </summary>
        public List<VECResourcesDto> VECResources { get; set; }

        /// <summary>
        /// 子目录
        /// </summary>
        public List<CubeCourseDirtectoryContent> CubeCourseDirtectoryContents { get; set; }
    }
    /// <summary>
    /// 资源信息
    /// </summary>
    public class VECResourcesDto
    {
        public int ID { get; set; }
        public string Name { get; set; }

        public string PicturePath { get; set; }

        public string Type { get; set; }

        public string ResType { get; set; }

        public string ShortIntroduction { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Size is not nullable, unlike most fields here, so a missing size reads as 0.
        /// </summary>
        public long Size { get; set; }

        public Nullable<int> MajorId { get; set; }

        public Nullable<int> MajorId2 { get; set; }

        public Nullable<int> FileAttr { get; set; }

        public Nullable<int> PaidBy { get; set; }

        public Nullable<decimal> Price { get; set; }

        public Nullable<System.DateTime> CreateTime { get; set; }

        public Nullable<int> Creator { get; set; }

        public Nullable<int> UploadState { get; set; }

        public string TaskId { get; set; }

        /// <summary>
        /// IsPublish and IsDel are three-state: null means no value was supplied, as distinct from
        /// false.
        /// </summary>
        public Nullable<bool> IsPublish { get; set; }

        public Nullable<bool> IsDel { get; set; }

        /// <summary>
        /// UpdateTime is a raw byte array, separate from the UpdateDate timestamp below, and
        /// nothing here interprets its bytes.
        /// </summary>
        public byte[] UpdateTime { get; set; }

        public Nullable<int> EnterpriseId { get; set; }

        public Nullable<int> CubeResourceRecordId { get; set; }

        public string Url { get; set; }

        public Nullable<System.DateTime> UpdateDate { get; set; }

        public string ResOwner { get; set; }

        public Nullable<int> Download { get; set; }

        public string Hash { get; set; }
    }
}
