using System;

namespace veldaza.DallaVel.WPF.Model
{
    /// <summary>
    /// Plain data holder with no change notification. Type holds a text category and Hash the
    /// resource's MD5.
    /// </summary>
    public class CourseResModel
    {
        /// <summary>
        /// 资料Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 目录Id
        /// </summary>
        public int DirId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 资料地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 资料类型（图片、视频、音频、文档、颠覆课堂）
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 资料所属
        /// </summary>
        public string ResOwner { get; set; }

        /// <summary>
        /// 资料MD5
        /// </summary>
        public string Hash { get; set; }
    }
}
